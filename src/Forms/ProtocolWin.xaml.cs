/*
 * Lets the user choose TCP, UDP or IKEV as the connection protocol and keeps the choice in static
 * fields on AtomController. The constructor checks the radio button that matches the saved
 * protocol name, defaulting to TCP when none is saved. Radio-button checks and list selections
 * both go through selectProtocol. It loads the protocol list on first use, checks one button,
 * stores the name string and the matching protocol object, then clears the list selection.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MelsaFen.Win.Forms
{
    /// <summary>
    /// Interaction logic for ProtocolWin.xaml
    /// </summary>
    public partial class ProtocolWin : Window
    {
        public ProtocolWin()
        {
            InitializeComponent();
            Helpers.VpnHelper.SetScreenStartPosition(this);
            // An empty or null saved name leaves TCP checked, since setRadioButton returns at once
            // in that case.
            if (Helpers.AtomController.selectedProtocolString == string.Empty || Helpers.AtomController.selectedProtocolString == "" || Helpers.AtomController.selectedProtocolString == null) this.rbTCP.IsChecked = true;
            setRadioButton();
        }
        private void setRadioButton() {
            // A saved name other than the three cases leaves every button unchecked.
            if (Helpers.AtomController.selectedProtocolString == string.Empty || Helpers.AtomController.selectedProtocolString == "" || Helpers.AtomController.selectedProtocolString == null) return;
            switch (Helpers.AtomController.selectedProtocolString)
            {
                case "TCP":
                    this.rbTCP.IsChecked = true;
                    break;
                case "UDP":
                    this.rbUDP.IsChecked = true;
                    break;
                case "IKEV":
                    this.rbIKEV.IsChecked = true;
                    break;
            }
        }
        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes only this window, unlike the login window's close button, which shuts down
            // the application.
            this.Close();
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            Helpers.VpnHelper.Back(this);
        }

        private void RbIKEV_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                
                // The button comes from sender, so selectProtocol acts on whichever button raised
                // the event.
                RadioButton radioButton = sender as RadioButton;
                selectProtocol(radioButton);
            }
            catch (Exception ex)
            {

                Helpers.AtomLogger.LogException(ex);
            }
        }
        private void selectProtocol(RadioButton rb) {
            try
            {
                // Protocols are fetched only when the cached list is empty, so only the first
                // selection makes the request.
                if (Helpers.AtomController.protocolList.Count <= 0)
                {
                    Helpers.AtomController.protocolList = Helpers.AtomController.GetProtocol();

                }
                // A button whose Name matches no case changes nothing except the list reset below.
                switch (rb.Name)
                {
                    case "rbTCP":
                        rbUDP.IsChecked = false;
                        rbIKEV.IsChecked = false;
                        rbTCP.IsChecked = true;
                        if (Helpers.AtomController.protocolList.Count > 0)
                        {
                            // The name match is case-insensitive through ToLower. Find gives null
                            // when no protocol matches, while an empty list leaves the previous
                            // selectedProtocol untouched.
                            Helpers.AtomController.selectedProtocol = Helpers.AtomController.protocolList.Find(bk => bk.Name.ToLower().Equals("tcp"));
                        }
                        Helpers.AtomController.selectedProtocolString = "TCP";
                        break;
                    case "rbUDP":
                        rbIKEV.IsChecked = false;
                        rbTCP.IsChecked = false;
                        rbUDP.IsChecked = true;
                        Helpers.AtomController.selectedProtocolString = "UDP";
                        if (Helpers.AtomController.protocolList.Count > 0)
                        {
                            Helpers.AtomController.selectedProtocol = Helpers.AtomController.protocolList.Find(bk => bk.Name.ToLower().Equals("udp"));
                        }
                        break;
                    case "rbIKEV":
                        rbUDP.IsChecked = false;
                        rbTCP.IsChecked = false;
                        rbIKEV.IsChecked = true;
                        Helpers.AtomController.selectedProtocolString = "IKEV";
                        if (Helpers.AtomController.protocolList.Count > 0)
                        {
                            Helpers.AtomController.selectedProtocol = Helpers.AtomController.protocolList.Find(bk => bk.Name.ToLower().Equals("ikev"));
                        }
                        break;
                }
                // Clearing the selection lets the same list entry be picked again; the -1 check in
                // LstProtocol_SelectionChanged turns this reset into a no-op there.
                this.lstProtocol.SelectedIndex = -1;
            }
            catch (Exception ex)
            {

                Helpers.AtomLogger.LogException(ex);
                // Reset here too, so an error does not leave the list item selected.
                this.lstProtocol.SelectedIndex = -1;
            }
        }

        private void RbIKEV_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void LstProtocol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int selectedIndex = this.lstProtocol.SelectedIndex;
                if (selectedIndex == -1) return;
                // An unmatched index passes a fresh unnamed button, which matches no case in
                // selectProtocol.
                RadioButton rb = new RadioButton();
                // Indices 0, 2 and 4 map to TCP, UDP and IKEV; for example, index 2 passes rbUDP,
                // which stores "UDP".
                switch (selectedIndex)
                {
                    case 0:
                        rb = rbTCP;
                        break;
                    case 2:
                        rb = rbUDP;
                        break;
                    case 4:
                        rb = rbIKEV;
                        break;
                }

                selectProtocol(rb);
            }
            catch (Exception ex)
            {

                Helpers.AtomLogger.LogException(ex);
            }
        }
    }
}
