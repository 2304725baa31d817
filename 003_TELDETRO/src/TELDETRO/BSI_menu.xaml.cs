using System.Windows;
using System.Windows.Controls;

namespace TELDETRO
{
	public sealed partial class BSI_menu : Page
	{
		public BSI_menu()
		{
			InitializeComponent();
		}
		private void BSI_Menu_Loaded(object sender, RoutedEventArgs e)
        {
        }
		private void LectureButton_Click(object sender, RoutedEventArgs e)
		{
            // These flags are cleared on every menu choice, so the next page starts with both
            // false.
            AppState.SetStatus("StepPasFixe", false);
            AppState.SetStatus("LaunchMaintenance", false);
            // The VIN page reads the detected BSI's addressing and request, as the main menu's BSI
            // button copies them.
            AppState.Ecus.Find(c => c.GetDeviceName() == Global.BsiDeviceName).SaveState();
            // When MustConnectInterface is false the chosen page opens at once; otherwise the connection
            // technology is asked for first.
            if (!AppState.MustConnectInterface)
            {

                BSI_Lecture_Vin wBSI_Lecture_VIN = new BSI_Lecture_Vin(false);
                this.NavigationService.Navigate(wBSI_Lecture_VIN);
                return;
            }
            else
            {
                

                BSI_Lecture_Vin wBSI_Lecture_VIN = new BSI_Lecture_Vin(true);
                // The chosen page is stored in AppState.PendingPage before navigating, so the
                // interface wizard can open it once the user picks a connection. It must be set before
                // ChoixTechno is shown.
                AppState.PendingPage = wBSI_Lecture_VIN;
                ChoixTechno choixTechno = new ChoixTechno();
                this.NavigationService.Navigate(choixTechno);
            }
		}
		private void DtcButton_Click(object sender, RoutedEventArgs e)
		{
            AppState.SetStatus("StepPasFixe", false);
            AppState.SetStatus("LaunchMaintenance", false);
            if (!AppState.MustConnectInterface)
            {
                DTC_Generic dTC_Generic = new DTC_Generic(false, "BSI_menu");
                this.NavigationService.Navigate(dTC_Generic);
                return;
            }
            else
            {
                DTC_Generic dTC_Generic = new DTC_Generic(true, "BSI_menu");
                // The same AppState field holds whichever page is waiting to open, here the
                // fault-code page.
                AppState.PendingPage = dTC_Generic;
                ChoixTechno choixTechno = new ChoixTechno();
                this.NavigationService.Navigate(choixTechno);
            }
		}
		private void BackButton_Click(object sender, RoutedEventArgs e)
		{
			this.NavigationService.GoBack();
		}
	}
}
