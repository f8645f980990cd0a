#region NameSpaces

using System;
using System.Collections.Generic;
using System.Management;
using System.Windows;
using System.Windows.Input;
using MelsaFen.Win.Helpers;

#endregion

namespace MelsaFen.Win.Forms
{
    /// <summary>
    ///   Interaction logic for SplashWin.xaml
    /// </summary>
    public partial class SplashWin : Window
    {
        #region Data Members

        List<string> apps = new List<string>() { "google chrome", "mozilla firefox", "facebook", "twitter", "youtube" };
        #endregion

        /// <summary>
        /// 
        ///   Initializes a new instance of the  <see cref="SplashWin"/>  class.
        ///   This is the constructest of the class
        /// 
        /// </summary>
        public SplashWin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 
        /// This method is called when windows is loaded
        /// 
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void WinSplash_Loaded(object sender, RoutedEventArgs e)
        {
            VpnHelper.SetScreenStartPosition(this);
            App appObj = (App)Application.Current;
            // The language dictionary is set before anything else shows text that depends on it.
            appObj.SetLanguageDictionary(null);

            AtomController.Init("YOUR_ATOM_SECRET_KEY");



            // This blocks the UI thread for five seconds, so the splash stays frozen before any
            // later step runs.
            System.Threading.Thread.Sleep(5000);
            // The language dialog runs only while "IsFirstTime" is "1", and before the licence
            // check and login window.
            if (VpnHelper.GetValue("IsFirstTime") == "1")
                isFirstTimeRunAndLanguageSelection();

            securityCheck();

            // The login window is shown before this window hides, so the application always has a
            // visible window.
            new LoginWin().Show();
            this.Hide();
        }

        void isFirstTimeRunAndLanguageSelection()
        {
            try
            {
                LanguageWin win = new LanguageWin();
                win.Topmost = true;
                win.ShowDialog();
                // The flag is cleared only after the dialog closes without an exception, so a
                // failed dialog is offered again on the next start.
                VpnHelper.SetValue("IsFirstTime", "0");
            }
            catch (Exception ex)
            {
                AtomLogger.LogException(ex);
            }
        }

        void securityCheck()
        {
            try
            {
                AtomSecurity security = new AtomSecurity(null, null);
                var str = security.GetEncryptedText(DateTime.Now.ToShortDateString());

                var enc= VpnHelper.GetValue("Setup");
                // Any missing, undecryptable or unparsable "Setup" value throws here, and the
                // catch below then marks the setup invalid.
                var Dt = Convert.ToDateTime(security.GetDecryptedText(enc));

                var marker = VpnHelper.GetValue("IsLicApplied");
                if (marker == "1")
                {
                    // The licence date stored under "Setup" is accepted for 35 days after that
                    // date, compared by calendar day only; for example a date of 1 March stays
                    // valid through 5 April and fails from 6 April.
                    if (Dt.AddDays(35).Date < DateTime.Now.Date)
                    {
                        VpnHelper.SetupValid = false;
                    }
                    else
                    {
                        VpnHelper.SetupValid = true;
                    }
                }
                else
                {
                    // Without the "IsLicApplied" marker set to "1", the setup counts as valid
                    // whatever date is stored.
                    VpnHelper.SetupValid = true;
                }


            }
            catch (Exception ex)
            {
                // Every failure in this check ends with SetupValid false, so errors never leave a
                // stale true value behind.
                AtomLogger.LogException(ex);
                VpnHelper.SetupValid = false;
            }
        }

        #region Events
        /// <summary>
        /// 
        /// This method is called when mouse down is fired on image
        /// 
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            VpnHelper.SetScreenStartPosition(this);
        }

        #endregion
        #region Methods

        /// <summary>
        /// This methid Loads the names of software installed on system
        /// </summary>
        /// 
        private void LoadSoftwareList()
        {
            List<string> installed = new List<string>();
            ManagementObjectCollection objCollection;
            // Win32_Product queries installed MSI packages through WMI, and the query can be slow.
            ManagementObjectSearcher objSearcher = new ManagementObjectSearcher("Select * from Win32_Product");

            objCollection = objSearcher.Get();

            foreach (ManagementObject current in objCollection)
            {
                // This throws if a product has a null Name.
                installed.Add(current["Name"].ToString());
            }
        }
        #endregion


    }
}
