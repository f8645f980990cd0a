/*
 * Lets the user pick the interface language from a fixed list and saves the choice. On load, the
 * list fills the combo box and the stored "lang" value preselects its entry. Save writes the
 * choice back under "lang", has the App reload its language dictionary, and queues a status
 * refresh on the connection window before closing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;

namespace MelsaFen.Win.Forms
{
    /// <summary>
    /// Interaction logic for LanguageWin.xaml
    /// </summary>
    public partial class LanguageWin : Window
    {
        /// <summary>
        /// Filled by InitLanguages; its entries are the exact strings stored under "lang".
        /// </summary>
        List<string> _languages = new List<string>();

        public LanguageWin()
        {
            InitializeComponent();
            Helpers.VpnHelper.SetScreenStartPosition(this);


        }

        private void CmbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitLanguages();
                this.cmbLanguage.ItemsSource = _languages;
                // If the stored value matches no entry, the combo box keeps no selection and Save
                // returns without writing.
                cmbLanguage.SelectedItem = Helpers.VpnHelper.GetValue("lang");
            }
            catch (Exception ex)
            {

                Helpers.AtomLogger.LogException(ex);
            }
            
        }
        private void InitLanguages() {
            _languages.Add("English");
            _languages.Add("Polish");
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cmbLanguage.SelectedIndex == -1 || cmbLanguage.SelectedValue == null) return;
                object value = cmbLanguage.SelectedValue;
                Helpers.VpnHelper.SetValue("lang", value.ToString());
                App app = (App)Application.Current;
                app.SetLanguageDictionary();
                // Queued on the dispatcher, so the refresh runs only after this handler, including
                // Close, has finished.
                this.Dispatcher.BeginInvoke(new ThreadStart(() => ConnectionWin.Instance.UpdateConnectStatusForLanguageChange()));
                this.Close();
            }
            catch (Exception ex)
            {

                Helpers.AtomLogger.LogException(ex);
            }

        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
