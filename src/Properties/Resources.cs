namespace MxApplication.Properties
{
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// The icons of the tray, read from .ico files embedded in the program.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Gets the program's icon.
        /// </summary>
        public static Icon AppIcon { get; } = LoadIcon("AppIcon.ico");

        /// <summary>
        /// Gets the icon during the alarm.
        /// </summary>
        public static Icon AlarmIcon { get; } = LoadIcon("AlarmIcon.ico");

        /// <summary>
        /// Gets the icon while stopped.
        /// </summary>
        public static Icon StoppedIcon { get; } = LoadIcon("StoppedIcon.ico");

        /// <summary>
        /// Gets the icon while paused.
        /// </summary>
        public static Icon PausedIcon { get; } = LoadIcon("PausedIcon.ico");

        /// <summary>
        /// Gets the icon while running.
        /// </summary>
        public static Icon RunningIcon { get; } = LoadIcon("RunningIcon.ico");

        /// <summary>
        /// Reads an embedded icon.
        /// </summary>
        private static Icon LoadIcon(string fileName)
        {
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("MxApplication.Properties." + fileName))
            {
                return new Icon(stream);
            }
        }
    }
}
