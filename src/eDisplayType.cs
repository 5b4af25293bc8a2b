namespace MxApplication
{
    /// <summary>
    /// The form of the time display.
    /// </summary>
    public enum eDisplayType
    {
        /// <summary>
        /// Hours, minutes and seconds.
        /// </summary>
        HMS,

        /// <summary>
        /// Minutes and seconds.
        /// </summary>
        MS,

        /// <summary>
        /// Seconds.
        /// </summary>
        S,
    }
}
