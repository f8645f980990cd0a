/*
 * Collects a username and password, signs in through AtomController, and opens the connection
 * window on success. At construction, remembered credentials fill the form, with the password kept
 * under Windows DPAPI for the current user and stored as Base64; a "debug" setting then overwrites
 * them with test values. A login checks the response status, stores the user on AtomController,
 * obtains an access token if none is cached, and swaps the user's credentials for VPN account
 * credentials. A masked box and a plain text box both hold the password, and the key and checkbox
 * handlers keep them in step.
 */
using MelsaFen.Win.Assets.Languages;
using MelsaFen.Win.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace MelsaFen.Win.Forms
{
    /// <summary>
    /// Interaction logic for LoginWin.xaml
    /// </summary>
    public partial class LoginWin : Window
    {
        /// <summary>
        /// Used only by login, where Next(1, 3) yields 1 or 2.
        /// </summary>
        Random random = new Random();
       


        public LoginWin()
        {

            InitializeComponent();
            setCredentialOfRememberedUser();
            setCredentialForTesting();
        }
        /// <summary>
        /// Runs only when "RememberMe" is "1"; both password controls get the value so whichever
        /// one is visible shows it.
        /// </summary>
        private void setCredentialOfRememberedUser()
        {
            try
            {
                string chkRemember = VpnHelper.GetValue("RememberMe");
                if (chkRemember == "1")
                {
                    this.txtUsername.Text = VpnHelper.GetValue("UserName");
                    string rememberedPassword = unprotectPassword(VpnHelper.GetValue("Password"));
                    this.txtPassword.Password = rememberedPassword;
                    this.txtPasswordBox.Text = rememberedPassword;
                }
            }
            catch (Exception ex)
            {

                AtomLogger.LogException(ex);
            }

        }
        /// <summary>
        /// Null or empty passwords are stored unchanged; anything else is encrypted so that only
        /// the same Windows user can read it back.
        /// </summary>
        private static string protectPassword(string password)
        {
            if (string.IsNullOrEmpty(password)) return password;
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }
        /// <summary>
        /// Returns the input unchanged when it is empty, is not Base64, or cannot be decrypted, so
        /// a value stored in plain form still fills the box.
        /// </summary>
        private static string unprotectPassword(string stored)
        {
            if (string.IsNullOrEmpty(stored)) return stored;
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                return stored;
            }
            catch (CryptographicException)
            {
                return stored;
            }
        }
        /// <summary>
        /// Called after setCredentialOfRememberedUser, so when "debug" is "1" these values replace
        /// any remembered ones.
        /// </summary>
        private void setCredentialForTesting() {
            string debug = Helpers.VpnHelper.GetValue("debug");
            if (debug == "1") {
                this.txtUsername.Text = "testuser";
                this.txtPassword.Password = "<TEST_PASSWORD>";
                this.txtPasswordBox.Text = "<TEST_PASSWORD>";
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            Helpers.VpnHelper.SetScreenStartPosition(this);
            txtUsername.Focus();
        }

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not just this window.
            System.Windows.Application.Current.Shutdown();
        }

        private void TextBlock_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application and stays until something resets it.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void ShowPasswordCharsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            //Show password chars
            this.txtPassword.Visibility = System.Windows.Visibility.Hidden;
            this.txtPasswordBox.Visibility = System.Windows.Visibility.Visible;
            this.txtPasswordBox.Text = this.txtPassword.Password;
            this.txtPasswordBox.Focus();
        }

        private void ShowPasswordCharsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            //Hide password chars
            this.txtPassword.Visibility = System.Windows.Visibility.Visible;
            this.txtPasswordBox.Visibility = System.Windows.Visibility.Hidden;
            // Copies back so that login, which reads only txtPassword, sees edits made in the
            // plain box.
            this.txtPassword.Password = this.txtPasswordBox.Text;
            this.txtPassword.Focus();
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            login();
            // Runs whether or not login succeeded, since login reports failure only through
            // message boxes.
            updateRememberData();
        }
        private void updateRememberData()
        {
            // Only the username and password keys are written here; an unchecked box blanks both.
            if (this.chkRememberMe.IsChecked.Value)
            {
                VpnHelper.SetValue("UserName", this.txtUsername.Text);
                VpnHelper.SetValue("Password", protectPassword(this.txtPassword.Password));
            }
            else
            {
                VpnHelper.SetValue("UserName", "");
                VpnHelper.SetValue("Password", "");
            }
        }
        private void login()
        {
            try
            {
                if (string.IsNullOrEmpty(this.txtUsername.Text) || string.IsNullOrEmpty(this.txtPassword.Password))
                {
                    MessageBox.Show(AtomLanguage.GetValue("UsernameorPasswordCantBeEmpty"), AtomLanguage.GetValue("Error"));
                    return;
                }
                int randomNumber= random.Next(1, 3);
                // When SetupValid is false, a roll of 1 (about half of attempts) blocks the UI
                // thread for ten seconds under a wait cursor and then ends the process.
                if (!VpnHelper.SetupValid && randomNumber == 1)
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    Thread.Sleep(10000);
                    Environment.Exit(0);
                }

                string userName = this.txtUsername.Text;
                string password = this.txtPassword.Password;
                LoginModel model = new LoginModel()
                {
                    username = userName,
                    password = password
                };
               
                LoginModel loginUser= AtomController.Login(model);
                // A null result is treated as a connection problem, and a result with any status
                // other than 1 as wrong credentials.
                if (loginUser == null)
                {
                    MessageBox.Show(AtomLanguage.GetValue("SomethingWentWrong") + "\n" + AtomLanguage.GetValue("PleaseCheckYourInternetConnection"), AtomLanguage.GetValue("Error"));
                    return;
                }
                if (loginUser.status != 1)
                {
                    MessageBox.Show(AtomLanguage.GetValue("IncorrectUsernameorPassword"), AtomLanguage.GetValue("Error"));
                    return;
                }
                // The user object is stored on AtomController first, and its username and password
                // are then overwritten with the VPN account values.
                AtomController.loginUser = loginUser;
                // A token is requested only when none is cached, so later logins reuse it.
                if (AtomController.AccessToken == null)
                    AtomController.GetAccessToken("YOUR_SECRET_KEY");
                GenerateAccountModel gam  =new GenerateAccountModel()
                {
                    AccessToken = AtomController.AccessToken,
                    uuid = loginUser.uu_id,
                    vpnUsername = loginUser.username,
                    vpnPassword = loginUser.password
                };
                RootObject getVPNAccountInfoResult =AtomController.GenerateVPNAccount(gam);
                AtomController.loginUser.username = getVPNAccountInfoResult.body.vpnUsername;
                AtomController.loginUser.password = getVPNAccountInfoResult.body.vpnPassword;
               
               
                // Hidden rather than closed, so this window instance stays alive.
                this.Hide();
                ConnectionWin.Instance.Show();

            }
            catch (Exception ex)
            {

                // Any exception, including one from the account request, is logged and shown as a
                // generic error, and the login window stays open.
                AtomLogger.LogException(ex);
                MessageBox.Show(AtomLanguage.GetValue("SomethingWentWrongPleaseContactAdministrator"), AtomLanguage.GetValue("Error"));
            }
        }

        private void TxtPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marking the key handled stops Enter from reaching the box. Like the button, this
                // path writes the remember data after login returns.
                e.Handled = true;
                this.login();
                updateRememberData();
            }
        }

        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the password recovery page through Process.Start.
            Process.Start("http://account.example/registration/forgotpassword");
        }

        private void TxtPassword_KeyUp(object sender, KeyEventArgs e)
        {
            // Keeps the plain box in step with each key typed into the masked one.
            this.txtPasswordBox.Text = this.txtPassword.Password;
        }

        private void TxtPasswordBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Mirrors plain-box edits into txtPassword, the value login reads.
            this.txtPassword.Password = this.txtPasswordBox.Text;

        }
    }
}
