/*
 * Lets the user pick one of six diagnostic interfaces from a page of buttons and then sends them
 * to that interface's first connection page. Each selection handler sets the status label from a
 * resource, paints its own button yellow and the other five white, writes the choice to the shared
 * AppState.SelectedInterface and enables Next. When the page loads, it reads the last choice back
 * from the current user's registry and replays the same highlighting, so a button is preselected.
 * The Next handler switches on AppState.SelectedInterface, logs a banner, calls
 * AppState.SaveInterfaceSetting and navigates to a new page for that interface.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using System.Diagnostics;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Data;
using System.Data.OleDb;
using System.Windows.Navigation;
using EcuCommunication;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour ChoixTechno.xaml
    /// </summary>
    public sealed partial class ChoixTechno : Page
    {
        /// <summary>
        /// Highlight for the one selected button, while p_DefBrush is the unselected color. All six
        /// buttons share these two instances, so the handlers only swap references and never create
        /// brushes.
        /// </summary>
        SolidColorBrush p_SelBrush = new SolidColorBrush(Colors.Yellow);
        SolidColorBrush p_DefBrush = new SolidColorBrush(Colors.White);
        public ChoixTechno()
        {
            // Must run before the lines below, since the button fields are only filled in by
            // InitializeComponent.
            InitializeComponent();

            // No button is highlighted yet; the saved choice is painted later by
            // ChoixTechno_Loaded.
            StnBluetoothButton.Background = p_DefBrush;
            MpmComUsbButton.Background = p_DefBrush;
            BtmBluetoothButton.Background = p_DefBrush;
            UsbCan2aButton.Background = p_DefBrush;
            StnUsbButton.Background = p_DefBrush;
            GoDiagButton.Background = p_DefBrush;
        }
        /// <summary>
        /// Selects STN Bluetooth. After any of the six click handlers, exactly one button is
        /// yellow, so a new interface button needs a line in every handler and in the Loaded
        /// switch.
        /// </summary>
        private void BoutonSTN_Bluetooth_16bits_Click(object sender, RoutedEventArgs e)
        {
            // The Resources indexer returns null for a missing key, so a wrong key leaves the
            // label empty instead of throwing. FindResource, used in boutonSuivant_Click, throws
            // instead.
            StatusLabel.Content = (String)Application.Current.Resources["STN_Bluetooth_16bits"];

            StnBluetoothButton.Background = p_SelBrush;
            MpmComUsbButton.Background = p_DefBrush;
            BtmBluetoothButton.Background = p_DefBrush;
            UsbCan2aButton.Background = p_DefBrush;
            StnUsbButton.Background = p_DefBrush;
            GoDiagButton.Background = p_DefBrush;

            // boutonSuivant_Click switches on this shared value, so the enum member decides the
            // next page, not the label text.
            AppState.SelectedInterface = Interface.STN_Bluetooth_16bits;
            // None of the handlers disables Next again, so it stays enabled once any choice has
            // been made.
            NextButton.IsEnabled = true;
        }

        /// <summary>
        /// Selects STN over USB. Next sends it to UsbEtape0, the same page as MPM COM-USB.
        /// </summary>
        private void BoutonSTN_Usb_16bits_Click(object sender, RoutedEventArgs e)
        {
            StatusLabel.Content = (String)Application.Current.Resources["STN_Usb_16_bits"];

            StnUsbButton.Background = p_SelBrush;
            StnBluetoothButton.Background = p_DefBrush;
            MpmComUsbButton.Background = p_DefBrush;
            BtmBluetoothButton.Background = p_DefBrush;
            UsbCan2aButton.Background = p_DefBrush;
            GoDiagButton.Background = p_DefBrush;

            AppState.SelectedInterface = Interface.STN_Usb_16_bits;
            NextButton.IsEnabled = true;
        }

        private void BoutonMPM_COM_Usb_Click(object sender, RoutedEventArgs e)
        {
            // This resource key uses a hyphen and differs from the enum member name MPM_COM_Usb.
            // Resource keys and enum names must therefore be kept in step separately.
            StatusLabel.Content = (String)Application.Current.Resources["MPM_COM-USB"];

            MpmComUsbButton.Background = p_SelBrush;
            StnBluetoothButton.Background = p_DefBrush;
            BtmBluetoothButton.Background = p_DefBrush;
            UsbCan2aButton.Background = p_DefBrush;
            StnUsbButton.Background = p_DefBrush;
            GoDiagButton.Background = p_DefBrush;

            AppState.SelectedInterface = Interface.MPM_COM_Usb;
            NextButton.IsEnabled = true;
        }

        /// <summary>
        /// Selects BTM Bluetooth, which Next routes to its own first page,
        /// Connect_BTM_Bluetooth_Step1.
        /// </summary>
        private void BoutonBTM_Bluetooth_Click(object sender, RoutedEventArgs e)
        {
            StatusLabel.Content = (String)Application.Current.Resources["BTM_Bluetooth"];

            StnBluetoothButton.Background = p_DefBrush;
            MpmComUsbButton.Background = p_DefBrush;
            BtmBluetoothButton.Background = p_SelBrush;
            UsbCan2aButton.Background = p_DefBrush;
            StnUsbButton.Background = p_DefBrush;
            GoDiagButton.Background = p_DefBrush;

            AppState.SelectedInterface = Interface.BTM_Bluetooth;
            NextButton.IsEnabled = true;
        }

        /// <summary>
        /// Selects USBCAN-2A, which Next routes to Connect_UsbCan_Step1.
        /// </summary>
        private void BoutonUSBCAN_2A_Click(object sender, RoutedEventArgs e)
        {
            StatusLabel.Content = (String)Application.Current.Resources["USBCAN_2A"];

            StnBluetoothButton.Background = p_DefBrush;
            MpmComUsbButton.Background = p_DefBrush;
            BtmBluetoothButton.Background = p_DefBrush;
            UsbCan2aButton.Background = p_SelBrush;
            StnUsbButton.Background = p_DefBrush;
            GoDiagButton.Background = p_DefBrush;

            AppState.SelectedInterface = Interface.USBCAN_2A;
            NextButton.IsEnabled = true;
        }
        /// <summary>
        /// Selects GoDiag J2534, which Next routes to Connect_GoDiag_Setp1.
        /// </summary>
        private void b_GODIAG_J2534_Click(object sender, RoutedEventArgs e)
        {
            StatusLabel.Content = (String)Application.Current.Resources["GODIAG_J2534"];

            StnBluetoothButton.Background = p_DefBrush;
            MpmComUsbButton.Background = p_DefBrush;
            BtmBluetoothButton.Background = p_DefBrush;
            UsbCan2aButton.Background = p_DefBrush;
            StnUsbButton.Background = p_DefBrush;
            GoDiagButton.Background = p_SelBrush;

            AppState.SelectedInterface = Interface.GODIAG_J2534;
            NextButton.IsEnabled = true;
        }

        /// <summary>
        /// Clic sur le bouton suivant
        /// </summary>
        private void boutonSuivant_Click(object sender, RoutedEventArgs e)
        {
            // Each named interface logs a three-line banner (header, interface name, header),
            // saves the setting and then navigates. Only the default branch skips the save.
            switch (AppState.SelectedInterface)
            {
                // A saved ELM Bluetooth choice is shown on the STN Bluetooth button, so it goes on
                // to that button's page.
                case Interface.ELM_Bluetooth_8bits:
                case Interface.STN_Bluetooth_16bits:

                    // FindResource throws if the key is missing, so a renamed resource stops the
                    // click here and nothing is saved or navigated.
                    AppState.AppendLog((string)Application.Current.FindResource("Connexion"), false);
                    AppState.AppendLog("STN_Bluetooth_16bits", false);
                    AppState.AppendLog((string)Application.Current.FindResource("Connexion"), false);
                    // The save runs before the next page is constructed, so any exception thrown
                    // by that page's constructor comes after it.
                    AppState.SaveInterfaceSetting();
                    ConnectStep1 Page_COMMUNICATION_STN_Bluetooth_16bits = new ConnectStep1();
                    NavigationService.Navigate(Page_COMMUNICATION_STN_Bluetooth_16bits);
                    break;
                // STN USB and MPM COM-USB both open UsbEtape0. They differ only in the logged name
                // and the enum value left in AppState.
                case Interface.STN_Usb_16_bits:
                    AppState.AppendLog((string)Application.Current.FindResource("ConnexionFil"), false);
                    AppState.AppendLog("STN_Usb_16_bits", false);
                    AppState.AppendLog((string)Application.Current.FindResource("ConnexionFil"), false);
                    AppState.SaveInterfaceSetting();
                    UsbEtape0 Page_COMMUNICATION_STN_Usb_16_bits = new UsbEtape0();
                    NavigationService.Navigate(Page_COMMUNICATION_STN_Usb_16_bits);
                    break;
                case Interface.MPM_COM_Usb:

                    AppState.AppendLog((string)Application.Current.FindResource("ConnexionFil"), false);
                    AppState.AppendLog("MPM_COM-USB", false);
                    AppState.AppendLog((string)Application.Current.FindResource("ConnexionFil"), false);
                    AppState.SaveInterfaceSetting();
                    UsbEtape0 Page_COMMUNICATION_FIL = new UsbEtape0();
                    NavigationService.Navigate(Page_COMMUNICATION_FIL);
                    break;
                // Bluetooth-style entries use the "Connexion" banner resource, while the two USB
                // entries use "ConnexionFil".
                case Interface.BTM_Bluetooth:
                    AppState.AppendLog((string)Application.Current.FindResource("Connexion"), false);
                    AppState.AppendLog("BTM_Bluetooth", false);
                    AppState.AppendLog((string)Application.Current.FindResource("Connexion"), false);
                    AppState.SaveInterfaceSetting();
                    Connect_BTM_Bluetooth_Step1 Page_COMMUNICATION_BTM_Bluetooth = new Connect_BTM_Bluetooth_Step1();
                    NavigationService.Navigate(Page_COMMUNICATION_BTM_Bluetooth);
                    break;
                case Interface.USBCAN_2A:
                    AppState.AppendLog((string)Application.Current.FindResource("Connexion"), false);
                    AppState.AppendLog("USBCAN-2A", false);
                    AppState.AppendLog((string)Application.Current.FindResource("Connexion"), false);
                    AppState.SaveInterfaceSetting();
                    Connect_UsbCan_Step1 Page__COMMUNICATION_USBCAN_2A = new Connect_UsbCan_Step1();
                    NavigationService.Navigate(Page__COMMUNICATION_USBCAN_2A);
                    break;
                case Interface.GODIAG_J2534:
                    // GoDiag has its own banner resource, ConnectionGodiagJ2534, instead of
                    // Connexion or ConnexionFil.
                    AppState.AppendLog((string)Application.Current.FindResource("ConnectionGodiagJ2534"), false);
                    AppState.AppendLog("GODIAG-J2534", false);
                    AppState.AppendLog((string)Application.Current.FindResource("ConnectionGodiagJ2534"), false);
                    AppState.SaveInterfaceSetting();
                    Connect_GoDiag_Setp1 COMMUNICATION_J2534_GODIAG = new Connect_GoDiag_Setp1();
                    NavigationService.Navigate(COMMUNICATION_J2534_GODIAG);
                    break;
                // Reached with Inconnue, which ChoixTechno_Loaded sets when the registry read
                // fails. In that case the page still lights STN USB and enables Next. The value is
                // logged by its enum name, nothing is saved, and the user still lands on
                // UsbEtape0.
                default:
                    AppState.AppendLog("============ Interface inconnue ============", false);
                    AppState.AppendLog(AppState.SelectedInterface.ToString(), false);
                    AppState.AppendLog("============ Interface inconnue ============", false);
                    UsbEtape0 Page_COMMUNICATION_FIL1 = new UsbEtape0();
                    NavigationService.Navigate(Page_COMMUNICATION_FIL1);
                    break;
            }
        }

        /// <summary>
        /// Restores the previous choice when the page loads. Example: if the stored value is
        /// "BTM_Bluetooth", Enum.Parse yields Interface.BTM_Bluetooth, the BTM button turns yellow
        /// and Next is enabled.
        /// </summary>
        private void ChoixTechno_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads from HKEY_CURRENT_USER, so each Windows user has their own saved choice.
            RegistryKey macleU = Registry.CurrentUser;
            try
            {
                String chaineLuRegistre = String.Empty;

                // OpenSubKey returns null when the key is absent, so GetValue then throws and the
                // catch applies. A missing value gives null, which Convert.ToString turns into an
                // empty string that Enum.Parse rejects.
                chaineLuRegistre = Convert.ToString(macleU.OpenSubKey(AppState.InterfaceKeyPath, true).GetValue("Interface_choisie"));
                // Enum.Parse is case-sensitive here and also accepts a numeric string. A number
                // that matches no member is kept as it is and falls to the default case below.
                AppState.SelectedInterface = (Interface)Enum.Parse(typeof(Interface), chaineLuRegistre);
            }
            catch
            {
                // Any failure, including a name that is not an enum member, leaves the page with
                // Inconnue.
                AppState.SelectedInterface = Interface.Inconnue;
            }
            // Logs the value actually used, either the parsed member or Inconnue.
            AppState.AppendLog((string)Application.Current.FindResource("SelecteurTechno") + AppState.SelectedInterface.ToString(), false);
            // Unlike the click handlers, this switch never writes SelectedInterface. For Inconnue,
            // the STN USB button is lit while AppState still holds Inconnue until the user clicks
            // a button.
            switch (AppState.SelectedInterface)
            {
                case Interface.STN_Bluetooth_16bits:
                    {
                        StatusLabel.Content = (String)Application.Current.Resources["STN_Bluetooth_16bits"];

                        StnBluetoothButton.Background = p_SelBrush;
                        MpmComUsbButton.Background = p_DefBrush;
                        BtmBluetoothButton.Background = p_DefBrush;
                        UsbCan2aButton.Background = p_DefBrush;
                        StnUsbButton.Background = p_DefBrush;
                        GoDiagButton.Background = p_DefBrush;

                        NextButton.IsEnabled = true;
                        break;
                    }
                case Interface.ELM_Bluetooth_8bits:
                    {
                        // ELM has no button of its own, so the STN Bluetooth button is lit. The
                        // label shows the literal enum name rather than a resource string.
                        StatusLabel.Content = "ELM_Bluetooth_8bits";
                        StnBluetoothButton.Background = p_SelBrush;
                        MpmComUsbButton.Background = p_DefBrush;
                        BtmBluetoothButton.Background = p_DefBrush;
                        UsbCan2aButton.Background = p_DefBrush;
                        StnUsbButton.Background = p_DefBrush;
                        GoDiagButton.Background = p_DefBrush;

                        NextButton.IsEnabled = true;
                        break;
                    }
                case Interface.MPM_COM_Usb:
                    {
                        // The text comes from the "Cable" resource, so after a reload MPM COM-USB
                        // may be described differently from after a click, which uses
                        // "MPM_COM-USB".
                        StatusLabel.Content = (String)Application.Current.FindResource("Cable");
                        StnBluetoothButton.Background = p_DefBrush;
                        MpmComUsbButton.Background = p_SelBrush;
                        BtmBluetoothButton.Background = p_DefBrush;
                        UsbCan2aButton.Background = p_DefBrush;
                        StnUsbButton.Background = p_DefBrush;
                        GoDiagButton.Background = p_DefBrush;

                        NextButton.IsEnabled = true;
                        break;
                    }
                case Interface.BTM_Bluetooth:
                    {
                        StatusLabel.Content = (String)Application.Current.Resources["BTM_Bluetooth"];
                        StnBluetoothButton.Background = p_DefBrush;
                        MpmComUsbButton.Background = p_DefBrush;
                        BtmBluetoothButton.Background = p_SelBrush;
                        UsbCan2aButton.Background = p_DefBrush;
                        StnUsbButton.Background = p_DefBrush;
                        GoDiagButton.Background = p_DefBrush;

                        NextButton.IsEnabled = true;
                        break;

                    }
                case Interface.USBCAN_2A:
                    {
                        StatusLabel.Content = (String)Application.Current.Resources["USBCAN_2A"];

                        StnBluetoothButton.Background = p_DefBrush;
                        MpmComUsbButton.Background = p_DefBrush;
                        BtmBluetoothButton.Background = p_DefBrush;
                        UsbCan2aButton.Background = p_SelBrush;
                        StnUsbButton.Background = p_DefBrush;
                        GoDiagButton.Background = p_DefBrush;

                        NextButton.IsEnabled = true;
                        break;

                    }
                case Interface.GODIAG_J2534:
                    {
                        StatusLabel.Content = (String)Application.Current.Resources["GODIAG_J2534"];

                        StnBluetoothButton.Background = p_DefBrush;
                        MpmComUsbButton.Background = p_DefBrush;
                        BtmBluetoothButton.Background = p_DefBrush;
                        UsbCan2aButton.Background = p_DefBrush;
                        StnUsbButton.Background = p_DefBrush;
                        GoDiagButton.Background = p_SelBrush;


                        NextButton.IsEnabled = true;
                        break;

                    }
                // Inconnue, STN USB and any value without its own case end up here.
                default:
                    {
                        // Shows the STN USB text for Inconnue too, matching the highlighted
                        // button.
                        StatusLabel.Content = (String)Application.Current.Resources["STN_Usb_16_bits"];

                        StnBluetoothButton.Background = p_DefBrush;
                        MpmComUsbButton.Background = p_DefBrush;
                        BtmBluetoothButton.Background = p_DefBrush;
                        UsbCan2aButton.Background = p_DefBrush;
                        StnUsbButton.Background = p_SelBrush;
                        GoDiagButton.Background = p_DefBrush;
                        // Every branch of this switch enables Next, so after loading the user can
                        // always go on, even with no saved choice.
                        NextButton.IsEnabled = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Opens a link clicked on the page outside the application.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The link's absolute URI is passed as the file name of a new process to start.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops the page's navigation host from also navigating to
            // the link.
            e.Handled = true;
        }
    }
}
