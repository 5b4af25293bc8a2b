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
        public static Icon AppIcon { get; } = LoadIcon___("AppIcon.ico");

        /// <summary>
        /// Gets the icon during the alarm.
        /// </summary>
        public static Icon AlarmIcon { get; } = LoadIcon___("AlarmIcon.ico");

        /// <summary>
        /// Gets the icon while stopped.
        /// </summary>
        public static Icon StoppedIcon { get; } = LoadIcon___("StoppedIcon.ico");

        /// <summary>
        /// Gets the icon while paused.
        /// </summary>
        public static Icon PausedIcon { get; } = LoadIcon___("PausedIcon.ico");

        /// <summary>
        /// Gets the icon while running.
        /// </summary>
        public static Icon RunningIcon { get; } = LoadIcon___("RunningIcon.ico");

        /// <summary>
        /// Reads an embedded icon.
        /// </summary>
        private static Icon LoadIcon___(string fileName)
        {
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("MxApplication.Properties." + fileName))
            {
                return new Icon(stream);
            }
        }
    }
}
