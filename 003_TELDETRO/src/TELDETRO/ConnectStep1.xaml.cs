using System;
using System.Windows;
using System.Windows.Controls;
using EcuCommunication;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour ConnectStep1.xaml : premier pas des interfaces STN et BTM
    /// Bluetooth. Le port série de l'interface appairée est choisi dans la liste, puis UsbEtape4 la
    /// recherche.
    /// </summary>
    public partial class ConnectStep1 : Page
    {
        public ConnectStep1()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            AppState.CurrentPortNames = System.IO.Ports.SerialPort.GetPortNames();
            portComboBox.ItemsSource = AppState.CurrentPortNames;
            // The last port listed is proposed, as UsbEtape1 takes it for a new device.
            portComboBox.SelectedIndex = AppState.CurrentPortNames.Length - 1;
        }
        #region //////////////////////////////////Programmation evenements boutons//////////////////////
        private void Cliquer(object sender, RoutedEventArgs e)
        {
            // No port: the adapter is not paired, which DialogBluetoothProblem explains.
            if (portComboBox.SelectedItem == null)
            {
                DialogBluetoothProblem dialog = new DialogBluetoothProblem();
                dialog.ShowDialog();
                return;
            }
            AppState.AdapterPort = (string)portComboBox.SelectedItem;
            AppState.AppendLog("Device connected on" + " " + AppState.AdapterPort, false);
            AppState.StartTicks = DateTime.Now.Ticks;
            UsbEtape4 nextPage = new UsbEtape4();
            NavigationService.Navigate(nextPage);
        }
        #endregion ////////////////////////////////////FIN////////////////////////////////////////
    }
}
