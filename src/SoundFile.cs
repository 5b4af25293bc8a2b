namespace App.Runtime
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// A sound to play, or a program with its arguments to run, at the alarm.
    /// </summary>
    public class SoundFile : IComparable<SoundFile>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SoundFile"/> class, enabled and with no
        /// arguments.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        public SoundFile(string filePath)
        {
            this.FilePath = filePath;
            this.Arguments = string.Empty;
            this.Enabled = true;
        }

        /// <summary>
        /// Gets the path of the file.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Gets or sets the arguments of a program; empty for a sound.
        /// </summary>
        public string Arguments { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the entry is played or run.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets the key of the entry: the path, followed by a space and the arguments when there
        /// are any.
        /// </summary>
        public string Key
        {
            get
            {
                return (0 == this.Arguments.Length) ? this.FilePath : this.FilePath + " " + this.Arguments;
            }
        }

        /// <summary>
        /// Reads a program line. A path in double quotes may be followed by arguments; unquoted
        /// text that is an existing file is the whole path; otherwise the path ends at the first
        /// white space and the rest are the arguments.
        /// </summary>
        /// <param name="text">The line.</param>
        /// <returns>The program, or null when the text names none.</returns>
        public static SoundFile Parse(string text)
        {
            string line = (null == text) ? string.Empty : text.Trim();
            if (0 == line.Length)
            {
                return null;
            }

            string path;
            string arguments = string.Empty;
            if ('"' == line[0])
            {
                int closing = line.IndexOf('"', 1);
                if (closing < 0)
                {
                    return null;
                }

                path = line.Substring(1, closing - 1);
                arguments = line.Substring(closing + 1).Trim();
            }
            else if (File.Exists(line))
            {
                path = line;
            }
            else
            {
                int space = line.IndexOfAny(new char[] { ' ', '\t' });
                path = (space < 0) ? line : line.Substring(0, space);
                arguments = (space < 0) ? string.Empty : line.Substring(space + 1).Trim();
            }

            SoundFile program = new SoundFile(path);
            program.Arguments = arguments;
            return program;
        }

        /// <summary>
        /// Compares the paths of two entries, ignoring case.
        /// </summary>
        /// <param name="other">The other entry.</param>
        /// <returns>The order of this entry before, at or after the other.</returns>
        public int CompareTo(SoundFile other)
        {
            return string.Compare(this.FilePath, (null == other) ? null : other.FilePath, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// A list of sounds or of programs.
    /// </summary>
    public class SoundFileList : List<SoundFile>
    {
        /// <summary>
        /// Tells whether an entry has the given key, ignoring case as Windows paths do.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>True when an entry has the key.</returns>
        public bool ContainsKey(string key)
        {
            return this.Exists(entry => string.Equals(entry.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Gets the paths of the enabled entries, in order.
        /// </summary>
        /// <returns>The paths.</returns>
        public List<string> GetEnabledPaths()
        {
            return this.FindAll(entry => entry.Enabled).ConvertAll(entry => entry.FilePath);
        }
    }
}
