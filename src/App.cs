using System;
using System.Windows;
using System.Windows.Media;
using App.Runtime;

namespace MxApplication
{
    /// <summary>
    /// The program: reads the command line, holds the resources that the window looks up and shows
    /// the window.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Starts the program.
        /// </summary>
        /// <param name="args">The command-line options.</param>
        [STAThread]
        public static void Main(string[] args)
        {
            AppConfig.Parse(args);
            App app = new App();

            // Menu text, menu and submenu background, menu and check box border, check box
            // background and submenu arrow.
            app.AddBrush(38216, Colors.Gainsboro);
            app.AddBrush(38160, Color.FromRgb(0x20, 0x20, 0x20));
            app.AddBrush(38156, Color.FromRgb(0x58, 0x58, 0x58));
            app.AddBrush(37963, Color.FromRgb(0x30, 0x30, 0x30));
            app.AddBrush(38352, Colors.Gainsboro);

            // Disabled text and check mark, highlighted item, checked and disabled check box
            // background and border, and the menu separator.
            app.AddBrush(38082, Colors.Gray);
            app.AddBrush(38078, Color.FromRgb(0x40, 0x40, 0x40));
            app.AddBrush(38051, Color.FromRgb(0x38, 0x38, 0x38));
            app.AddBrush(38350, Colors.DimGray);
            app.AddBrush(38512, Color.FromRgb(0x58, 0x58, 0x58));

            // The title bar status icon: its colour while stopped, and its shapes for the alarm,
            // stopped, paused and running. The art is missing, so each shape is a blank placeholder.
            app.AddBrush(36912, Colors.DodgerBlue);
            app.Resources.Add(ResourceLoader.LookupString(36942), new PathGeometry());
            app.Resources.Add(ResourceLoader.LookupString(36917), new PathGeometry());
            app.Resources.Add(ResourceLoader.LookupString(36923), new PathGeometry());
            app.Resources.Add(ResourceLoader.LookupString(36897), new PathGeometry());

            app.Run(new CountdownWindow());
        }

        /// <summary>
        /// Adds a plain brush under the key of a string id.
        /// </summary>
        private void AddBrush(int id, Color color)
        {
            SolidColorBrush brush = new SolidColorBrush(color);
            brush.Freeze();
            this.Resources.Add(ResourceLoader.LookupString(id), brush);
        }
    }
}
