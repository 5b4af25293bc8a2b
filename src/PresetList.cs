namespace App.Runtime
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml.Linq;

    /// <summary>
    /// What a preset button does.
    /// </summary>
    public enum PresetKind
    {
        /// <summary>
        /// Sets the time and starts.
        /// </summary>
        Set,

        /// <summary>
        /// Adds the time.
        /// </summary>
        Add,

        /// <summary>
        /// Subtracts the time.
        /// </summary>
        Subtract,

        /// <summary>
        /// Resets the timer.
        /// </summary>
        Reset,

        /// <summary>
        /// Starts, pauses or resumes the timer.
        /// </summary>
        StartPause,

        /// <summary>
        /// Opens the menu.
        /// </summary>
        Menu,

        /// <summary>
        /// Closes the program.
        /// </summary>
        Exit,
    }

    /// <summary>
    /// One preset button.
    /// </summary>
    public class Preset
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Preset"/> class with a width of 1.
        /// </summary>
        public Preset()
        {
            this.Width = 1d;
        }

        /// <summary>
        /// Gets or sets the text of the button.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the time the button sets, adds or subtracts.
        /// </summary>
        public TimeSpan Time { get; set; }

        /// <summary>
        /// Gets or sets what the button does.
        /// </summary>
        public PresetKind Kind { get; set; }

        /// <summary>
        /// Gets or sets the star width of the button's column.
        /// </summary>
        public double Width { get; set; }
    }

    /// <summary>
    /// The preset buttons and how they look, kept in an XML file that a person can edit.
    /// </summary>
    public class PresetList : List<Preset>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PresetList"/> class with buttons 24 high.
        /// </summary>
        public PresetList()
        {
            this.ButtonHeight = 24;
        }

        /// <summary>
        /// Gets or sets the height of the buttons.
        /// </summary>
        public int ButtonHeight { get; set; }

        /// <summary>
        /// Gets or sets the name of the buttons' font; null for WPF's message font.
        /// </summary>
        public string FontName { get; set; }

        /// <summary>
        /// Gets the buttons' font.
        /// </summary>
        public System.Windows.Media.FontFamily FontFamily
        {
            get
            {
                return (null == this.FontName) ? System.Windows.SystemFonts.MessageFontFamily : new System.Windows.Media.FontFamily(this.FontName);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the buttons' text is bold.
        /// </summary>
        public bool IsBold { get; set; }

        /// <summary>
        /// Reads a preset file.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <returns>The presets, or null when the file can't be read or is no preset list.</returns>
        public static PresetList Load(string path)
        {
            try
            {
                XElement root = XElement.Load(path);
                if ("PresetList" != root.Name.LocalName)
                {
                    return null;
                }

                PresetList list = new PresetList();
                list.ButtonHeight = (int?)root.Attribute("ButtonHeight") ?? list.ButtonHeight;
                list.FontName = (string)root.Attribute("FontFamily");
                list.IsBold = (bool?)root.Attribute("IsBold") ?? false;
                foreach (XElement element in root.Elements("Preset"))
                {
                    Preset preset = new Preset();
                    preset.Label = (string)element.Attribute("Label");
                    preset.Time = TimeSpan.Parse((string)element.Attribute("Time"), CultureInfo.InvariantCulture);
                    preset.Kind = (PresetKind)Enum.Parse(typeof(PresetKind), (string)element.Attribute("Kind"));
                    preset.Width = (double?)element.Attribute("Width") ?? preset.Width;
                    list.Add(preset);
                }

                return list;
            }
            catch
            {
                // A file that can't be read or parsed gives no list.
                return null;
            }
        }

        /// <summary>
        /// Writes the presets to a file, making its folder when there is none.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        public void Save(string path)
        {
            XElement root = new XElement("PresetList", new XAttribute("ButtonHeight", this.ButtonHeight), new XAttribute("IsBold", this.IsBold));
            if (null != this.FontName)
            {
                root.Add(new XAttribute("FontFamily", this.FontName));
            }

            foreach (Preset preset in this)
            {
                root.Add(new XElement(
                    "Preset",
                    new XAttribute("Label", preset.Label),
                    new XAttribute("Time", preset.Time.ToString("c", CultureInfo.InvariantCulture)),
                    new XAttribute("Kind", preset.Kind),
                    new XAttribute("Width", preset.Width)));
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            root.Save(path);
        }
    }
}
