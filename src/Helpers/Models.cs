/*
 * Holds UI-side models. SelectedApps describes one application with its path, icons and selection
 * flag and is kept in AtomController.selectedApp for split tunneling. MyCountry extends the SDK
 * Country with an image path and an icon.
 */
using Atom.Core.Models;
using System.Windows;
using System.Windows.Media;

namespace MelsaFen.Win.Helpers
{
    public class User
    {
        public string Name { get; set; }
        public int Age { get; set; }
        public string Mail { get; set; }

    }
    public class SelectedApps
    {
        public string AppIcon { get; set; }
        public System.Drawing.Icon Icon { get; set; }
        public System.Drawing.Bitmap BitmapIcon { get; set; }
        public string AppName { get; set; }
        public string FullPath { get; set; }
        public bool IsSelected { get; set; }
        public string ButtonUri { get; set; }
        /// <summary>
        /// Internal setters limit assignment of the WPF images to this assembly.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage BitmapImage { get; internal set; }
        public ImageSource BitmapSource { get; internal set; }
    }
    public class MyCountry: Country
    {
        public string ImagePath { get; set; }
        public string selectedIcon { get; set; }
    }
}
