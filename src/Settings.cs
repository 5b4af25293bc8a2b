namespace App.Runtime
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Xml.Linq;

    /// <summary>
    /// The settings saved between runs, in one XML file.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Initializes the settings to their defaults.
        /// </summary>
        static Settings()
        {
            SetDefaults();
        }

        /// <summary>
        /// Gets or sets the path of the settings file: Settings.xml in a folder of the user's
        /// application data named after the program's assembly.
        /// </summary>
        public static string FilePath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), typeof(Settings).Assembly.GetName().Name, "Settings.xml");

        /// <summary>
        /// Gets or sets a value indicating whether the wheel over the time works while the window is
        /// inactive.
        /// </summary>
        public static bool WheelHook { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether three presses of Ctrl bring the window up.
        /// </summary>
        public static bool ControlKeyHook { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the window hides when the timer starts.
        /// </summary>
        public static bool HideOnStart { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the timer resets at the alarm.
        /// </summary>
        public static bool ResetOnAlarm { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the alarm counts the time since the end.
        /// </summary>
        public static bool CountOverrun { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the timer starts again after the alarm.
        /// </summary>
        public static bool Repeat { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the window is shown at the alarm.
        /// </summary>
        public static bool ShowOnAlarm { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the tray icon shows a balloon at the alarm.
        /// </summary>
        public static bool BalloonOnAlarm { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a sound is played at the alarm.
        /// </summary>
        public static bool PlaySound { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the programs run at the alarm.
        /// </summary>
        public static bool RunPrograms { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the title row is hidden.
        /// </summary>
        public static bool HideTitleBar { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the preset row is hidden.
        /// </summary>
        public static bool HidePresetBar { get; set; }

        /// <summary>
        /// Gets or sets the form of the time display.
        /// </summary>
        public static MxApplication.eDisplayType DisplayType { get; set; }

        /// <summary>
        /// Gets or sets the time set when the program last closed.
        /// </summary>
        public static TimeSpan LastTime { get; set; }

        /// <summary>
        /// Gets or sets the name of the time text's font; null until one is chosen.
        /// </summary>
        public static string FontName { get; set; }

        /// <summary>
        /// Gets or sets the time text's font; WPF's message font until one is chosen.
        /// </summary>
        public static System.Windows.Media.FontFamily FontFamily
        {
            get
            {
                return (null == FontName) ? System.Windows.SystemFonts.MessageFontFamily : new System.Windows.Media.FontFamily(FontName);
            }

            set
            {
                FontName = (null == value) ? null : value.Source;
            }
        }

        /// <summary>
        /// Gets the sounds to play at the alarm.
        /// </summary>
        public static SoundFileList Sounds { get; private set; }

        /// <summary>
        /// Gets the programs to run at the alarm.
        /// </summary>
        public static SoundFileList Programs { get; private set; }

        /// <summary>
        /// Gets the window bounds kept for each screen resolution.
        /// </summary>
        public static ScreenLayout ScreenLayout { get; private set; }

        /// <summary>
        /// Reads the settings from the file; a missing or unreadable file leaves the defaults.
        /// </summary>
        public static void Load()
        {
            SetDefaults();
            try
            {
                XElement root = XElement.Load(FilePath);
                WheelHook = (bool?)root.Element("WheelHook") ?? WheelHook;
                ControlKeyHook = (bool?)root.Element("ControlKeyHook") ?? ControlKeyHook;
                HideOnStart = (bool?)root.Element("HideOnStart") ?? HideOnStart;
                ResetOnAlarm = (bool?)root.Element("ResetOnAlarm") ?? ResetOnAlarm;
                CountOverrun = (bool?)root.Element("CountOverrun") ?? CountOverrun;
                Repeat = (bool?)root.Element("Repeat") ?? Repeat;
                ShowOnAlarm = (bool?)root.Element("ShowOnAlarm") ?? ShowOnAlarm;
                BalloonOnAlarm = (bool?)root.Element("BalloonOnAlarm") ?? BalloonOnAlarm;
                PlaySound = (bool?)root.Element("PlaySound") ?? PlaySound;
                RunPrograms = (bool?)root.Element("RunPrograms") ?? RunPrograms;
                HideTitleBar = (bool?)root.Element("HideTitleBar") ?? HideTitleBar;
                HidePresetBar = (bool?)root.Element("HidePresetBar") ?? HidePresetBar;
                if (null != root.Element("DisplayType"))
                {
                    DisplayType = (MxApplication.eDisplayType)Enum.Parse(typeof(MxApplication.eDisplayType), root.Element("DisplayType").Value);
                }

                LastTime = (TimeSpan?)root.Element("LastTime") ?? LastTime;
                FontName = (string)root.Element("FontFamily");
                ReadFiles(root, "Sound", Sounds);
                ReadFiles(root, "Program", Programs);
                foreach (XElement element in root.Elements("Bounds"))
                {
                    WindowBounds bounds = ScreenLayout.GetBounds((int)element.Attribute("ScreenWidth"), (int)element.Attribute("ScreenHeight"));
                    bounds.Update((int)element.Attribute("Left"), (int)element.Attribute("Top"), (int)element.Attribute("Width"), (int)element.Attribute("Height"));
                }
            }
            catch
            {
                // A file that can't be read or parsed counts as none.
                SetDefaults();
            }
        }

        /// <summary>
        /// Writes the settings to the file, making its folder when there is none.
        /// </summary>
        public static void Save()
        {
            XElement root = new XElement(
                "Settings",
                new XElement("WheelHook", WheelHook),
                new XElement("ControlKeyHook", ControlKeyHook),
                new XElement("HideOnStart", HideOnStart),
                new XElement("ResetOnAlarm", ResetOnAlarm),
                new XElement("CountOverrun", CountOverrun),
                new XElement("Repeat", Repeat),
                new XElement("ShowOnAlarm", ShowOnAlarm),
                new XElement("BalloonOnAlarm", BalloonOnAlarm),
                new XElement("PlaySound", PlaySound),
                new XElement("RunPrograms", RunPrograms),
                new XElement("HideTitleBar", HideTitleBar),
                new XElement("HidePresetBar", HidePresetBar),
                new XElement("DisplayType", DisplayType),
                new XElement("LastTime", LastTime));
            if (null != FontName)
            {
                root.Add(new XElement("FontFamily", FontName));
            }

            WriteFiles(root, "Sound", Sounds);
            WriteFiles(root, "Program", Programs);
            foreach (KeyValuePair<Size, WindowBounds> pair in ScreenLayout)
            {
                root.Add(new XElement(
                    "Bounds",
                    new XAttribute("ScreenWidth", pair.Key.Width),
                    new XAttribute("ScreenHeight", pair.Key.Height),
                    new XAttribute("Left", pair.Value.Left),
                    new XAttribute("Top", pair.Value.Top),
                    new XAttribute("Width", pair.Value.Width),
                    new XAttribute("Height", pair.Value.Height)));
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            root.Save(FilePath);
        }

        /// <summary>
        /// Sets every setting to its default.
        /// </summary>
        private static void SetDefaults()
        {
            WheelHook = false;
            ControlKeyHook = false;
            HideOnStart = false;
            ResetOnAlarm = false;
            CountOverrun = false;
            Repeat = false;
            ShowOnAlarm = true;
            BalloonOnAlarm = false;
            PlaySound = true;
            RunPrograms = false;
            HideTitleBar = false;
            HidePresetBar = false;
            DisplayType = MxApplication.eDisplayType.HMS;
            LastTime = TimeSpan.Zero;
            FontName = null;
            Sounds = new SoundFileList();
            Programs = new SoundFileList();
            ScreenLayout = new ScreenLayout();
        }

        /// <summary>
        /// Reads the entries of one list.
        /// </summary>
        private static void ReadFiles(XElement root, string name, SoundFileList files)
        {
            foreach (XElement element in root.Elements(name))
            {
                SoundFile file = new SoundFile((string)element.Attribute("Path"));
                file.Arguments = (string)element.Attribute("Arguments") ?? string.Empty;
                file.Enabled = (bool?)element.Attribute("Enabled") ?? true;
                files.Add(file);
            }
        }

        /// <summary>
        /// Writes the entries of one list.
        /// </summary>
        private static void WriteFiles(XElement root, string name, SoundFileList files)
        {
            foreach (SoundFile file in files)
            {
                root.Add(new XElement(name, new XAttribute("Path", file.FilePath), new XAttribute("Arguments", file.Arguments), new XAttribute("Enabled", file.Enabled)));
            }
        }
    }

    /// <summary>
    /// The window bounds kept for each screen resolution.
    /// </summary>
    public class ScreenLayout : Dictionary<Size, WindowBounds>
    {
        /// <summary>
        /// The width of a window on a screen seen for the first time.
        /// </summary>
        private const int DefaultWidth = 360;

        /// <summary>
        /// The height of a window on a screen seen for the first time.
        /// </summary>
        private const int DefaultHeight = 200;

        /// <summary>
        /// Gets the bounds kept for a screen resolution. The first time, it keeps new bounds of the
        /// default size in the middle of the screen.
        /// </summary>
        /// <param name="screenWidth">The width of the screen.</param>
        /// <param name="screenHeight">The height of the screen.</param>
        /// <returns>The bounds, kept so that an update on them is saved.</returns>
        public WindowBounds GetBounds(int screenWidth, int screenHeight)
        {
            Size screen = new Size(screenWidth, screenHeight);
            WindowBounds bounds;
            if (!this.TryGetValue(screen, out bounds))
            {
                bounds = new WindowBounds();
                bounds.Update((screenWidth - DefaultWidth) / 2, (screenHeight - DefaultHeight) / 2, DefaultWidth, DefaultHeight);
                this.Add(screen, bounds);
            }

            return bounds;
        }
    }

    /// <summary>
    /// The position and size of the window on one screen resolution.
    /// </summary>
    public class WindowBounds
    {
        /// <summary>
        /// Gets the left edge.
        /// </summary>
        public int Left { get; private set; }

        /// <summary>
        /// Gets the top edge.
        /// </summary>
        public int Top { get; private set; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// Gets the height.
        /// </summary>
        public int Height { get; private set; }

        /// <summary>
        /// Sets the position and the size.
        /// </summary>
        public void Update(int left, int top, int width, int height)
        {
            this.Left = left;
            this.Top = top;
            this.Width = width;
            this.Height = height;
        }
    }
}
