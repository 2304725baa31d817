using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using EcuCommunication;

namespace TELDETRO
{
	public sealed partial class UsbEtape1 : Page
	{
		public UsbEtape1()
		{
			InitializeComponent();
		}

		#region EVT

		private void Btn_Next_On_Click(Object sender, RoutedEventArgs e)
		{
			AppState.CurrentPortNames = System.IO.Ports.SerialPort.GetPortNames();

			// Detection compares counts only: with no more ports than EarlierPortNames
			// snapshot, the wizard returns.
			if (AppState.EarlierPortNames.Length >= AppState.CurrentPortNames.Length)
			{
				MessageBox.Show("No new port found", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				this.NavigationService.GoBack();
				return;
			}
			// The port name that the earlier snapshot did not list is the new device's port (the
			// list comes in no set order).
			AppState.AdapterPort = Array.Find(AppState.CurrentPortNames, port => Array.IndexOf(AppState.EarlierPortNames, port) < 0);
			AppState.AppendLog("Device connected on" + " " + AppState.AdapterPort, false);
			selectedPortLabel.Content = "Device connected on" + " " + AppState.AdapterPort;
			AppState.StartTicks = DateTime.Now.Ticks;

			switch (AppState.SelectedInterface)
			{
				// Both MPM COM types share one second step.
				case Interface.MPM_COM_Usb:
				case Interface.MPM_COM_Bluetooth:
					UsbEtape2MPMCOM targetPage = new UsbEtape2MPMCOM();
					this.NavigationService.Navigate(targetPage);
					break;
				default:
					UsbEtape2 nextPage = new UsbEtape2();
					this.NavigationService.Navigate(nextPage);
					break;
			}
		}

		#endregion
	}
}
