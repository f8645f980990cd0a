/*
 * Lets the user switch split tunneling on or off and keep a list of chosen executables, both held
 * as shared state on AtomController. The constructor sets the toggle, the two panels and the list
 * from that state. The toggle handlers write the flag back, and the add and delete handlers edit
 * this window's observable copy and the shared app list together.
 */
using MelsaFen.Win.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace MelsaFen.Win.Forms
{
    /// <summary>
    /// Interaction logic for SplitTunnelingDefault.xaml
    /// </summary>
    public partial class SplitTunnelingDefault : Window
    {
        #region Data Members
        /// <summary>
        /// Window-local list that the list box shows; the add handler checks it for duplicates and
        /// then copies it back to AtomController.selectedApp.
        /// </summary>
        ObservableCollection<SelectedApps> myFilesList = new ObservableCollection<SelectedApps>();
        #endregion
        public SplitTunnelingDefault()
        {
            InitializeComponent();
            VpnHelper.SetScreenStartPosition(this);
            populateWin();
        }

        void populateWin()
        {
            toggleBtn.IsChecked = AtomController.isSplitTunnelingOn;
            spSplitTunnelOff.Visibility = AtomController.isSplitTunnelingOn ? Visibility.Collapsed : Visibility.Visible;
            spSplitTunnelOn.Visibility = AtomController.isSplitTunnelingOn ? Visibility.Visible : Visibility.Collapsed;

            // With an empty shared list, the field keeps its empty collection and the list box has
            // no ItemsSource until an app is added.
            if (AtomController.selectedApp.Count > 0) {
                
                myFilesList = new ObservableCollection<SelectedApps>(AtomController.selectedApp);
                lbFiles.ItemsSource = myFilesList;

            }

        }

        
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

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            spSplitTunnelOff.Visibility = Visibility.Collapsed;
            spSplitTunnelOn.Visibility = Visibility.Visible;
            AtomController.isSplitTunnelingOn = true;

        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            AtomController.isSplitTunnelingOn = false;
            spSplitTunnelOff.Visibility = Visibility.Visible;
            spSplitTunnelOn.Visibility = Visibility.Collapsed;
            spSplitTunnelOn.Visibility = Visibility.Hidden;
        }


        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();

                openFileDialog.Filter = ".exe file (*.exe)|*.exe";
                // Opens in the 32-bit program folder when it exists, otherwise at the drive root.
                if (Directory.Exists(@"C:\Program Files (x86)"))
                {
                    openFileDialog.InitialDirectory = @"C:\Program Files (x86)";
                }
                else{
                    openFileDialog.InitialDirectory = @"C:\";
                }
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string filePath = openFileDialog.FileName;

                    // A path that is already listed ends the handler early, so neither the list
                    // nor the shared state changes.
                    var item = myFilesList.Where(o => o.FullPath == filePath).FirstOrDefault();
                    if (item != null)
                        return; 

                    FileToImageIconConverter fileIcon = new FileToImageIconConverter(filePath);
                    ImageSource imgToDisplay = fileIcon.Icon;
                    // The display name is the file name without its .exe extension, e.g.
                    // C:\Apps\tool.exe gives tool.
                    myFilesList.Add(new SelectedApps() { AppName = System.IO.Path.GetFileNameWithoutExtension(openFileDialog.SafeFileName), BitmapSource = imgToDisplay, FullPath = openFileDialog.FileName });

                }
                // This also runs after a cancelled dialog, which then just rebinds and recopies
                // the unchanged list.
                lbFiles.ItemsSource = myFilesList;
                AtomController.selectedApp = null;
                // The shared list is replaced by a fresh copy, so later changes to myFilesList
                // reach it only at the next add.
                AtomController.selectedApp = new List<SelectedApps>(myFilesList);
            }
            catch (Exception ex)
            {
                AtomLogger.LogException(ex);
            }

        }


        private void BtnDeleteApp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var btn = sender as Button;

                // The delete button's Tag holds its app's full path; the match is looked up in the
                // shared list, and that same object is removed from both lists.
                var app = AtomController.selectedApp.Where(o => o.FullPath == btn.Tag.ToString()).FirstOrDefault();

                if (app != null)
                {
                    myFilesList.Remove(app);
                    AtomController.selectedApp.Remove(app);
                }

                

                // Clearing ItemsSource first makes the list box re-read a plain List, which sends
                // no change notices; after a delete the box is bound to the shared list, not
                // myFilesList.
                lbFiles.ItemsSource = null;
                lbFiles.ItemsSource = AtomController.selectedApp;
            }
            catch (Exception ex)
            {
                AtomLogger.LogException(ex);
            }
        }

        private void LbFiles_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
