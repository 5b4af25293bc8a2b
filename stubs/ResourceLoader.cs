// Stand-in for the program's hidden string table. The table that the real ResourceLoader reads is
// hidden from readers and is not part of these sources, so this stand-in holds no strings and
// decodes nothing: every lookup throws. The window, whose fields look strings up, therefore cannot
// be built with it.
namespace App.Runtime
{
    using System;

    /// <summary>
    /// Looks the program's strings up by id.
    /// </summary>
    public static class ResourceLoader
    {
        /// <summary>
        /// Returns the string of the given id. This stand-in has none and always throws.
        /// </summary>
        /// <param name="id">The id of the string.</param>
        /// <returns>Never returns.</returns>
        /// <exception cref="NotSupportedException">Always: the strings are hidden.</exception>
        public static string LookupString(int id)
        {
            throw new NotSupportedException("String " + id + ": the program's strings are hidden and are not part of these sources.");
        }
    }
}
