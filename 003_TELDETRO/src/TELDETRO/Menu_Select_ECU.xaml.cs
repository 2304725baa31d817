/*
 * Shows the current car model's ECUs that are flagged as declared via CLIP, each as a list item
 * with a logo, and passes the chosen one on. On load it closes the shared database reader and
 * connection, can empty the navigation back stack, and rebuilds the list with the first entry
 * selected. Next finds the chosen ECU in AppState.CarModelEcu by name and copies its car and
 * equipment data into AppState. It then opens the fault-code page directly, or stores that page in
 * AppState.PendingPage and opens ChoixTechno first when an interface must be connected.
 */
#pragma warning disable CS1587 // Le commentaire XML n'est pas placé sur un élément valide
/// <summary>
/// Page permettant d'afficher la liste des calculateurs disponible pour une application
/// </summary>
#pragma warning restore CS1587 // Le commentaire XML n'est pas placé sur un élément valide
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Data.SQLite;
using System.Windows.Media.Imaging;

namespace TELDETRO
{
	/// <summary>
	/// Logique d'interaction pour Menu_Select_ECU.xaml
	/// </summary>
	public sealed partial class Menu_Select_ECU : Page
	{
		/// <summary>
		/// Set once by the constructor; when true, Page_Loaded removes every back entry so the user
		/// cannot navigate back to earlier pages.
		/// </summary>
		private bool enableBackEntryRemove;
		/// <summary>
		/// While the list is built this holds each new item in turn; afterwards it is reassigned to
		/// whatever row is currently selected.
		/// </summary>
		private MaClasse_Select_ECU_ListView value_selected_ECU;

		public Menu_Select_ECU(bool remove_back_nav_entry)
		{
			InitializeComponent();
			enableBackEntryRemove = remove_back_nav_entry;
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Any exception from closing, including a null reader, is swallowed so that the
				// page still loads.
				AppState.DbReader.Close();
			}
			catch {}
			try
			{
				AppState.DbConnection.Close();
			}
			catch {}
			// Supprime toutes les pages de navigation précédentes
			if (this.enableBackEntryRemove == true)
			{
				// RemoveBackEntry returns null once the back stack is empty, so the loop keeps
				// removing entries until none are left.
				while (NavigationService.RemoveBackEntry() != null) 
				{
					;
				}
			}
				
			// Générer la la liste des calculateurs pour un véhicule donné
			ecuListView.Items.Clear();

			foreach (ECU ecu in AppState.CarModelEcu)
			{
				string imageURI = string.Empty;

				// ECUs without this flag are skipped and never reach the list, so they cannot be
				// selected.
				if (ecu.getFlagDeclarationPresComposantViaCLIP() == true)
				{
				// Uniquement pour les ECU déclarés par CLIP
					this.value_selected_ECU = new MaClasse_Select_ECU_ListView();

					this.value_selected_ECU.Name = ecu.Get_ECU_Name();

					// Both SDB 320 and SDB 600 use one logo per AM17 or AM20 variant; any screen
					// reference not listed here gets the Null logo.
					switch (ecu.getRef_Ecran())
					{
						case TeldeTromonDictionary.S_ECUS_INFOTAINMENT_MM_ECU:
							imageURI = "pack://siteoforigin:,,,/Resources/Logo_ECU_Mms.png";
							break;
						case TeldeTromonDictionary.S_ECUS_INFOTAINMENT_SDB_320_AM17:
							imageURI = "pack://siteoforigin:,,,/Resources/Logo_ECU_Sdb_AM17.png";
							break;
						case TeldeTromonDictionary.S_ECUS_INFOTAINMENT_SDB_600_AM17:
							imageURI = "pack://siteoforigin:,,,/Resources/Logo_ECU_Sdb_AM17.png";
							break;
						case TeldeTromonDictionary.S_ECUS_INFOTAINMENT_SDB_320_AM20:
							imageURI = "pack://siteoforigin:,,,/Resources/Logo_ECU_Sdb_AM20.png";
							break;
						case TeldeTromonDictionary.S_ECUS_INFOTAINMENT_SDB_600_AM20:
							imageURI = "pack://siteoforigin:,,,/Resources/Logo_ECU_Sdb_AM20.png";
							break;
						case TeldeTromonDictionary.S_ECUS_INFOTAINMENT_RCC:
							imageURI = "pack://siteoforigin:,,,/Resources/Logo_ECU_Rcc.png";
							break;
						case TeldeTromonDictionary.S_ECUS_INFOTAINMENT_VISIO_84:
							imageURI = "pack://siteoforigin:,,,/Resources/Logo_ECU_Visio.png";
							break;
						default:
							imageURI = "pack://siteoforigin:,,,/Resources/Logo_ECU_Null.png";
							break;
					}

					// UriSource is set between BeginInit and EndInit so that the image loads once,
					// with the URI already in place.
					this.value_selected_ECU.Img = new BitmapImage();
					this.value_selected_ECU.Img.BeginInit();
                    // siteoforigin is the application's own folder, whatever the working directory.
                    this.value_selected_ECU.Img.UriSource = new Uri(imageURI, UriKind.RelativeOrAbsolute);
                    this.value_selected_ECU.Img.EndInit();

					ecuListView.Items.Add(this.value_selected_ECU);
				}
			}
			// Selecting the first row raises SelectionChanged, which fills the label and enables
			// Next.
			ecuListView.SelectedIndex = 0; 
			ecuListView.ScrollIntoView(ecuListView.SelectedItem);  
		}

