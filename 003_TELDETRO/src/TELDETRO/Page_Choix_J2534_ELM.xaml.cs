/*
 * Lets the user choose the diagnostic interface type and remembers the choice in the current
 * user's registry. The constructor reads the saved value with GetTypeInterface, stores it in
 * AppState.SelectedInterface and highlights the matching button. The two selection handlers
 * overwrite that shared value. The validate handler saves whatever AppState.SelectedInterface
 * holds, then navigates to UsbEtape0.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Windows.Navigation;
using System.Windows.Threading;
using EcuCommunication;

using System.Windows.Media.Animation;
using System.Data.SQLite;




namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour Page_Choix_J2534_ELM.xaml
    /// </summary>
    public sealed partial class Page_Choix_J2534_ELM : Page
    {

        /// <summary>
        /// Yellow marks the selected button and white marks the other one. Every handler repaints
        /// both buttons so that only one stays highlighted.
        /// </summary>
        SolidColorBrush couleurcarre_Selection = new SolidColorBrush(Colors.Yellow);
        SolidColorBrush couleurcarre_Autres = new SolidColorBrush(Colors.White);
        public Page_Choix_J2534_ELM()
        {
            this.InitializeComponent();

            bt_usb_mvci.Background = couleurcarre_Autres;
            bt_usb_stn1110.Background = couleurcarre_Autres;

            // Initialisation avec la valeur par défaut, si une autre est choisie elle sera changée

           
            AppState.SelectedInterface = GetTypeInterface();
            AppState.AppendLog(Dico.SavedInterfaceLog + AppState.SelectedInterface.ToString(),false);
            switch (AppState.SelectedInterface)
            {

            case Interface.GODIAG_J2534:
                bt_Valider_Type_Interface.IsEnabled = true;
                bt_usb_stn1110.Background = couleurcarre_Autres;
                bt_usb_mvci.Background = couleurcarre_Selection;
                break;
            case Interface.STN_Usb_16_bits:
                bt_Valider_Type_Interface.IsEnabled = true;
                bt_usb_mvci.Background = couleurcarre_Autres;
                bt_usb_stn1110.Background = couleurcarre_Selection;
                break;

                // ELM_Usb_8bits highlights the same stn1110 button as STN_Usb_16_bits.
                case Interface.ELM_Usb_8bits:
                    bt_Valider_Type_Interface.IsEnabled = true;
                    bt_usb_mvci.Background = couleurcarre_Autres;
                    bt_usb_stn1110.Background = couleurcarre_Selection;
                    break;

                // Nothing is highlighted, and AppState.SelectedInterface keeps the value read until a
                // button is clicked.
                default:
                // This branch also catches Interface.Inconnue, which GetTypeInterface returns
                // whenever reading the saved value fails.
                bt_usb_mvci.Background = couleurcarre_Autres;
                bt_usb_stn1110.Background = couleurcarre_Autres;
                AppState.AppendLog(Dico.NoSavedInterfaceLog, false);
                break;

            }


        }

        private void Page_Choix_J2534_ELM_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Bt_Valider_Type_Interface_Click(object sender, RoutedEventArgs e)
        {

            RegistryKey rkCurrentUser = Registry.CurrentUser;
            try
            {
                // OpenSubKey returns null when the key does not exist yet, for example on first
                // run, so the key is created below.
                RegistryKey rkSettings = rkCurrentUser.OpenSubKey(@"Software\ReproTeldeTro", true);

                if (rkSettings == null)
                    rkSettings = rkCurrentUser.CreateSubKey(@"Software\ReproTeldeTro");


                // An enum value is not an int, so the registry stores its name as a string, such
                // as "GODIAG_J2534". GetTypeInterface reads that name back with Enum.Parse.
                rkSettings.SetValue("Interface_choisie", AppState.SelectedInterface);
                rkSettings.Close();
            }
            catch
            {
                
            }
            finally
            {
                // The catch is empty, so a failed save is silent. The page still navigates, and
                // the next start falls back to the default branch.
                rkCurrentUser.Close();
            }

    
            UsbEtape0 Usb_etape0 = new UsbEtape0();
            NavigationService.Navigate(Usb_etape0);
        }


        /// <summary>
        /// Sets the shared selection, updates the label and swaps the highlight. This enables
        /// validation even if nothing was saved before.
        /// </summary>
        private void Bt_usb_mvci_Click(object sender, RoutedEventArgs e)
        {
            AppState.SelectedInterface = Interface.GODIAG_J2534;
            Com.Content = Dico.GodiagJ2534Label;
            bt_usb_stn1110.Background = couleurcarre_Autres;
            bt_usb_mvci.Background = couleurcarre_Selection;
            bt_Valider_Type_Interface.IsEnabled = true;
                
        }

        private void Bt_usb_stn1110_Click(object sender, RoutedEventArgs e)
        {
            AppState.SelectedInterface = Interface.STN_Usb_16_bits;
            Com.Content = Dico.StnUsbLabel;
            bt_usb_mvci.Background = couleurcarre_Autres;
            bt_usb_stn1110.Background = couleurcarre_Selection;
            bt_Valider_Type_Interface.IsEnabled = true;

        }

        /// <summary>
        /// Any failure returns Inconnue. A missing key makes rkSettings null and throws on
        /// GetValue. A missing value casts to null and Enum.Parse rejects it. A name that is not in
        /// Interface, such as "Foo", also throws.
        /// </summary>
        protected Interface GetTypeInterface()
        {
            try
            {
                RegistryKey rkCurrentUser = Registry.CurrentUser;
                object Interface_choisie = "";

                // The key is opened writable even though it is only read here.
                RegistryKey rkSettings = rkCurrentUser.OpenSubKey(@"Software\ReproTeldeTro", true);

                Interface_choisie = rkSettings.GetValue("Interface_choisie");
                rkSettings.Close();

                string resultat = (string)Interface_choisie;
                return (Interface)Enum.Parse(typeof(Interface), resultat);
            }

            catch
            {
                return Interface.Inconnue;
            }
        }
    }
}
