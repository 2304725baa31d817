using System.Data;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace TELDETRO
{
    /// <summary>
    /// Ouvre la page des défauts du calculateur choisi (Menu_Select_ECU, BSI_menu) : la table
    /// DTC_Page donne la page et la clé du calculateur dans ses tables (AppState.SelectedEcuId).
    /// </summary>
    public sealed partial class DTC_Generic : Page
    {
        /// <summary>
        /// Passé à la page des défauts : vrai, elle vide l'historique et son retour ouvre le menu.
        /// </summary>
        private bool clearHistory;
        private string ecuName;
        private NavigationService navigation;

        public DTC_Generic(bool clearHistory, string ecuName)
        {
            InitializeComponent();
            this.clearHistory = clearHistory;
            this.ecuName = ecuName;
            label_ecu.Content = ecuName;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The fault-code pages run their queries on AppState.DbCommand; the menu closed the
            // connection, so it is opened again here.
            if (AppState.DbConnection.State != ConnectionState.Open)
                AppState.DbConnection.Open();
            AppState.DbCommand = new SQLiteCommand(AppState.DbConnection);
            string pageName = AppState.FindDtcPage(ecuName);
            AppState.AppendLog("DTC_Generic : " + ecuName + " => " + pageName + " (" + AppState.SelectedEcuId.ToString() + ")", false);
            // Requests go to the chosen ECU: the airbag, BSI and power-steering pages have no
            // address in their tables, the engine and ABS pages set theirs again.
            ECU ecu = AppState.CarModelEcu.Find(c => c.ECU_ECU_Name == ecuName);
            if (ecu != null)
                AppState.InitDiagMode(ecu.ECU_ECU_Address, string.Empty);
            Page next;
            switch (pageName)
            {
                case "dtc_Ecu":
                    next = new dtc_Ecu(clearHistory);
                    break;
                case "dtc_Abs":
                    next = new dtc_Abs(clearHistory);
                    break;
                case "dtc_Airbag":
                    next = new dtc_Airbag(clearHistory);
                    break;
                case "dtc_Bsi":
                    next = new dtc_Bsi(clearHistory);
                    break;
                case "dtc_dirassist":
                    next = new dtc_dirassist(clearHistory);
                    break;
                case "BSI_menu":
                    next = new BSI_menu();
                    break;
                default:
                    label_ecu.Content = ecuName + " : aucune lecture des défauts pour ce calculateur";
                    return;
            }
            // This page only chooses: once the next page is shown its entry leaves the journal, so
            // Back goes to the page that opened it.
            navigation = NavigationService;
            navigation.Navigated += LeaveJournal;
            navigation.Navigate(next);
        }

        /// <summary>
        /// Retour à la page qui l'a ouverte, pour un calculateur sans page de défauts.
        /// </summary>
        private void bt_retour_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        private void LeaveJournal(object sender, NavigationEventArgs e)
        {
            navigation.Navigated -= LeaveJournal;
            navigation.RemoveBackEntry();
        }
    }
}
