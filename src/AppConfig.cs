namespace App.Runtime
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// The options given on the command line.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>
        /// Gets or sets the start time in seconds; 0 means none, and the saved last time is used.
        /// </summary>
        public static int StartSeconds { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the timer starts once the window is shown.
        /// </summary>
        public static bool AutoStart { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the program exits after the alarm.
        /// </summary>
        public static bool ExitAfterAlarm { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether no sound is played.
        /// </summary>
        public static bool Silent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the window starts minimized.
        /// </summary>
        public static bool StartMinimized { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the window has no taskbar button.
        /// </summary>
        public static bool HideTaskbarButton { get; set; }

        /// <summary>
        /// Gets the sound files given on the command line; they replace the saved sounds.
        /// </summary>
        public static List<string> SoundFiles { get; } = new List<string>();

        /// <summary>
        /// Gets the programs given on the command line; they replace the saved programs.
        /// </summary>
        public static List<string> ProgramFiles { get; } = new List<string>();

        /// <summary>
        /// Gets or sets the path of the preset file; by default Presets.xml beside the settings file.
        /// </summary>
        public static string PresetFile { get; set; } = Path.Combine(Path.GetDirectoryName(Settings.FilePath), "Presets.xml");

        /// <summary>
        /// Fills the options from the command line. A whole number is the start time in seconds;
        /// /a, /x, /s, /m and /h switch options on; /p:FILE, /w:FILE and /r:FILE name the preset
        /// file, a sound and a program. Letters may be in either case, and any other argument is
        /// ignored.
        /// </summary>
        /// <param name="args">The command-line arguments.</param>
        public static void Parse(string[] args)
        {
            foreach (string arg in args)
            {
                int seconds;
                if (int.TryParse(arg, NumberStyles.None, CultureInfo.InvariantCulture, out seconds))
                {
                    StartSeconds = seconds;
                    continue;
                }

                string option = arg.ToLowerInvariant();
                string value = (3 <= arg.Length) ? arg.Substring(3) : string.Empty;
                switch (option)
                {
                    case "/a":
                        AutoStart = true;
                        break;
                    case "/x":
                        ExitAfterAlarm = true;
                        break;
                    case "/s":
                        Silent = true;
                        break;
                    case "/m":
                        StartMinimized = true;
                        break;
                    case "/h":
                        HideTaskbarButton = true;
                        break;
                    default:
                        if (option.StartsWith("/p:", StringComparison.Ordinal))
                        {
                            PresetFile = value;
                        }
                        else if (option.StartsWith("/w:", StringComparison.Ordinal))
                        {
                            SoundFiles.Add(value);
                        }
                        else if (option.StartsWith("/r:", StringComparison.Ordinal))
                        {
                            ProgramFiles.Add(value);
                        }

                        break;
                }
            }
        }
    }
}
