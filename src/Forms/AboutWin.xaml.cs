/*
 * Shows the running assembly's version in an about window and answers its minimize, close and back
 * buttons; each click handler catches any exception and passes it to AtomLogger.LogException
 * instead of letting it escape the handler.
 */
using MelsaFen.Win.Helpers;
using System;
using System.Reflection;
using System.Windows;

namespace MelsaFen.Win.Forms
{
    /// <summary>
    /// Interaction logic for AboutWin.xaml
    /// </summary>
    public partial class AboutWin : Window
    {
        public AboutWin()
        {
            // Must run first: lblVersion and the other named XAML controls are only set once
            // InitializeComponent has run.
            InitializeComponent();
            VpnHelper.SetScreenStartPosition(this);
            lblVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            }
            catch (Exception ex)
            {
                AtomLogger.LogException(ex);
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                AtomLogger.LogException(ex);
            }
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VpnHelper.Back(this);
            }
            catch (Exception ex)
            {
                AtomLogger.LogException(ex);
            }
        }
    }
}
