/*
 * Exercises SoundFile.Parse on quoted, unquoted and existing paths, and the list helpers for
 * case-insensitive keys, enabled paths and sorting.
 */
namespace App.Runtime.Tests
{
    using System.IO;
    using Xunit;

    /// <summary>
    /// Tests of program lines and of the sound and program lists.
    /// </summary>
    public class SoundFileTests
    {
        [Fact]
        public void ParseSplitsPathAndArguments()
        {
            // The closing quote ends the path; the two spaces before -a are trimmed away while the
            // quotes inside the arguments stay.
            SoundFile quoted = SoundFile.Parse("\"C:\\Program Files\\app.exe\"  -a \"b c\"");
            Assert.Equal("C:\\Program Files\\app.exe", quoted.FilePath);
            Assert.Equal("-a \"b c\"", quoted.Arguments);

            // Unless a file has this exact name, the text splits at the first space, and Key joins
            // the halves back with one space.
            SoundFile unquoted = SoundFile.Parse("notepad.exe C:\\notes.txt");
            Assert.Equal("notepad.exe", unquoted.FilePath);
            Assert.Equal("C:\\notes.txt", unquoted.Arguments);
            Assert.Equal("notepad.exe C:\\notes.txt", unquoted.Key);
        }

        [Fact]
        public void ParseTakesExistingFileWithSpaceWhole()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string path = Path.Combine(folder, "my tool.exe");
            // The file must exist; otherwise Parse would cut the path at its first space.
            File.WriteAllText(path, string.Empty);
            try
            {
                SoundFile program = SoundFile.Parse(path);
                Assert.Equal(path, program.FilePath);
                Assert.Equal(path, program.Key);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ParseReturnsNullWhenTextNamesNoProgram()
        {
            Assert.Null(SoundFile.Parse(string.Empty));
            // An opening quote with no closing one names no program.
            Assert.Null(SoundFile.Parse("\"C:\\Tools\\run.exe -x"));
        }

        [Fact]
        public void ListFindsKeysIgnoringCase()
        {
            SoundFileList list = new SoundFileList();
            list.Add(SoundFile.Parse("C:\\Tools\\Run.exe /q"));

            Assert.True(list.ContainsKey("c:\\tools\\run.EXE /Q"));
            // The key includes the arguments, so the bare path does not match.
            Assert.False(list.ContainsKey("c:\\tools\\run.exe"));
        }

        [Fact]
        public void ListGivesEnabledPathsInOrder()
        {
            SoundFileList list = new SoundFileList();
            list.Add(new SoundFile("c.wav"));
            list.Add(new SoundFile("a.wav"));
            list.Add(new SoundFile("b.wav"));
            // Disabling a.wav leaves c.wav then b.wav, in insertion order rather than sorted.
            list[1].Enabled = false;

            Assert.Equal(new string[] { "c.wav", "b.wav" }, list.GetEnabledPaths());
        }

        [Fact]
        public void SortOrdersByPathIgnoringCase()
        {
            SoundFileList list = new SoundFileList();
            list.Add(new SoundFile("b.wav"));
            list.Add(new SoundFile("C.wav"));
            list.Add(new SoundFile("a.wav"));

            // Sort uses CompareTo with OrdinalIgnoreCase; a case-sensitive ordinal order would put
            // C.wav first, since 'C' comes before 'a'.
            list.Sort();

            Assert.Equal(new string[] { "a.wav", "b.wav", "C.wav" }, list.GetEnabledPaths());
        }
    }
}