		private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			double width = this.WindowWidth;
			// Both widths scale from an 800-pixel layout: at 800 wide they are 100 and 650, and at
			// 1600 wide they are 200 and 1300.
			nameColumn.Width = width * 100 / 800;
			detailColumn.Width = width * 650 / 800;				
		}

		private void ecuListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.value_selected_ECU = (MaClasse_Select_ECU_ListView)ecuListView.SelectedItem;
			// SelectedItem is null when the selection is cleared, for example by Items.Clear on
			// reload; the label and button are then left as they were.
			if (this.value_selected_ECU == null)
			{
				return;
			}

			selectionLabel.Content = "Selected ECU: " + this.value_selected_ECU.Name;

			this.nextButton.IsEnabled = true;
		}

		private void nextButton_Click(object sender, RoutedEventArgs e)
		{
			int valueComp;
			int ii = 0;
			
			this.value_selected_ECU = (MaClasse_Select_ECU_ListView)ecuListView.SelectedItem;
			// Linear search by name: the first ECU whose name matches wins, and ii ends one past
			// it, hence ii-1 below. The selected name comes from this same collection, so a match
			// exists.
			do
			{
				valueComp = String.Compare(AppState.CarModelEcu[ii].Get_ECU_Name(),this.value_selected_ECU.Name);
				ii++;
			}
			while (valueComp != 0);
			AppState.carpCarName = AppState.CarModelEcu[ii-1].getCarName();
			AppState.carpCarRef = AppState.CarModelEcu[ii-1].getCarRef();

			AppState.idEquipementsVariante = AppState.CarModelEcu[ii-1].get_pEquipementVariante();
			AppState.idEquipementsVersion = AppState.CarModelEcu[ii-1].get_pEquipementVersion();
			AppState.idEquipementsBSI = AppState.CarModelEcu[ii-1].get_pEquipementBSI();
			AppState.idEquipementsOption = AppState.CarModelEcu[ii-1].get_pEquipementOption();
			AppState.listeIDPerfCode = AppState.CarModelEcu[ii-1].getlisteIDPerfCode();

			if (AppState.MustConnectInterface == false)
			{
				DTC_Generic DTC_view = new DTC_Generic(true, this.value_selected_ECU.Name);
				NavigationService.Navigate(DTC_view);
			}
			else
			{
				// In this mode the fault-code page is built now and kept in AppState.PendingPage,
				// which the interface wizard opens once the technology is chosen.
				AppState.PendingPage = new DTC_Generic(true, this.value_selected_ECU.Name);
				ChoixTechno Choix = new ChoixTechno();
				this.NavigationService.Navigate(Choix);
			}
		}
	}
}
