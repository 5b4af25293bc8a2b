/*
 * Saves and reloads the static Settings through a file in a random temporary folder, then checks
 * which values survive and which fall back to defaults. The constructor points Settings.FilePath
 * into that folder before each test, so no other settings file is touched, and Dispose deletes the
 * folder afterward. Because Settings is static, each test calls Load to reach a known state before
 * checking.
 */
namespace App.Runtime.Tests
{
    using System;
    using System.IO;
    using MxApplication;
    using Xunit;

    /// <summary>
    /// Tests of the settings file, kept in a temporary folder.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public SettingsTests()
        {
            // The Countdown subfolder does not exist yet, so saving relies on Settings creating
            // it.
            Settings.FilePath = Path.Combine(this.folder, "Countdown", "Settings.xml");
        }

        public void Dispose()
        {
            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        [Fact]
        public void SaveThenLoadRestoresEveryKindOfValue()
        {
            // With no file yet, this Load resets the values, clearing sounds and programs left by
            // another test so that Programs[0] below is the one added here.
            Settings.Load();
            Settings.Repeat = true;
            Settings.PlaySound = false;
            Settings.DisplayType = eDisplayType.MS;
            Settings.LastTime = new TimeSpan(1, 2, 3);
            Settings.FontName = "Consolas";
            Settings.Sounds.Add(new SoundFile("C:\\Sounds\\bell.wav"));
            SoundFile program = new SoundFile("C:\\Tools\\run.exe");
            program.Arguments = "/q \"a b\"";
            program.Enabled = false;
            Settings.Programs.Add(program);
            // Each screen size keeps its own bounds; the asserts read Update's arguments back as
            // left, top, width and height, and the negative left must survive.
            Settings.ScreenLayout.GetBounds(1920, 1080).Update(10, 20, 300, 150);
            Settings.ScreenLayout.GetBounds(1280, 720).Update(-5, 0, 200, 100);
            Settings.Save();

            Settings.Load();

            Assert.True(Settings.Repeat);
            Assert.False(Settings.PlaySound);
            // ShowOnAlarm was never set, so its default must come through the round trip.
            Assert.True(Settings.ShowOnAlarm);
            Assert.Equal(eDisplayType.MS, Settings.DisplayType);
            Assert.Equal(new TimeSpan(1, 2, 3), Settings.LastTime);
            Assert.Equal("Consolas", Settings.FontName);
            Assert.Equal(new string[] { "C:\\Sounds\\bell.wav" }, Settings.Sounds.GetEnabledPaths());
            Assert.Equal("C:\\Tools\\run.exe /q \"a b\"", Settings.Programs[0].Key);
            Assert.False(Settings.Programs[0].Enabled);
            WindowBounds bounds = Settings.ScreenLayout.GetBounds(1920, 1080);
            Assert.Equal(new int[] { 10, 20, 300, 150 }, new int[] { bounds.Left, bounds.Top, bounds.Width, bounds.Height });
            bounds = Settings.ScreenLayout.GetBounds(1280, 720);
            Assert.Equal(new int[] { -5, 0, 200, 100 }, new int[] { bounds.Left, bounds.Top, bounds.Width, bounds.Height });
        }

        [Fact]
        public void MissingOrBrokenFileLeavesDefaults()
        {
            Settings.Repeat = true;
            // Load with no file still turns Repeat back off, so a missing file means defaults
            // rather than leftovers.
            Settings.Load();
            AssertDefaults();

            Directory.CreateDirectory(Path.GetDirectoryName(Settings.FilePath));
            // Repeat is valid but LastTime is not; all defaults are expected, so one bad value
            // discards the whole file.
            File.WriteAllText(Settings.FilePath, "<Settings><Repeat>true</Repeat><LastTime>soon</LastTime></Settings>");
            Settings.Load();
            AssertDefaults();
        }

        private static void AssertDefaults()
        {
            Assert.False(Settings.Repeat);
            Assert.True(Settings.PlaySound);
            Assert.True(Settings.ShowOnAlarm);
            Assert.Equal(eDisplayType.HMS, Settings.DisplayType);
            Assert.Equal(TimeSpan.Zero, Settings.LastTime);
            Assert.Null(Settings.FontName);
            Assert.Empty(Settings.Sounds);
        }
    }
}
