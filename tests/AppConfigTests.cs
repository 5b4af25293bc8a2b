/*
 * Runs AppConfig.Parse on argument arrays and checks the static values it leaves behind. Both
 * tests share these static values, so the second test records its starting point first instead of
 * assuming defaults.
 */
namespace App.Runtime.Tests
{
    using Xunit;

    /// <summary>
    /// Tests of the command line.
    /// </summary>
    public class AppConfigTests
    {
        [Fact]
        public void FullCommandLineSetsEveryOption()
        {
            // Only the last entries of the sound and program lists are read, so this holds even if
            // those lists already held entries before the call.
            AppConfig.Parse(new string[] { "90", "/A", "/x", "/S", "/m", "/h", "/P:presets.xml", "/w:bell.wav", "/R:C:\\Tools\\run.exe" });

            Assert.Equal(90, AppConfig.StartSeconds);
            Assert.True(AppConfig.AutoStart);
            Assert.True(AppConfig.ExitAfterAlarm);
            Assert.True(AppConfig.Silent);
            Assert.True(AppConfig.StartMinimized);
            Assert.True(AppConfig.HideTaskbarButton);
            Assert.Equal("presets.xml", AppConfig.PresetFile);
            Assert.Equal("bell.wav", AppConfig.SoundFiles[AppConfig.SoundFiles.Count - 1]);
            Assert.Equal("C:\\Tools\\run.exe", AppConfig.ProgramFiles[AppConfig.ProgramFiles.Count - 1]);
        }

        [Fact]
        public void UnknownOptionAndWordChangeNothing()
        {
            int seconds = AppConfig.StartSeconds;
            string presetFile = AppConfig.PresetFile;
            int sounds = AppConfig.SoundFiles.Count;
            int programs = AppConfig.ProgramFiles.Count;

            // A non-numeric word, a negative number, an unknown option and a lower-case letter
            // carrying a value must each leave seconds, preset file and list sizes as they were.
            AppConfig.Parse(new string[] { "/z", "ten", "-5", "/a:x" });

            Assert.Equal(seconds, AppConfig.StartSeconds);
            Assert.Equal(presetFile, AppConfig.PresetFile);
            Assert.Equal(sounds, AppConfig.SoundFiles.Count);
            Assert.Equal(programs, AppConfig.ProgramFiles.Count);
        }
    }
}
