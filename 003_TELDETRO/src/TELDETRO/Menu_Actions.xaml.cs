/*
 * Shows a table of diagnostic actions for the vehicle's calculators and launches the one the user
 * picks. On load the page reopens the shared AppState database connection and can empty the
 * navigation history. A BackgroundWorker then reads every action row into a raw list and marks
 * each one enabled or pending with a reason, based on its calculator in AppState.CarModelEcu, that
 * calculator's state, its protocol-specific name and the enabled fuels. The enabled rows are
 * copied into a filtered list. The completion handler fills the ListView or opens ErreurMoteurAce,
 * selection stores the item in AppState.action, and the action button loads that action's message
 * fields before navigating to a task page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.IO;
using EcuCommunication;

namespace TELDETRO
{
    //Cette page présente un tableau avec les actions disponibles pour les calculateurs

    public partial class Menu_Actions : Page
    {
        //Variables locales
        private bool _purge_historique;
        /// <summary>
        /// Scratch object reused by worker_DoWork: a new instance is assigned for each database row
        /// before it is added to the raw list.
        /// </summary>
        private MaClasse_Select_Menu_Actions_ListView data;
        /// <summary>
        /// Created again on every Loaded event, so each display of the page runs a fresh scan.
        /// </summary>
        private BackgroundWorker worker;
        /// <summary>
        /// List the ListView is built from; it starts as a copy of the filtered list and the filter
        /// checkbox handlers replace it with a copy of the filtered or raw list.
        /// </summary>
        private List<MaClasse_Select_Menu_Actions_ListView> ma_liste_actions;
        
        //Liste filtrée
        private List<MaClasse_Select_Menu_Actions_ListView> ma_liste_actions_filtree;

        //Liste brute des actions
        private List<MaClasse_Select_Menu_Actions_ListView> ma_liste_actions_brute;

        /// <summary>
        /// Page Menu Actions
        /// </summary>
        /// <param name="purge_historique">Purge l'historique de navigation</param>
        public Menu_Actions(bool purge_historique)
        {
            // InitializeComponent must run before the flag is stored, because the XAML-defined
            // controls used by the handlers exist only after it.
            InitializeComponent();
            // Kept until Page_Loaded, because NavigationService is only usable once the page is
            // hosted, not inside the constructor.
            _purge_historique = purge_historique;
        }

        /// <summary>
        /// Quand la page est chargée
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            
            // The reader and connection are shared through AppState with other pages and may still
            // be open, so both are closed first and any error is ignored; Open on a connection
            // that is still open would fail.
            try { AppState.DbReader.Close(); }catch{ };
            try { AppState.DbConnection.Close(); }catch{ };
            // Opened here and left open for the worker and for the action button; the leave paths
            // (Retour, the Entretien branch, the error page) close it.
            AppState.DbConnection.Open();

            //Purge de l'historique de navigation
            if (_purge_historique)
            {
                // RemoveBackEntry returns null once the journal is empty, so this call and the
                // loop remove every back entry, one per call.
                JournalEntry entry = NavigationService.RemoveBackEntry();
                while (entry != null)
                {
                    // With the history emptied, button_Retour_Click's GoBack fails and its catch
                    // opens a new Selection_ECU instead.
                    entry = NavigationService.RemoveBackEntry();
                }
            }

            // Fresh lists on each load; the worker also clears them, so they are always filled
            // from an empty state.
            ma_liste_actions = new List<MaClasse_Select_Menu_Actions_ListView>();
            ma_liste_actions_brute = new List<MaClasse_Select_Menu_Actions_ListView>();
            // AppState.ActionList holds this very list instance, and worker_DoWork only clears and
            // refills it without reassigning, so the rows loaded below are visible through
            // AppState.ActionList as well.
            AppState.ActionList = ma_liste_actions_brute;
            ma_liste_actions_filtree = new List<MaClasse_Select_Menu_Actions_ListView>();

            // Emptied before the scan because the page can be loaded again after navigation and
            // would otherwise show each row twice.
            myListView_Menu.Items.Clear();

            //On scanne les actions à afficher en tâche de fond
            worker = new BackgroundWorker();
            // DoWork runs on a thread-pool thread and only touches the lists and the database,
            // while RunWorkerCompleted is raised back on the UI thread, which is why only the
            // completion handler fills myListView_Menu.
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            // Page_Loaded returns right away; the table stays empty until the worker completes.
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Lance l'action selectionnée
        /// </summary>
        private void button_Action_Click(object sender, RoutedEventArgs e)
        {
            // A reader left open by the scan or an earlier click is closed so that a new command
            // can run on the shared connection.
            try { AppState.DbReader.Close(); }catch{ };

            //Verification que contexte permet effectuer connexion vers ECU
            ECU ecu_trouve = AppState.CarModelEcu.Find(e1 => e1.Get_ECU().Contains(AppState.action.Calculateur));
            // The calculator is found by substring match on Get_ECU, unlike the exact match used
            // in worker_DoWork. If it has not started, a warning with OK and Cancel appears, and
            // only OK continues; Cancel or closing the box returns with nothing changed.
            if (!ecu_trouve.Get_Started() && MessageBox.Show(Strings.LANG_EVAF_PENDING_STR_DIALOG_BODY, Strings.LANG_EVAF_PENDING_STR_DIALOG_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
            {
                return;
            }

            // Dernier_Calculateur is read again below to decide whether the extra dialog is shown.
            AppState.Dernier_Calculateur = ecu_trouve.Get_ECU_Name();
            // The action's requests go to its ECU.
            AppState.InitDiagMode(ecu_trouve.ECU_ECU_Address, string.Empty);

            // The plug dialogs below are shown only when the selected interface is none of these
            // three; with those three, the switch is skipped and Cable_State is left as it is.
            if (AppState.SelectedInterface != Interface.MPM_COM_Usb && AppState.SelectedInterface != Interface.MPM_COM_Bluetooth && AppState.SelectedInterface != Interface.BTM_Bluetooth)
            {
                // Each branch brings Cable_State to what the calculator needs, asking the user to
                // plug or unplug only when the state differs. For example, a plug-in calculator
                // with Cable_State STOPPED shows the plug dialog and sets CONNECTED, while one
                // already CONNECTED shows nothing.
                switch (ecu_trouve.Get_ECU_Name())
                {
                    case Strings.LANG_ECU_PLUG_IN:

                        // The dialog is modal, so the state is set and logged only after the user
                        // closes it.
                        if (AppState.Cable_State == CableState.STOPPED)
                        {
                            DialogCable dlg = new DialogCable(Strings.LANG_PLUG_BSI_STR_DIALOG_TITLE, Strings.LANG_PLUG_BSI_STR_DIALOG_BODY, Strings.LANG_PLUG_STR_DIALOG_FOOTER, false);
                            dlg.ShowDialog();
                            AppState.Cable_State = CableState.CONNECTED;
                            AppState.AppendLog(Strings.LANG_PLUG_CONNECTED, true);
                        }
                        break;

                    case Strings.LANG_ECU_PLUG_OUT:

                        // This is the mirror of the plug-in case: a CONNECTED cable leads to the
                        // unplug dialog and the state becomes STOPPED.
                        if (AppState.Cable_State == CableState.CONNECTED)
                        {
                            DialogCable dlg = new DialogCable(Strings.LANG_PLUGOUT_STR_DIALOG_TITLE, Strings.LANG_PLUG_BSI_STR_DIALOG_BODY2, Strings.LANG_PLUG_STR_DIALOG_FOOTER, false);
                            dlg.ShowDialog();
                            AppState.Cable_State = CableState.STOPPED;
                            AppState.AppendLog(Strings.LANG_PLUG_STOPPED, true);
                        }
                        break;

                    default:

                        // For any other calculator the wanted cable state depends on the
                        // interface: STN_Bluetooth_16bits needs CONNECTED, every other interface
                        // reaching here needs STOPPED.
                        if (AppState.SelectedInterface == Interface.STN_Bluetooth_16bits)
                        {
                            if (AppState.Cable_State == CableState.STOPPED)
                            {
                                DialogCable dlg = new DialogCable(Strings.LANG_PLUG_BSI_STR_DIALOG_TITLE, Strings.LANG_PLUG_BSI_STR_DIALOG_BODY, Strings.LANG_PLUG_STR_DIALOG_FOOTER, false);
                                dlg.ShowDialog();
                                AppState.Cable_State = CableState.CONNECTED;
                                AppState.AppendLog(Strings.LANG_PLUG_CONNECTED, true);
                            }
                        }
                        else
                        {
                            if (AppState.Cable_State == CableState.CONNECTED)
                            {
                                DialogCable dlg = new DialogCable(Strings.LANG_PLUGOUT_STR_DIALOG_TITLE, Strings.LANG_PLUG_BSI_STR_DIALOG_BODY2, Strings.LANG_PLUG_STR_DIALOG_FOOTER, false);
                                dlg.ShowDialog();
                                AppState.Cable_State = CableState.STOPPED;
                                AppState.AppendLog(Strings.LANG_PLUG_STOPPED, true);
                            }
                        }
                        break;
                }
            }

            // In demo mode this dialog always appears; otherwise it appears only when both the
            // last calculator name and the vehicle model contain LANG_FAP_STR.
            if (AppState.Mode_Demo || (AppState.Dernier_Calculateur.Contains(Strings.LANG_FAP_STR) && AppState.Vehicle.CarModel.Contains(Strings.LANG_FAP_STR)))
            {
                DialogCable dlg = new DialogCable(Strings.LANG_PERFORMING_ACTIONS_1, Strings.LANG_PERFORMING_ACTIONS_2, Strings.LANG_FAP_STR_DIALOG_FOOTER, false);
                dlg.ShowDialog();
                AppState.AppendLog(Strings.LANG_PERFORMING_ACTIONS_3, false);
            }

            //Selection entretien
            if (AppState.action.Action_Name.Contains(Strings.LANG_RESET_STR))
            {
                // Actions whose name contains LANG_RESET_STR go to Entretien without loading any
                // message fields, and the shared connection is closed before leaving.
                try { AppState.DbConnection.Close(); }catch{ };
                Entretien tacheentretien = new Entretien(true);
                NavigationService.Navigate(tacheentretien);
            }
            //Chargement des paramètres de l'action
            else
            {
                // Declared outside the try so that the catch can create and navigate to the error
                // page.
                ErreurMoteurAce tacheerreurmoteur;
                try
                {
                    AppState.DbCommand = new System.Data.SQLite.SQLiteCommand();
                    // The table name comes straight from the action rows loaded earlier; the action
                    // name is bound as @titre.
                    AppState.DbCommand.CommandText = Strings.LANG_SELECT_STR + AppState.action.Table_Name + Strings.LANG_FROM_STR + AppState.action.Table_Name + Strings.LANG_WHERE_STR;
                    AppState.DbCommand.Parameters.AddWithValue("@titre", AppState.action.Action_Name);
                    AppState.DbCommand.Connection = AppState.DbConnection;
                    AppState.DbReader = AppState.DbCommand.ExecuteReader();
                    // Only the first row returned is read; any further rows for the same name are
                    // ignored.
                    AppState.DbReader.Read();

                    // These fields are read without their own fallback, so a failure in any of
                    // them ends in the outer catch and the error page.
                    AppState.action.Open = AppState.ReadStringField(Strings.LANG_OPEN_STR);
                    AppState.action.Open_answer = AppState.ReadStringField(Strings.LANG_OPEN_ANSWER_STR);
                    AppState.action.Close = AppState.ReadStringField(Strings.LANG_CLOSE_STR);
                    AppState.action.Close_answer = AppState.ReadStringField(Strings.LANG_CLOSE_ANSWER_STR);
                    AppState.action.Tester_present = AppState.ReadStringField(Strings.LANG_TESTER_PRESENT_STR);
                    AppState.action.Tester_present_answer = AppState.ReadStringField(Strings.LANG_TESTER_PRESENT_ANSWER_STR);
                    AppState.action.Message = AppState.ReadStringField(Strings.LANG_MESSAGE_STR);
                    AppState.action.Message_answer = AppState.ReadStringField(Strings.LANG_MESSAGE_ANSWER_STR);
                    AppState.action.Message_answer_count = AppState.ReadIntField(Strings.LANG_MESSAGE_ANSWER_COUNT_STR);
                    // A count below 1 from the database becomes 1, for example 0 gives 1 and -2
                    // gives 1, while 3 stays 3.
                    AppState.action.Message_answer_count = Math.Max(AppState.action.Message_answer_count, 1);
                    AppState.action.Consigne = AppState.ReadStringField(Strings.LANG_CONSIGNE_STR);
                    // The following columns are optional. GetOrdinal throws when a table lacks the
                    // column and GetString throws on a database null, and each catch then puts a
                    // fallback in place.
                    try
                    {
                        // The two fields are set as a pair: if the first read succeeds but the
                        // second fails, the catch overwrites both with LANG_NULL_STR.
                        AppState.action.Message2 = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal(Strings.LANG_MESSAGE2_STR));
                        AppState.action.Message2_answer = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal(Strings.LANG_MESSAGE2_ANSWER_STR));
                    }
                    catch
                    {
                        AppState.action.Message2 = Strings.LANG_NULL_STR;
                        AppState.action.Message2_answer = Strings.LANG_NULL_STR;
                    }
                    try
                    {
                        // Same pair rule as above: both session fields come from the row or both
                        // get LANG_NULL_STR.
                        AppState.action.Init_session = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal(Strings.LANG_INIT_SESSION_STR));
                        AppState.action.Init_session_answer = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal(Strings.LANG_INIT_SESSION_ANSWER_STR));
                    }
                    catch
                    {
                        AppState.action.Init_session = Strings.LANG_NULL_STR;
                        AppState.action.Init_session_answer = Strings.LANG_NULL_STR;
                    }
                    try
                    {
                        // All three hold-on fields fall back together, so a failed message read
                        // also turns IsHoldOn back to false.
                        AppState.action.IsHoldOn = AppState.DbReader.GetBoolean(AppState.DbReader.GetOrdinal(Strings.LANG_ISHOLDON_STR));
                        AppState.action.HoldOnMessage = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal(Strings.LANG_HOLDONMESSAGE_STR));
                        AppState.action.HoldOnMessage_answer = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal(Strings.LANG_HOLDONMESSAGE_ANSWER_STR));
                    }
                    catch
                    {
                        AppState.action.IsHoldOn = false;
                        AppState.action.HoldOnMessage = Strings.LANG_NULL_STR;
                        AppState.action.HoldOnMessage_answer = Strings.LANG_NULL_STR;
                    }

                    try
                    {
                        // Unlike the message fields, the fallback here is an empty string, not
                        // LANG_NULL_STR.
                        AppState.action.Consigne_after = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal(Strings.LANG_CONSIGNE_AFTER_STR));
                    }
                    catch
                    {
                        AppState.action.Consigne_after = string.Empty;
                    }

                    try
                    {
                        // GetInt16 is used, so the column must hold a value that fits in 16 bits;
                        // a missing or unreadable value gives -1.
                        AppState.action.Tempo = AppState.DbReader.GetInt16(AppState.DbReader.GetOrdinal(Strings.LANG_TEMPO_STR));
                    }
                    catch
                    {
                        AppState.action.Tempo = -1;
                    }

                    try
                    {
                        // Same rule as Tempo: -1 when the column is missing or cannot be read.
                        AppState.action.Tempo_after = AppState.DbReader.GetInt16(AppState.DbReader.GetOrdinal(Strings.LANG_TEMPO_AFTER_STR));
                    }
                    catch
                    {
                        AppState.action.Tempo_after = -1;
                    }

                    try
                    {
                        // Same rule: -1 when the column is missing or cannot be read.
                        AppState.action.Wait_hold_on_ms = AppState.DbReader.GetInt16(AppState.DbReader.GetOrdinal(Strings.LANG_WAIT_HOLD_ON_MS_STR));
                    }
                    catch
                    {
                        AppState.action.Wait_hold_on_ms = -1;
                    }

                    // Closed on success so that the next page starts with no open reader on the
                    // shared connection.
                    AppState.DbReader.Close();
                }
                catch
                {
                    // Any failure in the required reads lands here: the reader is closed if
                    // possible, the task page is not opened, and the error page is shown instead.
                    try { AppState.DbReader.Close(); } catch { }
                    tacheerreurmoteur = new ErreurMoteurAce();
                    NavigationService.Navigate(tacheerreurmoteur);
                    return;
                }

                // The target page is chosen by exact action name. The injector variants differ
                // only in the second argument, from 0 to 4, and any name not listed opens
                // Action_Generic.
                switch (AppState.action.Action_Name)
                {
                    case Strings.LANG_INJECTOR:
                        TelecodageInjecteur injecteur_auto = new TelecodageInjecteur(false, 0);
                        NavigationService.Navigate(injecteur_auto);
                        break;

                    case Strings.LANG_AUTORADIO:
                        TelecodageAutoradio tachetelecodage = new TelecodageAutoradio(false);
                        NavigationService.Navigate(tachetelecodage);
                        break;

                    case Strings.LANG_INJECTOR_NEW:
                        TelecodageInjecteur injecteur_new = new TelecodageInjecteur(false, 1);
                        NavigationService.Navigate(injecteur_new);
                        break;

                    case Strings.LANG_INJECTOR_CONTI_15:
                        TelecodageInjecteur injecteur_conti_15 = new TelecodageInjecteur(false, 2);
                        NavigationService.Navigate(injecteur_conti_15);
                        break;

                    case Strings.LANG_INJECTOR_CONTI_21:
                        TelecodageInjecteur injecteur_conti_21 = new TelecodageInjecteur(false, 3);
                        NavigationService.Navigate(injecteur_conti_21);
                        break;

                    case Strings.LANG_INJECTOR_SIEMENS:
                        TelecodageInjecteur injecteur_siemens = new TelecodageInjecteur(false, 4);
                        NavigationService.Navigate(injecteur_siemens);
                        break;

                    default:
                        Action_Generic action_generique = new Action_Generic(false);
                        NavigationService.Navigate(action_generique);
                        break;
                }
            }
        }

        /// <summary>
        /// Retour page précédente
        /// </summary>
        private void button_Retour_Click(object sender, RoutedEventArgs e)
        {
            // The shared connection is closed before leaving, whichever way the page is left.
            try { AppState.DbConnection.Close(); }catch{ };
            // With the history purged on load there is no back entry: a new Selection_ECU opens.
            try
            {
                NavigationService.GoBack();
            }
            catch
            {
                // A new Selection_ECU is opened with true, the same flag this page gets to purge
                // history.
                Selection_ECU selection_ECU = new Selection_ECU(true);
                NavigationService.Navigate(selection_ECU);
            }
        }

        /// <summary>
        /// Scanne des actions à afficher
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The lists are emptied in place rather than replaced, so AppState.ActionList, which
            // points to the raw list, stays valid.
            ma_liste_actions.Clear();
            ma_liste_actions_brute.Clear();
            ma_liste_actions_filtree.Clear();

            //Charge la base de donnée des actions
            try
            {
                // A new command is set on the AppState slot, replacing any earlier one; its query
                // text comes from LANG_MENU_ACTIONS_SQLLOADER.
                AppState.DbCommand = new System.Data.SQLite.SQLiteCommand();
                AppState.DbCommand.Connection = AppState.DbConnection;
                AppState.DbCommand.CommandText = Strings.LANG_MENU_ACTIONS_SQLLOADER;

                AppState.DbReader = AppState.DbCommand.ExecuteReader();
                while (AppState.DbReader.Read())
                {
                    // A new object is made for each row, so every list entry is a distinct item
                    // even though the data field is reused.
                    data = new MaClasse_Select_Menu_Actions_ListView();
                    // Every row starts enabled; the filter loop below decides the final state.
                    data.IsEnabled = true;
                    data.ID = AppState.ReadIntField(Strings.LANG_ID_STR);
                    data.Designation = AppState.ReadStringField(Strings.LANG_DESIGNATION_STR);
                    data.Calculateur = AppState.ReadStringField(Strings.LANG_CALCULATEUR_STR);
                    data.Carburant = AppState.ReadStringField(Strings.LANG_CARBURANT_STR);
                    data.Table_Name = AppState.ReadStringField(Strings.LANG_TABLENAME_STR);
                    // Action_Name starts as this constant and is replaced by the UDS or CAN name
                    // only when the filter enables the action, so a disabled action keeps the
                    // constant.
                    data.Action_Name = Strings.LANG_ACTIONNAME_STR;
                    data.Action_Name_Can = AppState.ReadStringField(Strings.LANG_ACTIONNAME_CAN_STR);
                    data.Action_Name_Uds = AppState.ReadStringField(Strings.LANG_ACTIONNAME_UDS_STR);
                    data.Action_Name_Kwp = AppState.ReadStringField(Strings.LANG_ACTIONNAME_KWP_STR);
                    data.Protocol = AppState.ReadStringField(Strings.LANG_PROTOCOL_STR);
                    // Every row goes into the raw list, whether or not it ends up enabled.
                    ma_liste_actions_brute.Add(data);
                }
                AppState.DbReader.Close();

                // Set before the filter loop: an exception inside the loop still reaches the
                // catch, which sets it back to false.
                AppState.IsDatabaseOk = true;
                foreach (var action in ma_liste_actions_brute)
                {
                    //Recuperation des actions applicables au calculateur selectionne
                    ECU ecu_trouve = AppState.CarModelEcu.Find(e1 => e1.Get_ECU() == action.Calculateur);
                    // The checks run in order and the first one that fails decides the reason: no
                    // calculator, then calculator not started, then a name containing
                    // LANG_ECU_NOT_CONNECTED. Only a calculator passing all three reaches the
                    // protocol and fuel filter.
                    if (ecu_trouve == null)
                    {
                        action.IsEnabled = false;
                        action.pending_reason = Strings.LANG_PENDING_ACTIONS_1 + action.Calculateur + Strings.LANG_PENDING_ACTIONS_2;
                        AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_3 + action.Calculateur + Strings.LANG_PENDING_ACTIONS_2, false);
                    }
                    else if (!ecu_trouve.Get_Started())
                    {
                        action.IsEnabled = false;
                        action.pending_reason = Strings.LANG_PENDING_ACTIONS_1 + action.Calculateur + Strings.LANG_PENDING_ACTIONS_4;
                        AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_3 + action.Calculateur + Strings.LANG_PENDING_ACTIONS_5, false);
                    }
                    else if (ecu_trouve.Get_ECU_Name().Contains(Strings.LANG_ECU_NOT_CONNECTED))
                    {
                        action.IsEnabled = false;
                        action.pending_reason = Strings.LANG_PENDING_ACTIONS_1 + action.Calculateur + Strings.LANG_PENDING_ACTIONS_6;
                        AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_3 + action.Calculateur + Strings.LANG_PENDING_ACTIONS_7, false);
                    }
                    else
                    {
                        //Filtre les actions disponibles selon le protocole (UDS ou CAN) et le carburant
                        if (ecu_trouve.Is_Uds())
                        {
                            // A UDS name containing LANG_NULL_STR marks the action as unavailable
                            // on this protocol, whatever the fuel.
                            if (action.Action_Name_Uds.Contains(Strings.LANG_NULL_STR))
                            {
                                action.IsEnabled = false;
                                action.pending_reason = Strings.LANG_PENDING_ACTIONS_1 + action.Calculateur + Strings.LANG_CALCULATEUR_STR_4_3;
                                AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_3 + action.Calculateur + Strings.LANG_PENDING_ACTIONS_11, false);
                            }
                            else
                            {
                                // Diesel and petrol actions need that fuel in
                                // AppState.Fuel.enabled_fuels; any other Carburant value is
                                // enabled without a fuel check.
                                switch (action.Carburant)
                                {
                                    case Strings.LANG_DIESEL_STR:
                                        if (AppState.Fuel.enabled_fuels.Contains(Strings.LANG_DIESEL_STR))
                                        {
                                            action.IsEnabled = true;
                                            AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_13 + action.Calculateur + Strings.LANG_PENDING_ACTIONS_9_1, false);
                                            // Only here does the action get its real UDS name,
                                            // which later selects the table row and the target
                                            // page.
                                            action.Action_Name = action.Action_Name_Uds;
                                        }
                                        else
                                        {
                                            action.IsEnabled = false;
                                            action.pending_reason = Strings.LANG_PENDING_ACTIONS_9_2;
                                            AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_10, false);
                                        }
                                        break;

                                    case Strings.LANG_ESSENCE_STR:
                                        if (AppState.Fuel.enabled_fuels.Contains(Strings.LANG_ESSENCE_STR))
                                        {
                                            action.IsEnabled = true;
                                            AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_13 + action.Calculateur + Strings.LANG_PENDING_ACTIONS_9_4, false);
                                            action.Action_Name = action.Action_Name_Uds;
                                        }
                                        else
                                        {
                                            action.IsEnabled = false;
                                            action.pending_reason = Strings.LANG_PENDING_ACTIONS_9_3;
                                            AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_10_2, false);
                                        }
                                        break;

                                    default:
                                        // The default branch covers every Carburant value other
                                        // than the two fuels, and the action is always enabled.
                                        action.IsEnabled = true;
                                        AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_13 + action.Calculateur + Strings.LANG_PENDING_ACTIONS_9_5, false);
                                        action.Action_Name = action.Action_Name_Uds;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Same rule as the UDS branch, applied to the CAN name column.
                            if (action.Action_Name_Can.Contains(Strings.LANG_NULL_STR))
                            {
                                action.IsEnabled = false;
                                action.pending_reason = Strings.LANG_PENDING_ACTIONS_1 + action.Calculateur + Strings.LANG_CALCULATEUR_STR_7_3;
                                AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_3 + action.Calculateur + Strings.LANG_PENDING_ACTIONS_12, false);
                            }
                            else
                            {
                                // The fuel rules are the same as in the UDS branch, but the CAN
                                // name is copied in.
                                switch (action.Carburant)
                                {
                                    case Strings.LANG_DIESEL_STR:
                                        if (AppState.Fuel.enabled_fuels.Contains(Strings.LANG_DIESEL_STR))
                                        {
                                            action.IsEnabled = true;
                                            AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_13 + action.Calculateur + Strings.LANG_PENDING_ACTIONS_8_1, false);
                                            action.Action_Name = action.Action_Name_Can;
                                        }
                                        else
                                        {
                                            action.IsEnabled = false;
                                            action.pending_reason = Strings.LANG_PENDING_ACTIONS_9_2;
                                            AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_10, false);
                                        }
                                        break;

                                    case Strings.LANG_ESSENCE_STR:
                                        if (AppState.Fuel.enabled_fuels.Contains(Strings.LANG_ESSENCE_STR))
                                        {
                                            action.IsEnabled = true;
                                            AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_13 + action.Calculateur + Strings.LANG_PENDING_ACTIONS_8_4, false);
                                            action.Action_Name = action.Action_Name_Can;
                                        }
                                        else
                                        {
                                            action.IsEnabled = false;
                                            action.pending_reason = Strings.LANG_PENDING_ACTIONS_9_3;
                                            AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_10_2, false);
                                        }
                                        break;

                                    default:
                                        action.IsEnabled = true;
                                        AppState.AppendLog(Strings.LANG_ADD_PENDING_ACTION + action.Designation + Strings.LANG_PENDING_ACTIONS_13 + action.Calculateur + Strings.LANG_PENDING_ACTIONS_8_5, false);
                                        action.Action_Name = action.Action_Name_Can;
                                        break;
                                }
                            }
                        }
                    }
                }

                // The filtered list is a copy of the raw list with the disabled rows removed, and
                // the list shown starts as a copy of it. For example, 5 raw rows with 2 disabled
                // give 3 filtered rows on screen, and unchecking the filter shows all 5.
                ma_liste_actions_filtree = new List<MaClasse_Select_Menu_Actions_ListView>(ma_liste_actions_brute);
                ma_liste_actions_filtree.RemoveAll(e1 => e1.IsEnabled == false);
                ma_liste_actions = new List<MaClasse_Select_Menu_Actions_ListView>(ma_liste_actions_filtree);
            }
            catch
            {
                // On failure IsDatabaseOk is false, and the completion handler shows the error
                // page instead of the table.
                AppState.AppendLog(Strings.LANG_LOAD_PENDING_ACTION, false);
                AppState.IsDatabaseOk = false;
            }
        }

        /// <summary>
        /// Affichage des actions à réaliser dans un tableau
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Reassigned in every case of the switch below, so each item gets its own path.
            string path_Image = string.Empty;

            //En cas d'erreur moteur ace
            if (!AppState.IsDatabaseOk)
            {
                try { AppState.DbConnection.Close(); }catch { };
                ErreurMoteurAce tacheerreurmoteur = new ErreurMoteurAce();
                NavigationService.Navigate(tacheerreurmoteur);
            }
            //Affichage standard
            else
            {
                //Attribution d'une image en fonction du calculateur
                foreach (MaClasse_Select_Menu_Actions_ListView monItem in ma_liste_actions)
                {
                    // The image is chosen by exact calculator name, and any name not listed gets
                    // the missing-image picture.
                    switch (monItem.Calculateur)
                    {
                        case Strings.LANG_ECU_BSI:
                            // The path is built from the process's current directory, so the
                            // images are found only when that directory holds them.
                            path_Image = Directory.GetCurrentDirectory() + Strings.LANG_BSIPNG;
                            break;

                        case Strings.LANG_ECU_INJ:
                            path_Image = Directory.GetCurrentDirectory() + Strings.LANG_INJPNG;
                            break;

                        case Strings.LANG_ECU_AUTORADIO:
                            path_Image = Directory.GetCurrentDirectory() + Strings.LANG_AUTORADIOPNG;
                            break;

                        case Strings.LANG_ECU_MMI:
                            path_Image = Directory.GetCurrentDirectory() + Strings.LANG_MMIPNG;
                            break;

                        case Strings.LANG_ECU_CMB:
                            path_Image = Directory.GetCurrentDirectory() + Strings.LANG_CMBPNG;
                            break;

                        case Strings.LANG_ECU_BASE:
                            path_Image = Directory.GetCurrentDirectory() + Strings.LANG_BASEPNG;
                            break;

                        case Strings.LANG_ECU_POINT_INF_DROIT:
                            path_Image = Directory.GetCurrentDirectory() + Strings.LANG_POINT_INF_DROIT_PNG;
                            break;

                        default:
                            path_Image = Directory.GetCurrentDirectory() + Strings.LANG_EVAF_MISSING_PNG;
                            break;
                    }

                    //Affiche dans un tableau la liste des actions pouvant être réalisées 
                    monItem.Img = new BitmapImage();
                    monItem.Img.BeginInit();
                    // BeginInit and EndInit bracket the UriSource assignment; the image loads from
                    // the file path set here.
                    monItem.Img.UriSource = new Uri(path_Image);
                    monItem.Img.EndInit();
                    myListView_Menu.Items.Add(monItem);
                }
                // Selecting the first row raises SelectionChanged, which sets AppState.action and
                // the state of the action button before the user clicks anything.
                myListView_Menu.SelectedIndex = 0;
                myListView_Menu.ScrollIntoView(myListView_Menu.SelectedItem);
            }
        }

        /// <summary>
        /// Mise a jour de l'affichage du tableau en cas de switch
        /// </summary>
        private void Configure_Affichage()
        {
            // Rebuilds the table from whichever list ma_liste_actions now holds, using the same
            // image rules as worker_RunWorkerCompleted.
            string path_Image = string.Empty;

            // Clearing the items also clears the selection, and SelectionChanged then fails on the
            // null item, so its catch briefly shows the error text and disables the button until a
            // row is selected again.
            myListView_Menu.Items.Clear();

            //Attribution d'une image en fonction du calculateur
            foreach (MaClasse_Select_Menu_Actions_ListView monItem in ma_liste_actions)
            {
                switch (monItem.Calculateur)
                {
                    case Strings.LANG_ECU_BSI:
                        path_Image = Directory.GetCurrentDirectory() + Strings.LANG_BSIPNG;
                        break;

                    case Strings.LANG_ECU_INJ:
                        path_Image = Directory.GetCurrentDirectory() + Strings.LANG_INJPNG;
                        break;

                    case Strings.LANG_ECU_AUTORADIO:
                        path_Image = Directory.GetCurrentDirectory() + Strings.LANG_AUTORADIOPNG;
                        break;

                    case Strings.LANG_ECU_MMI:
                        path_Image = Directory.GetCurrentDirectory() + Strings.LANG_MMIPNG;
                        break;

                    case Strings.LANG_ECU_CMB:
                        path_Image = Directory.GetCurrentDirectory() + Strings.LANG_CMBPNG;
                        break;

                    case Strings.LANG_ECU_BASE:
                        path_Image = Directory.GetCurrentDirectory() + Strings.LANG_BASEPNG;
                        break;

                    case Strings.LANG_ECU_POINT_INF_DROIT:
                        path_Image = Directory.GetCurrentDirectory() + Strings.LANG_POINT_INF_DROIT_PNG;
                        break;

                    default:
                        path_Image = Directory.GetCurrentDirectory() + Strings.LANG_EVAF_MISSING_PNG;
                        break;
                }

                //Affiche dans un tableau la liste des actions pouvant être réalisées
                monItem.Img = new BitmapImage();
                monItem.Img.BeginInit();
                monItem.Img.UriSource = new Uri(path_Image);
                monItem.Img.EndInit();
                myListView_Menu.Items.Add(monItem);
            }
            // With the raw list shown, the first row can be a disabled action, and selecting it
            // here shows the warning box right away.
            myListView_Menu.SelectedIndex = 0;
            myListView_Menu.ScrollIntoView(myListView_Menu.SelectedItem);
        }

        /// <summary>
        /// Redimentionement du tableau des actions
        /// </summary>
        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The columns keep fixed shares of the window width: 100, 100 and 550 parts out of
            // 800. For example, 800 gives 100, 100 and 550, and 1200 gives 150, 150 and 825,
            // leaving 50 out of each 800 for the rest of the row.
            double width = WindowWidth;
            Colone1.Width = width * 100 / 800;
            Colone2.Width = width * 100 / 800;
            Colone3.Width = width * 550 / 800;
        }

        /// <summary>
        /// Attribution de la variable de session avec le nom de l'action sélectionnée dans le menu
        /// </summary>
        private void myListView_Menu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // This new object is replaced on the next line, so AppState.action ends up
                // pointing to the list item itself, and later writes to it change that item.
                AppState.action = new MaClasse_Select_Menu_Actions_ListView();
                AppState.action = (MaClasse_Select_Menu_Actions_ListView)myListView_Menu.SelectedItem;

                // A null SelectedItem, such as after the items are cleared, fails here and goes to
                // the catch.
                monStatusLabel.Content = Strings.LANG_ACTION_SELECTED + AppState.action.Designation;

                //Désactive les actions non disponibles, et affiche pourquoi
                if (!AppState.action.IsEnabled)
                {
                    // A disabled action keeps its row selectable but cannot be launched. The box
                    // shows the pending_reason set by the worker, and the log entry uses
                    // Action_Name, which for a disabled action is still the constant set at load
                    // time.
                    button_Action.IsEnabled = false;
                    MessageBox.Show(Strings.LANG_ACTION_NOT_AVAIL + AppState.action.pending_reason + Strings.LANG_ACTION_NOT_AVAIL_2, Strings.LANG_EVAF_PENDING_STR_DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                    AppState.AppendLog(AppState.action.Action_Name + Strings.LANG_CHECKBOX_20 + AppState.action.pending_reason, false);
                }
                else
                {
                    button_Action.IsEnabled = true;
                }
            }
            catch
            {
                // The action button is disabled whenever no valid action is selected.
                monStatusLabel.Content = Strings.LANG_ERROR_SELECTED_ACTION;
                button_Action.IsEnabled = false;
            }
        }

        /// <summary>
        /// Switches the table to the enabled actions only; any failure is ignored and the current
        /// display is left as it is.
        /// </summary>
        private void Checkbox_filter_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A copy is made, so the table never shares a list instance with the filtered
                // list.
                ma_liste_actions = new List<MaClasse_Select_Menu_Actions_ListView>(ma_liste_actions_filtree);
                Configure_Affichage();
            }
            catch { };
        }

        /// <summary>
        /// Switches the table back to every action, disabled ones included; their rows stay listed,
        /// and selecting one shows its reason.
        /// </summary>
        private void Checkbox_filter_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A copy of the raw list, so that AppState.ActionList keeps its own instance.
                ma_liste_actions = new List<MaClasse_Select_Menu_Actions_ListView>(ma_liste_actions_brute);
                Configure_Affichage();
            }
            catch { };
        }
    }
}
