/*
 * Round-trips a PresetList through an XML file and checks that Load returns null for files it
 * cannot read. Each test instance gets its own random folder under the temporary path, and Dispose
 * removes it with its contents, so tests share no files and leave none behind.
 */
namespace App.Runtime.Tests
{
    using System;
    using System.IO;
    using Xunit;

    /// <summary>
    /// Tests of the preset file.
    /// </summary>
    public class PresetListTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose()
        {
            // Directory.Delete throws on a missing folder, and a test may end before the folder
            // exists.
            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        [Fact]
        public void SaveThenLoadGivesSamePresets()
        {
            PresetList list = new PresetList();
            list.ButtonHeight = 32;
            list.FontName = "Meiryo UI";
            list.IsBold = true;
            list.Add(NewPreset("3:00", new TimeSpan(0, 3, 0), PresetKind.Set, 1d));
            list.Add(NewPreset("-15", new TimeSpan(0, 0, 15), PresetKind.Subtract, 0.8));
            list.Add(NewPreset("Exit", TimeSpan.Zero, PresetKind.Exit, 1.25));
            // The folder is not created here, so the test passes only if Save creates missing
            // folders.
            string path = Path.Combine(this.folder, "Presets.xml");

            list.Save(path);
            PresetList loaded = PresetList.Load(path);

            Assert.Equal(32, loaded.ButtonHeight);
            Assert.Equal("Meiryo UI", loaded.FontName);
            Assert.True(loaded.IsBold);
            Assert.Equal(3, loaded.Count);
            for (int index = 0; index < list.Count; index++)
            {
                Assert.Equal(list[index].Label, loaded[index].Label);
                Assert.Equal(list[index].Time, loaded[index].Time);
                Assert.Equal(list[index].Kind, loaded[index].Kind);
                // Widths such as 0.8 and 1.25 are compared exactly, so the file must keep each
                // double without rounding.
                Assert.Equal(list[index].Width, loaded[index].Width);
            }
        }

        [Fact]
        public void LoadOfOtherFileReturnsNull()
        {
            Directory.CreateDirectory(this.folder);
            string path = Path.Combine(this.folder, "Other.xml");
            File.WriteAllText(path, "<Settings><Repeat>true</Repeat></Settings>");
            // A well-formed file whose root is not a preset list is rejected.
            Assert.Null(PresetList.Load(path));

            // An unreadable Time value must give null for the whole file, not an exception or a
            // partly filled list.
            File.WriteAllText(path, "<PresetList><Preset Label=\"x\" Time=\"soon\" Kind=\"Set\" /></PresetList>");
            Assert.Null(PresetList.Load(path));
        }

        private static Preset NewPreset(string label, TimeSpan time, PresetKind kind, double width)
        {
            Preset preset = new Preset();
            preset.Label = label;
            preset.Time = time;
            preset.Kind = kind;
            preset.Width = width;
            return preset;
        }
    }
}
