using MelsaFen.Win.Forms;
using System;
using System.Configuration;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace MelsaFen.Win.Helpers
{
    /// <summary>
    /// VPN helper
    /// </summary>
    public static class VpnHelper
    {
        public static bool SetupValid { get; set; } = false;

        /// <summary>
        /// Convert a GDI bitmap into a WPF bitmap source.
        /// </summary>
        public static BitmapSource loadBitmap(System.Drawing.Bitmap source)
        {
            // GetHbitmap creates a GDI handle that the GC does not track. The finally releases it
            // even when the conversion throws.
            IntPtr ip = source.GetHbitmap();
            BitmapSource bs = null;
            try
            {
                bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(ip);
            }

            return bs;
        }

        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);
        /// <summary>
        /// Position the window near the bottom-right corner of the screen.
        /// </summary>
        /// <param name="obj"></param>
        public static void SetScreenStartPosition(Window obj)
        {
            // Width and Height must be set, not NaN, before this runs. For example, a work area
            // right edge of 1920 and a width of 400 give Left = 1420.
            Rect workingArea = System.Windows.SystemParameters.WorkArea;
            // Positions the form near the bottom-right corner of the screen
            obj.Left = workingArea.Right - obj.Width - 100;
            obj.Top = workingArea.Bottom - obj.Height;
        }

        /// <summary>
        /// Back the window.
        /// </summary>
        /// <param name="obj"></param>
        internal static void Back(Window obj)
        {
            // Hides instead of closing, so this window can be shown again later.
            obj.Hide();
            ConnectionWin.Instance.Show();
        }

        /// <summary>
        /// Set the value of the configuration file.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetValue(string key, string value)
        {
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(System.Windows.Forms.Application.ExecutablePath);
                // Remove followed by Add replaces the value. Remove ignores a missing key, so this
                // also creates new keys.
                config.AppSettings.Settings.Remove(key);
                config.AppSettings.Settings.Add(key, value);
                config.Save(ConfigurationSaveMode.Minimal);
            }
            catch(Exception ex)
            {
                AtomLogger.LogException(ex);
            }

        }

        public static string GetValue(string key)
        {
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
                // A missing key makes the indexer return null, and .Value then throws. The
                // exception is logged and an empty string is returned.
                return config.AppSettings.Settings[key].Value;
            }
            catch (Exception ex)
            {
                AtomLogger.LogException(ex);
                return string.Empty;
            }
        }
    }
}
