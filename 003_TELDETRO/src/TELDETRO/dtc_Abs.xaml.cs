/*
 * Reads the fault codes of the selected control unit over a diagnostic link, shows them and can
 * erase them. Page_Loaded loads the request and expected-reply strings from two database tables
 * through the shared AppState command, then starts a background worker. The worker runs a fixed
 * series of request steps, each retried until the reply contains the expected text, and parses the
 * fault reply with Analyse_DTC. Results travel through fields (Reponse_ok, Nombre_DTC, Liste_DTC)
 * that the worker writes and the completion handler reads on the UI thread to fill icons, the list
 * and the detail boxes. The erase button runs a second worker whose outcome is carried in
 * Reponse_ok in the same way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using WpfAnimatedGif;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour dtc_Abs.xaml
    /// </summary>
    public sealed partial class dtc_Abs : Page
    {
        #region Variables

        /// <summary>
        /// Scratch values reused each time a state icon (ok or no) is assigned to IH_CALCULATEUR or
        /// IH_DTC_STATE.
        /// </summary>
        private BitmapImage Image_etat;
        private Uri Uri_image;
        /// <summary>
        /// One worker reads the faults when the page loads. The other erases them when the erase
        /// button is confirmed. Each is created fresh every time it is started.
        /// </summary>
        private BackgroundWorker Worker_lecture;
        private BackgroundWorker Worker_effacement;
        /// <summary>
        /// Shared between threads: a worker writes it in DoWork and the matching Completed handler
        /// reads it after the worker has finished.
        /// </summary>
        private bool Reponse_ok;
        /// <summary>
        /// Holds the reply text after Analyse_DTC has cleaned it, and afterwards that text without
        /// its first two characters.
        /// </summary>
        private string Trame_DTC;
        /// <summary>
        /// Filled by Analyse_DTC: true when the announced count matches the entries parsed or when
        /// zero faults are announced.
        /// </summary>
        private bool Mise_en_defaut;
        private int Nombre_DTC;

        /// <summary>
        /// Set by the constructor; when true, Page_Loaded empties the navigation back stack.
        /// </summary>
        private bool Avec_historique = false;
        /// <summary>
        /// Entries parsed from the fault reply. The list has at least one element after
        /// Analyse_DTC, which adds a placeholder entry on every error path.
        /// </summary>
        private List<Record> Liste_DTC;
        /// <summary>
        /// Index of the entry shown in the detail boxes; it follows the list box selection.
        /// </summary>
        private int Indice_DTC;

        // Addresses, requests and expected answers of the ABS, read from UDS_ECU and UDS_log on
        // load; Tension_batterie holds the battery voltage bytes.
        private string Starting_session_UDS, Config_reference_UDS;
        private string Adr_req_UDS_log, Adr_rep_UDS_log, Scan_dtc_req_UDS_log, Scan_dtc_rep_UDS_log, Delete_dtc_req_UDS_log, Delete_dtc_rep_UDS_log;
        private string Start_test_req_UDS_log, Start_test_rep_UDS_log, Stop_test_req_UDS_log, Tester_present_req_UDS_log, Tester_present_rep_UDS_log;
        private string Read_battery_volt_req_UDS_log, Read_battery_volt_rep_UDS_log, Read_ReplVolt_req_UDS_log, Read_ReplVolt_rep_UDS_log, Tension_batterie;
        /// <summary>
        /// Key from the UDS_ECU row that selects the UDS_log row.
        /// </summary>
        private int Id_log_UDS;

        #endregion

        #region Delegate

        /// <summary>
        /// Lets the background workers set a label's text through Dispatcher.Invoke, since controls
        /// can only be changed on the UI thread.
        /// </summary>
        private delegate void Affichage_label(
            Control C,
            string T);

        #endregion

        #region Constructeur

        /// <summary>
        /// Historique is true when this page should become the only entry in the navigation
        /// history.
        /// </summary>
        public dtc_Abs(
            bool Historique)
        {
            InitializeComponent();
            Avec_historique = Historique;
        }

        #endregion

        #region Evènements

        /// <summary>
        /// The two queries must finish before the worker starts, because every request the worker
        /// sends comes from the fields they fill.
        /// </summary>
        private void Page_Loaded(
            object o,
            RoutedEventArgs e)
        {
            // Suppression de l'historique de navigation
            if (Avec_historique)
            {
                // RemoveBackEntry returns null once the journal is empty, so this loop drops every
                // back entry. After this, BT_retour_Click cannot go back and opens a new
                // Selection_ECU instead.
                while (NavigationService.RemoveBackEntry() != null)
                { }
            }

            AppState.AppendLog("22-DC02", false);
            AppState.AppendLog("14FFFF", false);
            AppState.AppendLog("22-DC02", false);
            // -----------------
            // Assignment des variables
            AppState.DbCommand.CommandText = "SELECT * FROM [UDS_ECU] WHERE [Id] = @Id";
            // The command object is shared through AppState, so parameters left by an earlier
            // query are removed before this one is added.
            AppState.DbCommand.Parameters.Clear();
            var Param_ecu = AppState.DbCommand.CreateParameter();
            Param_ecu.ParameterName = "@Id";
            Param_ecu.Value = AppState.SelectedEcuId;
            AppState.DbCommand.Parameters.Add(Param_ecu);
            // The reader must be closed before the command runs the next query. That query needs Id_log_UDS,
            // read from this row.
            AppState.DbReader = AppState.DbCommand.ExecuteReader();
            AppState.DbReader.Read();
            // Each value is taken from the single row read for the selected ECU id.
            Starting_session_UDS = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Starting_session_UDS"));
            Config_reference_UDS = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Config_reference_UDS"));
            Id_log_UDS = AppState.DbReader.GetInt32(AppState.DbReader.GetOrdinal("Id_log_UDS"));
            AppState.DbReader.Close();

            // Second query on the same shared command, keyed by the Id_log_UDS value just read.
            AppState.DbCommand.CommandText = "SELECT * FROM [UDS_log] WHERE [Id] = @Id";
            AppState.DbCommand.Parameters.Clear();
            var Param_log = AppState.DbCommand.CreateParameter();
            Param_log.ParameterName = "@Id";
            Param_log.Value = Id_log_UDS;
            AppState.DbCommand.Parameters.Add(Param_log);
            AppState.DbReader = AppState.DbCommand.ExecuteReader();
            AppState.DbReader.Read();
            Adr_req_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Adr_req_UDS_log"));
            Adr_rep_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Adr_rep_UDS_log"));
            Scan_dtc_req_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Scan_dtc_req_UDS_log"));
            Scan_dtc_rep_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Scan_dtc_rep_UDS_log"));
            Delete_dtc_req_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Delete_dtc_req_UDS_log"));
            Delete_dtc_rep_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Delete_dtc_rep_UDS_log"));
            Start_test_req_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Start_test_req_UDS_log"));
            Start_test_rep_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Start_test_rep_UDS_log"));
            Stop_test_req_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Stop_test_req_UDS_log"));
            Tester_present_req_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Tester_present_req_UDS_log"));
            Tester_present_rep_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Tester_present_rep_UDS_log"));
            Read_battery_volt_req_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Read_battery_volt_req_UDS_log"));
            Read_battery_volt_rep_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Read_battery_volt_rep_UDS_log"));
            Read_ReplVolt_req_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Read_ReplVolt_req_UDS_log"));
            Read_ReplVolt_rep_UDS_log = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Read_ReplVolt_rep_UDS_log"));
            AppState.DbReader.Close();
            // Leaves the shared command without parameters for whichever code uses it next.
            AppState.DbCommand.Parameters.Clear();

            // -----------------
            

            Reponse_ok = false;
            // Reponse_ok has just been reset so that no earlier result reaches Lecture_Completed.
            Worker_lecture = new BackgroundWorker();
            Worker_lecture.DoWork += new DoWorkEventHandler(Lecture_DoWork);
            Worker_lecture.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Lecture_Completed);
            Worker_lecture.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread. The steps are: diagnostic mode setup, scan request, battery
        /// voltage read, session change, scan request again, the fault read that gets parsed, and a
        /// final session change. Each step moves on after five failed attempts, so a failed step
        /// does not stop the ones after it.
        /// </summary>
        private void Lecture_DoWork(
            object o,
            DoWorkEventArgs e)
        {
            Reply Reponse;

            Affichage_label method = new Affichage_label(Affiche_Label);
            // Dispatcher.Invoke is synchronous, so the worker waits here until the UI thread has
            // updated LBL_Statut.
            this.Dispatcher.Invoke(method, LBL_Statut, "Préparation du diagnostic");

            // Tentatives de demandes de changement de mode diagnostique
            AppState.InitDiagMode(Adr_req_UDS_log, Adr_rep_UDS_log);

            // ------------------------------------------------------
            // Mise en diagnostique du module
            int I1 = 0;

            this.Dispatcher.Invoke(method, LBL_Statut, "Ouverture du mode diagnostique");
            I1 = 0;
            // Retry pattern used by every step. ResetInterface runs, the request is sent, and the
            // reply is read. The loop ends on the first reply that contains the expected text or
            // after the fifth attempt. With a match on the third attempt, I1 is 3 and Reponse_ok
            // is true. With no match, I1 is 5 and Reponse_ok is false.
            do
            {
                AppState.ResetInterface();

                I1++;
                AppState.SendCommand(Scan_dtc_req_UDS_log);
                AppState.AppendLog("I1: " + I1.ToString() + " // " + Scan_dtc_req_UDS_log, true);

                string RST_UDS = AppState.ReadResponse(false).text;
                // Success means the expected text appears anywhere in the reply, not that the
                // reply equals it.
                Reponse_ok = RST_UDS.Contains(Scan_dtc_rep_UDS_log);
                AppState.AppendLog("@    _P: " + Reponse_ok.ToString() + " // " + RST_UDS, true);
            } while (!(Reponse_ok | I1 >= 5));

            // ======================================================
            this.Dispatcher.Invoke(method, LBL_Statut, "Vérification de la tension batterie");
            I1 = 0;
            do
            {
                AppState.ResetInterface();

                I1++;
                AppState.SendCommand(Read_battery_volt_req_UDS_log);
                AppState.AppendLog("I1: " + I1.ToString() + " // " + Read_battery_volt_req_UDS_log, true);

                // The frame read fills Reponse, so the same text is used both for the match and
                // for pulling out the voltage bytes.
                AppState.ReadResponseFrame(out Reponse, 1000u);
                Reponse_ok = Reponse.text.Contains(Read_battery_volt_rep_UDS_log);
                AppState.AppendLog("@    _P: " + Reponse_ok.ToString() + " // " + Reponse.text, true);

                if (Reponse_ok)
                {
                    Tension_batterie = string.Empty;
                    // Tokens from index 2 onward are joined without spaces. For example, a reply
                    // "11 22 33 44" gives Tension_batterie "3344". A reply with two tokens or
                    // fewer leaves it empty.
                    string[] DataReception = Reponse.text.Split(' ');
                    for (int j = 2; j < DataReception.Length; j++)
                        Tension_batterie += DataReception[j];
                    AppState.AppendLog("@ ====", true);
                    AppState.AppendLog("@    // " + Tension_batterie, true);
                    AppState.AppendLog("@ ====", true);
                }
                
            } while (!(Reponse_ok | I1 >= 5));

            // I1 holds the number of attempts used, at most 5.
            if (Reponse_ok)
                this.Dispatcher.Invoke(method, LBL_Statut, "Tension batterie vérifiée, tentatives : " + I1.ToString());
            else
                this.Dispatcher.Invoke(method, LBL_Statut, "Echec de la vérification de la tension batterie, tentatives : " + I1.ToString());


            // ======================================================
            this.Dispatcher.Invoke(method, LBL_Statut, "Changement de session diagnostique");

            // Same retry pattern with the Start_test request. Its result is overwritten by the
            // next step.
            I1 = 0;
            do
            {
                AppState.ResetInterface();

                I1++;
                AppState.SendCommand(Start_test_req_UDS_log);
                AppState.AppendLog("I1: " + I1.ToString() + " // " + Start_test_req_UDS_log, true);

                string RST_UDS = AppState.ReadResponse(false).text;
                Reponse_ok = RST_UDS.Contains(Start_test_rep_UDS_log);
                AppState.AppendLog("@    _P: " + Reponse_ok.ToString() + " // " + RST_UDS, true);
            } while (!(Reponse_ok | I1 >= 5));
            // ------------------------------------------------------
            // Démarrage de la session diagnostique
            this.Dispatcher.Invoke(method, LBL_Statut, "Démarrage de la session diagnostique");

            // The scan request is sent again in the new session; only the reply of the next loop
            // is parsed.
            I1 = 0;
            do
            {
                AppState.ResetInterface();

                I1++;
                AppState.SendCommand(Scan_dtc_req_UDS_log);
                AppState.AppendLog("I1: " + I1.ToString() + " // " + Scan_dtc_req_UDS_log, true);

                string RST_UDS = AppState.ReadResponse(false).text;
                Reponse_ok = RST_UDS.Contains(Scan_dtc_rep_UDS_log);
                AppState.AppendLog("@    _P: " + Reponse_ok.ToString() + " // " + RST_UDS, true);
            } while (!(Reponse_ok | I1 >= 5));

            // ------------------------------------------------------
            
            I1 = 0;
            this.Dispatcher.Invoke(method, LBL_Statut, "Lecture des codes défaut");

            do
            {
                AppState.ResetInterface();

                I1++;
                AppState.SendCommand(Scan_dtc_req_UDS_log);
                AppState.AppendLog("I1: " + I1.ToString() + " // " + Scan_dtc_req_UDS_log, true);

                // Unlike the earlier scan loops, this one keeps the full Reply so its text can be
                // parsed after the loop.
                AppState.ReadResponseFrame(out Reponse, 1000u);

                Reponse_ok = Reponse.text.Contains(Scan_dtc_rep_UDS_log);
                AppState.AppendLog("@    _P: " + Reponse_ok.ToString() + " // " + Reponse.text, true);

                // The matched reply is logged on its own, framed by separator lines.
                if (Reponse_ok)
                {
                    AppState.AppendLog("@ ====", false);
                    AppState.AppendLog("----" + Reponse.text, false);
                    AppState.AppendLog("@ ====", false);
                }

            } while (!(Reponse_ok | I1 >= 5));
            // Saved because the final session-change loop below overwrites Reponse_ok.
            bool lecture_ok = Reponse_ok;
            // This parses the reply from the last attempt even when none of the five attempts
            // matched Scan_dtc_rep_UDS_log.
            Analyse_DTC(Reponse.text, out Mise_en_defaut, out Nombre_DTC, out Liste_DTC);
            // After the faults have been parsed, the Start_test request is sent again with the
            // same retry pattern.
            this.Dispatcher.Invoke(method, LBL_Statut, "Changement de session diagnostique");

            I1 = 0;
            do
            {
                AppState.ResetInterface();

                I1++;
                AppState.SendCommand(Start_test_req_UDS_log);
                AppState.AppendLog("I1: " + I1.ToString() + " // " + Start_test_req_UDS_log, true);

                string RST_UDS = AppState.ReadResponse(false).text;
                Reponse_ok = RST_UDS.Contains(Start_test_rep_UDS_log);
                AppState.AppendLog("@    _P: " + Reponse_ok.ToString() + " // " + RST_UDS, true);
            } while (!(Reponse_ok | I1 >= 5));
            // Restores the fault-read outcome, so the final session change does not decide what
            // the page shows.
            Reponse_ok = lecture_ok;
        }

        /// <summary>
        /// Runs on the UI thread after Lecture_DoWork has returned, so the fields the worker filled
        /// can be read here without locking.
        /// </summary>
        private void Lecture_Completed(
            object o,
            RunWorkerCompletedEventArgs e)
        {

            // - AFFICHAGE DU LOGO ANIME - 
            string Logo = "/Ressource/welratix_1a_v2_small.gif";
            // Any exception while loading the animated logo is ignored, so the results below are
            // still shown.
            try
            {
                BitmapImage Logo_1 = new BitmapImage();
                Logo_1.BeginInit();
                Logo_1.UriSource = new Uri(Logo, UriKind.Relative);
                Logo_1.EndInit();
                ImageBehavior.SetAnimatedSource(Logo_welratix, Logo_1);
            }
            catch
            {
            }
            // - FIN AFFICHAGE LOGO -
            
            LB_DTC.Items.Clear();
            // The detail text and list are cleared before either result branch fills them again.
            TB_DTC_cobabe_trame.Text = string.Empty;
            BT_retour.IsEnabled = true;
            BT_efface_DTC.IsEnabled = true;

            // Reponse_ok holds the outcome of the fault read in Lecture_DoWork.
            if (Reponse_ok)
            {
                // on affiche l'etat ok
                Uri_image = new Uri("/Ressource/ok.png", UriKind.Relative);
                Image_etat = new BitmapImage(Uri_image);
                IH_CALCULATEUR.Source = Image_etat;
                // Nombre_DTC comes from Analyse_DTC. It is the number of entries parsed, or 0 on a
                // parse error or when no faults are announced.
                TB_COUNT_DTC.Text = Nombre_DTC.ToString();
                // Any parsed fault sets the fault-state icon to no, whatever Mise_en_defaut says.
                if (Nombre_DTC > 0)
                {
                    Uri_image = new Uri("/Ressource/no.png", UriKind.Relative);
                    Image_etat = new BitmapImage(Uri_image);
                    IH_DTC_STATE.Source = Image_etat;
                    LME_MiseEnDefaut.Content = "Mise en défaut";
                }
                else
                {
                    Uri_image = new Uri("/Ressource/ok.png", UriKind.Relative);
                    Image_etat = new BitmapImage(Uri_image);
                    IH_DTC_STATE.Source = Image_etat;
                    LME_MiseEnDefaut.Content = "Aucune mise en défaut";
                }

                LBL_Statut.Content = "Communication terminée avec succès";

                // A count of 0 replaces the list with a single "no fault code" item, and no
                // details are shown.
                if (Nombre_DTC == 0)
                {
                    // Aucun dtc trouvé
                    ListBoxItem lbitem = new ListBoxItem();
                    lbitem.Content = "Aucun code défaut";
                    LB_DTC.Items.Add(lbitem);
                    TB_DTC_cobabe_trame.Text = "Aucune réponse n'a été détectée";
                }
                else
                {
                    // Exrtaction des DTC
                    bool tous_trouves = true;
                    // Count above zero means Liste_DTC holds real entries, so indexing element 0
                    // below is in range.
                    foreach (var present in Liste_DTC)
                    {
                        ListBoxItem lbitem = new ListBoxItem();
                        lbitem.Content = present.Id;
                        LB_DTC.Items.Add(lbitem);
                        // Starts true and becomes false as soon as one entry has Found false.
                        tous_trouves &= present.Found;
                    }
                    // Setting SelectedIndex can raise Evenement_LISTBOX_DTC_Change, which shows
                    // the first entry. The call below shows it in any case.
                    LB_DTC.SelectedIndex = 0;
                    TB_DTC_cobabe_trame.Text = Liste_DTC[0].Id;

                    Indice_DTC = 0;
                    // Affiche_DTC replaces the Id just written to TB_DTC_cobabe_trame with the
                    // entry's Title.
                    Affiche_DTC(Indice_DTC);


                    // tous_trouves is false as soon as one entry has Found false. Only those entries are
                    // passed to the live measurement page.
                    if (!tous_trouves)
                    {
                        // Boite de dialogue pour renvoyer vers la page de mesure live des ACQ ANA
                        var Resultat = System.Windows.MessageBox.Show("Défaut(s) constant(s) détecté(s). Vous allez etre redirigés vers l'onglet mesure live.", "Information", MessageBoxButton.YesNo, MessageBoxImage.Information);
                        if (Resultat == MessageBoxResult.Yes)
                        {
                            // The query string is built as Id, "&Data=", Code and "&" for each
                            // entry with Found false. Two such entries A (code x) and B (code y)
                            // give "...Mesure_live.xaml?A&Data=x&B&Data=y&".
                            string adresse_1 = "/Lecture_temps_reel_Capteurs/Mesure_live.xaml?";
                            foreach (Record dtc in Liste_DTC)
                                if (!dtc.Found)
                                    adresse_1 += dtc.Id + "&Data=" + dtc.Code + "&";

                            // Navigation happens only on Yes. On No the page stays with the list
                            // shown.
                            NavigationService.Navigate(new Uri(adresse_1, UriKind.Relative));
                        }
                    }
                }
            }
            else
            {
                // Failure path: the status text is copied into the list and the detail box so the
                // user sees why nothing was read.
                LBL_Statut.Content = "Echec de la communication avec le calculateur";
                // on affiche l'etat HS
                Uri_image = new Uri("/Ressource/no.png", UriKind.Relative);
                Image_etat = new BitmapImage(Uri_image);
                IH_CALCULATEUR.Source = Image_etat;

                // On vide la listbox des DTC et TB correspondant
                LB_DTC.Items.Clear();
                ListBoxItem lbitem = new ListBoxItem();
                lbitem.Content = LBL_Statut.Content;
                LB_DTC.Items.Add(lbitem);
                TB_DTC_cobabe_trame.Text = LBL_Statut.Content.ToString();
            }
        }

        /// <summary>
        /// Expects C to be a Label; every call here passes LBL_Statut.
        /// </summary>
        private void Affiche_Label(
            Control C,
            string T)
        {
            Label L = C as Label;
            L.Content = T;
        }

        #endregion

        #region Traitement

        /// <summary>
        /// Parses the reply text into fault entries. Carriage returns and '&gt;' become spaces and
        /// the ends are trimmed. An empty reply, one shorter than 5 characters, or one starting
        /// with "7F" gives count 0, one placeholder entry and false. Otherwise the first two
        /// characters are dropped and each remaining token goes through AppState.ParseHexByte. The first
        /// value is the announced count, and the entries follow in groups of three.
        /// </summary>
        private bool Analyse_DTC(
            string input,
            out bool mise_en_defaut,
            out int count,
            out List<Record> lst_dtc)
        {
            // Defaults for all outputs before any check, so every return leaves them set.
            mise_en_defaut = false;
            count = 0;
            lst_dtc = new List<Record>();
            lst_dtc.Clear();

            input = input.Replace('\r', ' ');
            input = input.Replace('>', ' ');
            input = input.Trim();
            // Trame_DTC keeps the cleaned reply even on the error paths below.
            Trame_DTC = input;

            if (input == string.Empty)
            {
                mise_en_defaut = false;
                count = 0;
                lst_dtc.Add(new Record("Aucune réponse ou erreur !"));
                return false;
            }
            // A trimmed reply must have at least 5 characters to hold the two-character prefix and
            // one value token.
            if (input.Length < 5)
            {
                mise_en_defaut = false;
                count = 0;
                lst_dtc.Add(new Record());
                return false;
            }
            // A reply starting with "7F" is treated as an error and gives the placeholder entry.
            string test_neg = input.Substring(0, 2);
            if (test_neg == "7F")
            {
                mise_en_defaut = false;
                count = 0;
                lst_dtc.Add(new Record("Aucune réponse ou erreur !"));
                return false;
            }

            // - pas de gestion de l'octet de forcage -
            byte[] tableau_byte;
            // Any token that AppState.ParseHexByte rejects sends the whole reply to the error result. A
            // partial list is never returned.
            try
            {
                // The input is trimmed and at least 5 characters long, so at least 3 characters
                // remain after the first two are removed. Its last character is not a space, so at
                // least one token exists and tableau_byte[0] is in range.
                Trame_DTC = input.Remove(0, 2);
                Trame_DTC = Trame_DTC.Trim();
                string[] tableau = Trame_DTC.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int i = 0;
                tableau_byte = new byte[tableau.Length];
                // tableau_byte has one slot per token, so i stays in range.
                foreach (string octet_hex in tableau)
                    tableau_byte[i++] = (byte)AppState.ParseHexByte(octet_hex);
            }
            catch
            {
                mise_en_defaut = false;
                count = 0;
                lst_dtc.Add(new Record("Aucune réponse ou erreur !"));
                return false;
            }

            // gestion des cas "Aucun dtc.."
            byte nombre_annonce = tableau_byte[0];
            // A zero count is a valid reply with no faults: the result is true, with count 0 and a
            // single "Aucun code défaut" entry.
            if (nombre_annonce == 0)
            {
                mise_en_defaut = true;
                count = 0;
                lst_dtc.Add(new Record("Aucun code défaut"));
                return true;
            }

            // Groups of three start at index 1. With 7 bytes, i takes 1 and 4, reading bytes 1–3
            // and 4–6. With 6 bytes, only i = 1 qualifies, because 4 + 2 < 6 is false, so an
            // incomplete trailing group is ignored.
            for (int i = 1; i + 2 < tableau_byte.Length; i += 3)
            {
                // A group whose first two bytes are both zero is skipped and does not count toward
                // the total.
                if (!(tableau_byte[i] == 0 & tableau_byte[i + 1] == 0))
                    lst_dtc.Add(new Record(tableau_byte[i], tableau_byte[i + 1], tableau_byte[i + 2]));
            }

            // The result is true in both branches. Only mise_en_defaut tells whether the parsed
            // count matched the announced one; count is always the number of entries actually
            // kept.
            if (lst_dtc.Count == nombre_annonce)
            {
                mise_en_defaut = true;
                count = lst_dtc.Count;
                return true;
            }
            else
            {
                mise_en_defaut = false;
                count = lst_dtc.Count;
                return true;
            }
        }

        /// <summary>
        /// Any exception while filling the boxes, such as an index of -1 when nothing is selected
        /// or a Liste_DTC not yet filled, is caught. Every box then shows the fallback text
        /// instead.
        /// </summary>
        private void Affiche_DTC(
            int indice)
        {
            try
            {
                // Each box shows one property of the selected entry. The three flags appear as
                // "True" or "False".
                TB_DTC_cobabe_trame.Text = Liste_DTC[indice].Title;
                TB_DTC_out_c.Text = Liste_DTC[indice].Subtitle;
                TB_DTC_type.Text = Liste_DTC[indice].Category;
                TB_DTC_occurrence.Text = Liste_DTC[indice].Kind;
                TB_DTC_state_3.Text = Liste_DTC[indice].IsPrimary.ToString();
                TB_DTC_state_2.Text = Liste_DTC[indice].IsSecure.ToString();
                TB_DTC_state_1.Text = Liste_DTC[indice].IsReadOnly.ToString();
            }
            catch
            {
                TB_DTC_cobabe_trame.Text = "Aucune interprétation possible";
                TB_DTC_out_c.Text = "Aucune interprétation possible";
                TB_DTC_type.Text = "Aucune interprétation possible";
                TB_DTC_occurrence.Text = "Aucune interprétation possible";
                TB_DTC_state_3.Text = "Aucune interprétation possible";
                TB_DTC_state_2.Text = "Aucune interprétation possible";
                TB_DTC_state_1.Text = "Aucune interprétation possible";
            }
        }

        /// <summary>
        /// Runs on a worker thread with the same retry pattern as the read: up to five delete
        /// requests, stopping at the first reply that contains Delete_dtc_rep_UDS_log.
        /// </summary>
        private void Effacement_DoWork(
            object o,
            DoWorkEventArgs e)
        {
            Affichage_label method = new Affichage_label(Affiche_Label);
            int I1 = 0;
            this.Dispatcher.Invoke(method, LBL_Statut, "Activation du mode effacement");
            I1 = 0;
            do
            {
                AppState.ResetInterface();

                I1++;
                AppState.SendCommand(Delete_dtc_req_UDS_log);
                AppState.AppendLog("I1: " + I1.ToString() + " // " + Delete_dtc_req_UDS_log, true);

                string R1 = AppState.ReadResponse(false).text;
                // The outcome goes to the shared Reponse_ok, which Effacement_Completed reads.
                Reponse_ok = R1.Contains(Delete_dtc_rep_UDS_log);
                AppState.AppendLog("@    _P: " + Reponse_ok.ToString() + " // " + R1, true);
            } while (!(Reponse_ok | I1 >= 5));
            // ------------------------------------------------------
            this.Dispatcher.Invoke(method, LBL_Statut, "Fin de l'effacement des codes défaut");
        }

        /// <summary>
        /// Runs on the UI thread once the erase worker is done, and turns the erase button back on
        /// in both outcomes.
        /// </summary>
        private void Effacement_Completed(
            object o,
            RunWorkerCompletedEventArgs e)
        {
            BT_efface_DTC.IsEnabled = true;
            if (Reponse_ok)
            {
                // on affiche l'etat ok
                Uri_image = new Uri("/Ressource/ok.png", UriKind.Relative);
                Image_etat = new BitmapImage(Uri_image);
                IH_CALCULATEUR.Source = Image_etat;
                // On success the display is reset to the no-fault state. Liste_DTC itself keeps
                // the entries from the last read.
                TB_COUNT_DTC.Text = string.Empty;
                Uri_image = new Uri("/Ressource/ok.png", UriKind.Relative);
                Image_etat = new BitmapImage(Uri_image);
                IH_DTC_STATE.Source = Image_etat;
                LME_MiseEnDefaut.Content = "Aucune mise en défaut";
                LBL_Statut.Content = "Codes défaut supprimés avec succès";
                LB_DTC.Items.Clear();
                // Aucun dtc trouvé -=> procedure terminée
                ListBoxItem lbitem = new ListBoxItem();
                lbitem.Content = "Aucun code défaut";
                LB_DTC.Items.Add(lbitem);
                TB_DTC_cobabe_trame.Text = "Aucune réponse n'a été détectée";
            }
            else
            {
                // on affiche l'etat HS
                Uri_image = new Uri("/Ressource/no.png", UriKind.Relative);
                // On failure only the ECU icon and status change; the fault list from the last
                // read stays on screen.
                Image_etat = new BitmapImage(Uri_image);
                IH_CALCULATEUR.Source = Image_etat;
                LBL_Statut.Content = "Suppression échouée, réessayez";
            }
        }

        #endregion

        #region Evenements onglets

        /// <summary>
        /// The erase button is disabled while the confirmation is open and the worker runs, so only
        /// one erase can be started at a time.
        /// </summary>
        private void BT_efface_DTC_Click(
            object o,
            RoutedEventArgs e)
        {
            BT_efface_DTC.IsEnabled = false;
            MessageBoxResult Resultat = System.Windows.MessageBox.Show("Voulez-vous réellement supprimer les codes défaut présents en mémoire vive ? Veuillez noter que la durée de cet effacement est susceptible de varier en fonction du fonctionnement du ou des calculateurs concernés.", "Information", MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (Resultat != MessageBoxResult.Yes)
            {
                BT_efface_DTC.IsEnabled = true;
                return;
            }
            // This message only informs; the erase starts as soon as it is closed.
            MessageBox.Show("Vous allez devoir mettre le contact avant d'engager l'effacement.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);

            // demmarage du thread pour la suppression des codes défaut
            Worker_effacement = new BackgroundWorker();
            // Completion is wired before RunWorkerAsync so the handler always runs once the worker
            // finishes.
            Worker_effacement.DoWork += new DoWorkEventHandler(Effacement_DoWork);
            Worker_effacement.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Effacement_Completed);
            Worker_effacement.RunWorkerAsync();
        }

        /// <summary>
        /// GoBack throws when there is no back entry, for example after Page_Loaded emptied the
        /// history. The catch then opens a new Selection_ECU page instead.
        /// </summary>
        private void BT_retour_Click(
            object o,
            RoutedEventArgs e)
        {
            try
            {
                NavigationService.GoBack();
            }
            catch
            {
                // The new page is built with true, so it also drops its own back entries as it
                // loads.
                Selection_ECU Selection_ECU = new Selection_ECU(true);
                NavigationService.Navigate(Selection_ECU);
            }
        }

        private void Evenement_LISTBOX_DTC_Change(
            object o,
            SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared. Affiche_DTC then shows its
            // fallback text.
            Indice_DTC = LB_DTC.SelectedIndex;
            Affiche_DTC(Indice_DTC);
        }
        #endregion
    }
}
