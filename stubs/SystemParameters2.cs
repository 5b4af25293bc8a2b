// Stand-in for SystemParameters2 of WPF's shell integration library
// (Microsoft.Windows.Shell), which the package registry here does not serve. It holds only what
// the window reads, and hands on to WPF's own SystemParameters.
namespace Microsoft.Windows.Shell
{
    using System.Windows;

    /// <summary>
    /// System metrics of the window frame.
    /// </summary>
    public class SystemParameters2
    {
        /// <summary>
        /// The one instance.
        /// </summary>
        private static readonly SystemParameters2 current = new SystemParameters2();

        /// <summary>
        /// Gets the one instance.
        /// </summary>
        public static SystemParameters2 Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// Gets the width of the resize border around a window.
        /// </summary>
        public Thickness WindowResizeBorderThickness
        {
            get
            {
                return SystemParameters.WindowResizeBorderThickness;
            }
        }
    }
}
