/*
 * Shows a toggle that turns the shared AtomController.isSplitTunnelingOn flag on or off and swaps
 * the matching panel into view. It also lets the user pick an executable, turns its associated
 * icon into a WPF image, and appends it to the shared AtomController.selectedApp list. The
 * constructor reads the flag to set up the toggle and the panels, and the back button hands the
 * window to VpnHelper.Back.
 */
#region NameSpaces

using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using MelsaFen.Win.Helpers;
using Microsoft.Win32;
#endregion
namespace MelsaFen.Win.Forms
{
    /// <summary>
    /// Interaction logic for SplitTunnelingWin.xaml
    /// </summary>
    public partial class SplitTunnelingWin : Window
    {

        enum type
        {
            chrome,
            firefox,
            facebook,
            twitter,
            yutube
        };


        #region Constructor
        /// <summary>
        /// 
        ///   Initializes a new instance of the  <see cref="SplitTunnelingWin"/>  class.
        /// This is the constructor of the class
        /// 
        /// </summary>
        public SplitTunnelingWin()
        {
            InitializeComponent();
            VpnHelper.SetScreenStartPosition(this);
            populateWin();
        }
        #endregion

        #region Methods

        void populateWin()
        {
            // The toggle and panels come from the shared flag, so reopening the window shows the
            // state left by whichever window last changed it.
            toggleBtn.IsChecked = AtomController.isSplitTunnelingOn;
            spSplitTunnelOff.Visibility = AtomController.isSplitTunnelingOn ? Visibility.Collapsed : Visibility.Visible;
            spSplitTunnelOn.Visibility = AtomController.isSplitTunnelingOn ? Visibility.Visible : Visibility.Collapsed;
        }


        #endregion

        #region Button Click Events
        /// <summary>
        /// 
        /// This event is called when check box is checked
        /// 
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked each swap which panel is visible and write the shared flag, so
            // the flag follows the toggle.
            spSplitTunnelOff.Visibility = Visibility.Collapsed;
            spSplitTunnelOn.Visibility = Visibility.Visible;
            AtomController.isSplitTunnelingOn = true;

        }

        /// <summary>
        /// 
        /// This event is called whwn checkbox has unchecked
        /// 
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            AtomController.isSplitTunnelingOn = false;
            spSplitTunnelOff.Visibility = Visibility.Visible;
            spSplitTunnelOn.Visibility = Visibility.Collapsed;
        }

        #endregion
        #region Events
        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            VpnHelper.Back(this);
        }

        private void ChkFirefox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void ChkFirefox_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void ChkChrome_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void ChkChrome_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void ChkFacebook_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void ChkFacebook_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void ChkTwitter_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void ChkTwitter_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void ChkYoutube_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void ChkYoutube_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = ".exe file (*.exe)|*.exe";
                // Starts in the Program Files folder as Environment reports it, which for a 32-bit
                // process is the x86 folder.
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);


                // This is the WPF dialog from Microsoft.Win32, whose ShowDialog returns a nullable
                // bool; comparing with true treats both cancel and null as no choice.
                if (openFileDialog.ShowDialog() == true)
                {
                    // Unlike the list in SplitTunnelingDefault, no duplicate check is made here,
                    // so picking the same file twice adds it twice.
                    SelectedApps newApp = new SelectedApps() { FullPath = openFileDialog.FileName, AppName = System.IO.Path.GetFileNameWithoutExtension(openFileDialog.FileName) };

                    // The associated icon is copied into a GDI+ bitmap and converted; both are
                    // disposed when the using blocks end, after BitmapToImageSource has already
                    // read their pixels.
                    using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(openFileDialog.FileName))
                    using (Bitmap bitmap = icon.ToBitmap())
                        newApp.BitmapImage = BitmapToImageSource(bitmap);
                    // imgTest shows the icon of the most recently added file.
                    imgTest.Source = newApp.BitmapImage;

                    AtomController.selectedApp.Add(newApp);
                    // Setting ItemsSource to null before rebinding the same list makes the list
                    // box reload it, since a plain List sends no change notices.
                    lstSelectedApps.ItemsSource = null;
                    lstSelectedApps.ItemsSource = AtomController.selectedApp;
                }


            }
            catch (Exception ex)
            {
                AtomLogger.LogException(ex);
            }

        }

        /// <summary>
        /// Saves the bitmap as BMP into a memory stream, rewinds the stream and decodes it into a
        /// BitmapImage.
        /// </summary>
        private BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;
                var bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                // OnLoad makes the image decode fully during EndInit, so it stays usable after the
                // using block disposes the stream.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }
        }


        #endregion

    }
}
