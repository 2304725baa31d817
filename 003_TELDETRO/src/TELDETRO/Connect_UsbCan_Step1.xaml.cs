using System.Windows;
using System.Windows.Controls;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour Connect_UsbCan_Step1.xaml : premier pas de l'interface
    /// USBCAN-2A (ControlCAN.dll), ouverte à 500 kbit/s par AppState.OpenInterface.
    /// </summary>
    public sealed partial class Connect_UsbCan_Step1 : Page
    {
        public Connect_UsbCan_Step1()
        {
            InitializeComponent();
        }
        #region //////////////////////////////////Programmation evenements boutons//////////////////////
        private void Cliquer(object sender, RoutedEventArgs e)
        {
            bool ouverte = false;
            try
            {
                ouverte = AppState.OpenInterface();
            }
            catch (System.Exception ex)
            {
                AppState.AppendLog(ex.ToString(), false);
            }
            if (!ouverte)
            {
                AppState.AppendLog("USBCAN-2A non trouvée", false);
                MessageBox.Show("Interface USBCAN-2A non trouvée.", "Interface.", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            AppState.AppendLog("USBCAN-2A ouverte", false);
            // Same licence gate as the end of UsbEtape4.
            if (AppState.IsLogging)
            {
                AppState.IsAutoDetect = false;
                NavigationService.Navigate(AppState.LastResult);
                return;
            }
            MessageBox.Show("Car Check Non Present.", "Interface.", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            Registration registration = new Registration();
            registration.Show();
            registration.Activate();
            Selection_ECU nextpage_selection_ECU_DTC_ON = new Selection_ECU(true);
            NavigationService.Navigate(nextpage_selection_ECU_DTC_ON);
        }
        #endregion ////////////////////////////////////FIN////////////////////////////////////////
    }
}
