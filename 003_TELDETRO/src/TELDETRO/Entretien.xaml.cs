/*
 * Runs an ECU questioning session for the protocol of the action row with ID 12000. Page_Loaded
 * reopens the shared database connection, can empty the navigation back stack, and copies that
 * row's fields into AppState. After its confirmations, the Start button launches a
 * BackgroundWorker whose DoWork handler queries utils_sum_up_tmp, sends each row's request through
 * AppState and matches the responses. Both worker handlers are named on_Entretien, and the
 * delegate type picks the overload. The flags Is_reponse and Is_entretien_OK carry the result to
 * the completion handler, which shows OK or failure and adds a report item to AppState.Reports.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;

using System.ComponentModel;
using System.Data.SQLite;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour Entretien.xaml
    /// </summary>
    public partial class Entretien : Page
    {
        /// <summary>
        /// Is_entretien_OK decides whether the completed run is reported OK or failed. Is_reponse holds the
        /// match result of the latest request, and the worker copies it into Is_entretien_OK at the
        /// end.
        /// </summary>
        BitmapImage imgEntretien;
        Uri urlimgEntretien;
        /// <summary>
        /// A new worker is created for every run, and the click handler refuses to start another
        /// while IsBusy is true.
        /// </summary>
        System.ComponentModel.BackgroundWorker worker_Entretien;
        /// <summary>
        /// Set once by the constructor; when true, Page_Loaded removes every back-stack entry.
        /// </summary>
        bool _purge_historique;
        bool Is_entretien_OK = false;
        bool Is_reponse = false;

        /// <summary>
        /// Has the same signature as UIupdate; the worker passes it to Dispatcher.Invoke so that
        /// label writes run on the UI thread.
        /// </summary>
        private delegate void LabelSetter(System.Windows.Controls.Control label, string value);

        public Entretien(bool purge_historique)
        {
            InitializeComponent();            
            _purge_historique = purge_historique;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The reader and then the connection are closed, each in its own try with an empty
            // catch, so the page starts from a freshly opened connection whatever state it finds;
            // a null or already closed object just ends up in the catch.
            try
            {
                (AppState.DbReader).Close();
            }
            catch
            {

            }
            try
            {
                (AppState.DbConnection).Close();
            }
            catch
            {

            }
            AppState.DbConnection.Open();
           
            if (_purge_historique)
            {
                // RemoveBackEntry returns null once the journal is empty, so the loop clears the
                // whole back stack and Back cannot return to earlier pages; OnClick_Retour handles
                // that case.
                JournalEntry lastOne = NavigationService.RemoveBackEntry();
                while (lastOne != null)
                {
                    lastOne = NavigationService.RemoveBackEntry();                    
                }
            }
            // Linear search for the action row whose ID is 12000, among those Menu_Actions read.
            // The loop has no bound of its own, so the list must contain such a row. '\x2' is char
            // code 2, equal to the int 2, so the loop runs until a match sets Not_Found to 0.
            int Index = -1;
            int Not_Found = 2;
            do
            {
                Index++;
                if (0 == String.Compare(AppState.ActionList[Index].ID.ToString(), "12000"))
                {
                    Not_Found = 0;
                }
                else
                {
                    Not_Found = 2;
                }
            } while ('\x2' == Not_Found);
            // These copies are read later. ProtocolNumber receives the row's Protocol and
            // becomes the query's @protocol parameter.
            AppState.TesterAddress = AppState.ActionList[Index].Designation;
            AppState.EcuAddress = AppState.ActionList[Index].Calculateur;
            AppState.LastCommand = AppState.ActionList[Index].Carburant;
            AppState.LastResponse = AppState.ActionList[Index].Table_Name;
            AppState.ProtocolName = AppState.ActionList[Index].Action_Name;
            AppState.ProtocolLabel = AppState.ActionList[Index].Consigne;
            AppState.ProtocolNumber = AppState.ActionList[Index].Protocol;
            AppState.WriteBoxedLine("SESSION STOPPEE PAR L'UTILISATEUR\r\nInterruption en cours de l'entretien");
            AppState.AppendLog("\r\n" + AppState.Vehicle.CarModelGroup + AppState.Vehicle.CarModel, true);
            AppState.AppendLog("Designation : " + AppState.TesterAddress, true);
            AppState.AppendLog("Calculateur : " + AppState.EcuAddress, true);
            AppState.AppendLog("Carburant : " + AppState.LastCommand, true);
            AppState.AppendLog("Protocol : " + AppState.LastResponse, true);
            AppState.AppendLog("PROTOCOLE : " + AppState.ProtocolNumber, true);
            AppState.AppendLog("END ACTION", true);
            // Both flags are reset on every load, so a freshly loaded page reports failure unless
            // a later run ends with a match.
            Is_entretien_OK = false;
            Is_reponse = false;
        }

        private void on_btStartEntretien_Click(object sender, RoutedEventArgs e)
        {
            // One run at a time: the worker shares the reader, the interface and the flags.
            if (worker_Entretien != null && worker_Entretien.IsBusy)
                return;
            // Checked_Event enables Start, but the box is tested again here, and the run also
            // needs Yes in the next dialog; the third box has only OK and just informs.
            if (confirmCheckBox.IsChecked != true)
            {
                System.Windows.MessageBox.Show("La case à cocher n'est pas activée !", "WELRATIX_Expert_Way", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (System.Windows.MessageBox.Show("Le lancement de l'entretien est irréversible.\r\nContinuer?", "WELRATIX_Expert_Way", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) != MessageBoxResult.Yes)
            {
                return;
            }
            System.Windows.MessageBox.Show("Assurez vous d'avoir connecté correctement l'interface de diagnostic.\r\n\r\nAssurez vous d'avoir bien saisi les codes calages et antidémarrage.\r\n\r\nCliquez sur Oui pour démarrer l'entretien.", "WELRATIX_Expert_Way", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            // If the GIF is missing or unreadable, the empty catch ignores it and the run still
            // starts; the same image is set on both animated images.
            string gifPath = "pack://siteoforigin:,,,/Ressources/loading.gif";
            try
            {


                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(gifPath);
                image.EndInit();
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(gifImageTop, image);
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(gifImageBottom, image);
            }
            catch { }

            statusTextBox.Text = "Entretien en cours...";

            // The DoWorkEventHandler and RunWorkerCompletedEventHandler delegates each bind to the
            // on_Entretien overload whose second parameter fits. RunWorkerAsync returns at once,
            // and DoWork runs on a pool thread.
            this.worker_Entretien = new BackgroundWorker();
            this.worker_Entretien.DoWork +=new System.ComponentModel.DoWorkEventHandler( on_Entretien);
            worker_Entretien.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(on_Entretien);
            worker_Entretien.RunWorkerAsync();
        }
        /// <summary>
        /// Runs off the UI thread, so every label change goes through Dispatcher.Invoke. The result
        /// is not returned through e; it is left in Is_entretien_OK for the completion handler.
        /// </summary>
        private void on_Entretien(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Reply response;
            LabelSetter labelSetter = new LabelSetter(UIupdate);

            this.Dispatcher.Invoke(labelSetter, new object[] { messageLabel, "Consultation du reseau CAN et questionnement des calculateurs ..." });
            
            AppState.OpenInterface();

            try
            {
                // A new command is built on every run and stored in AppState in place of the
                // earlier one, so its parameter list holds only this run's @protocol.
                AppState.DbCommand = new SQLiteCommand();
                // SysNameISO/SysNameWELRATIX rows are taken only when baby_hawk_mode is 0 or NULL;
                // other actions are taken for the protocol regardless. The CAST makes the string
                // parameter compare as a number. ifnull gives '--' as pending_reasonP when
                // pending_reason is NULL.
                AppState.DbCommand.CommandText = "SELECT * , ifnull(pending_reason , '--') as pending_reasonP FROM utils_sum_up_tmp WHERE ((Action_Name ='SysNameISO' OR Action_Name ='SysNameWELRATIX') AND Protocol = CAST(@protocol AS NUMERIC) AND (baby_hawk_mode =0 OR baby_hawk_mode is NULL)) OR ((Action_Name <>'SysNameISO' AND Action_Name <>'SysNameWELRATIX') AND Protocol = CAST(@protocol AS NUMERIC))";
                AppState.DbCommand.Parameters.AddWithValue("@protocol", AppState.ProtocolNumber);

                try
                {
                    (AppState.DbReader).Close();
                }
                catch
                {

                }
                AppState.DbCommand.Connection = AppState.DbConnection;
                // If building or running the query throws, the catch only logs it, and the read
                // loop below works on whatever DbReader holds; an exception there is caught by the
                // outer handler, which clears both flags.
                AppState.DbReader = AppState.DbCommand.ExecuteReader();

                AppState.AppendLog("Requête SQLite réussie.", false);
            }
            catch (Exception ex)
            {
                AppState.AppendLog("Erreur lors de la requête SQLite.", false);
                AppState.AppendLog(ex.ToString(), false);
            }

            try
            {
                while ((AppState.DbReader).Read())
                {
                    // Counts attempts within one request loop; it starts at 0 for each row and is
                    // reset again before the fallback request.
                    int s_Retry = 0;
                    int ID = AppState.ReadIntField("ID");
                    string Calculateur = AppState.ReadStringField("Calculateur");
                    string Action_Can = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Action_Name_Can"));
                    string Action_Result = AppState.ReadStringField("Action_Result");
                    string Action_Uds = AppState.ReadStringField("Action_Name_Uds");
                    string Action_Kwp = AppState.ReadStringField("Action_Name_Kwp");
                    bool Action_Force = AppState.ReadBoolField("Action_Force");
                    bool calc_status = AppState.ReadBoolField("calc_status");
                    bool CaN_fail = AppState.ReadBoolField("CaN_fail");
                    bool DeepDiveDiag = AppState.ReadBoolField("DeepDiveDiag");

                    bool action_pending = AppState.ReadBoolField("action_pending");
                    AppState.AppendLog("\r\nTentative: 0", false);
                    AppState.AppendLog("ACTION ID N°" + ID.ToString() + " - " + Action_Kwp, true);
                    this.Dispatcher.Invoke(labelSetter, new object[] { messageLabel, "Questionnement du calduleur:\r\n" + ID.ToString() + " - " });

                    if (DeepDiveDiag)
                    {
                        AppState.AppendLog("Tentative de réveil du calculateur : " + Action_Uds, false);
                    }

                    // At least one attempt is always made. The loop repeats, for at most three
                    // attempts, only while there is no match, calc_status is true and CaN_fail is
                    // false; with calc_status false, a single attempt decides.
                    do
                    {
                        AppState.ResetInterface();
                        s_Retry++;
                        AppState.AppendLog("TENTATIVE SYS NAME: " + s_Retry.ToString() + " - " + Calculateur, true);
                        AppState.SendCommand(Calculateur.Trim());
                        AppState.ReadResponseFrame(out response, 1000u);
                        // An Action_Name_Can of "0" means the expected answer is derived from the
                        // request itself; for any other value, that column's text is looked for in
                        // the response.
                        if (Action_Can == "0")
                        {
                            string s_Hexa_Answer_WELRATIX = string.Empty;
                            try
                            {
                                string[] array = Calculateur.Split(new char[]
                                {
                                    ' '
                                }, StringSplitOptions.RemoveEmptyEntries);
                                // The expected answer is the request with its first byte raised by
                                // 64 (0x40). Example: "22 F1 90" splits into three tokens, 0x22 =
                                // 34, 34 + 64 = 98 = "62", giving "62 F1 90". An empty or non-hex
                                // first token throws, gets logged and leaves the expected answer
                                // empty.
                                int SID_answer_WELRATIX = int.Parse(array[0], System.Globalization.NumberStyles.HexNumber) + 64;
                                s_Hexa_Answer_WELRATIX = SID_answer_WELRATIX.ToString("X2") + " ";
                                for (int i = 1; i < array.Length; i++)
                                {
                                    s_Hexa_Answer_WELRATIX = s_Hexa_Answer_WELRATIX + array[i] + " ";
                                }
                                s_Hexa_Answer_WELRATIX = s_Hexa_Answer_WELRATIX.Trim();
                            }
                            catch
                            {
                                AppState.AppendLog("Erreur dans la requête WELRATIX format Hexa", false);
                            }
                            // Substring match anywhere in the response text; a request that could
                            // not be parsed has no expected answer and matches nothing.
                            Is_reponse = s_Hexa_Answer_WELRATIX != string.Empty && response.text.Contains(s_Hexa_Answer_WELRATIX);
                        }
                        else
                        {
                            Is_reponse = response.text.Contains(Action_Can);
                        }
                        AppState.AppendLog("calc_status = " + Is_reponse.ToString() + " - " + response.text, true);
                    }
                    while (!Is_reponse & s_Retry < 3 & calc_status & !(CaN_fail));
                    // The fallback applies only to the exact requests "22 80 00" and "1A 80 00"
                    // when they got no match. The other request is sent, and its first byte plus
                    // 0x40 is looked for: 0x1A gives "5A" and 0x22 gives "62". These retries
                    // ignore calc_status and CaN_fail and stop at a match or after three attempts.
                    if (!Is_reponse & (string.Compare(Calculateur, "22 80 00") == 0 | string.Compare(Calculateur, "1A 80 00") == 0))
                    {
                        string s_Replace_Req = string.Empty;
                        string s_Replace_Answer = string.Empty;
                        if (Calculateur == "22 80 00")
                        {
                            s_Replace_Req = "1A 80 00";
                            s_Replace_Answer = "5A";
                        }
                        else if (Calculateur == "1A 80 00")
                        {
                            s_Replace_Req = "22 80 00";
                            s_Replace_Answer = "62";
                        }
                        s_Retry = 0;
                        do
                        {
                            AppState.ResetInterface();
                            s_Retry++;
                            AppState.AppendLog("TENTATIVE: " + s_Retry.ToString() + " - " + s_Replace_Req, true);
                            AppState.SendCommand(s_Replace_Req.Trim());
                            AppState.ReadResponseFrame(out response, 1000u);
                            Is_reponse = response.text.Contains(s_Replace_Answer);
                            AppState.AppendLog("calc_status = " + Is_reponse.ToString() + " - " + response.text, true);
                        }
                        while (!Is_reponse & s_Retry < 3);
                    }
                    // A row with Action_Force set that still has no match stops the run: the
                    // reader is closed, the flag is set false, and the return skips the final
                    // copy, so the completion handler reports failure.
                    if (!Is_reponse & Action_Force)
                    {
                        AppState.AppendLog("Action avec DeepDive ou sans connexion au  réseau CAN avant : ARRET.", false);
                        AppState.AppendLog("Echec de l'entretien ou sous diagnostic incomplet.", false);
                        AppState.AppendLog("Action avec DeepDive ou sans connexion au  réseau CAN avant : ARRET.", false);
                        (AppState.DbReader).Close();
                        Is_entretien_OK = false;
                        return;
                    }
                    // A pending row passes the response to SysName only when its Action_Result is
                    // exactly "action_ok". The response used is the last one read, from whichever
                    // loop ran last.
                    if (action_pending)
                    {
                        AppState.AppendLog("Réveil du calculateur ID " + Action_Result, false);
                        if (Action_Result == "action_ok")
                        {
                            SysName(response.text);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppState.AppendLog("\r\n" + "Erreur lors de la lecture des mises à jour." + "\r\nRaison : ", false);
                AppState.AppendLog(ex.ToString(), false);
                Is_entretien_OK = false;
                Is_reponse = false;
            }
            // Only the last row decides the outcome; earlier rows without a match do not count.
            // With no rows, Is_reponse keeps its previous value: false after page load, or the last
            // run's result when Start is pressed again.
            Is_entretien_OK = Is_reponse;
            // On the normal path the reader is closed here; a failure to close is logged and does
            // not change the outcome already set.
            try
            {
                (AppState.DbReader).Close();
            }
            catch (Exception ex)
            {
                AppState.AppendLog("\r\n" + "Erreur lors de la fermeture de la requête." + "\r\nRaison : ", false);
                AppState.AppendLog(ex.ToString(), false);
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that called RunWorkerAsync, here the UI
        /// thread, so controls are set directly. The outcome comes only from Is_entretien_OK, and a
        /// failed GIF swap is ignored just as at start.
        /// </summary>
        private void on_Entretien(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Each run adds one ReportItem labelled "SysName" to the shared AppState.Reports,
            // holding a single OK or failure string.
            ReportItem ri = new ReportItem();
            ri.SetLabel("SysName");
            ri.SetItems(new List<object>());
            messageLabel.Content = "Entretien terminé !";
           string gifPath = "pack://siteoforigin:,,,/Ressources/Frank.gif";
            try
            {


                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(gifPath);
                image.EndInit();
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(gifImageTop, image);
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(gifImageBottom, image);
            }
            catch { }
      
            if (Is_entretien_OK)
            {
                ri.GetItems().Add("Entretien OK !");
                urlimgEntretien = new Uri("pack://siteoforigin:,,,/Ressources/statusok.png");
                imgEntretien = new BitmapImage(urlimgEntretien);
                staticImage.Source = imgEntretien;
                statusTextBox.Text = "Entretien OK !";
            }
            else
            {
                urlimgEntretien = new Uri("pack://siteoforigin:,,,/Ressources/statusnotok.png");
                imgEntretien = new BitmapImage(urlimgEntretien);
                staticImage.Source = imgEntretien;
                statusTextBox.Text = "Entretien échoué !";
                ri.GetItems().Add("Entretien échoué !");
            }

            AppState.Reports.GetItems().Add(ri);
        }

   
        /// <summary>
        /// The control must be a Label: the as cast gives null for any other type, and setting
        /// Content on it then throws.
        /// </summary>
        private void UIupdate(System.Windows.Controls.Control label, string value)
        {
            (label as System.Windows.Controls.Label).Content = value;
        }

        /// <summary>
        /// Drops the first two space-separated tokens and joins the rest with no separator.
        /// Example: "62 F1 90 41 42" gives "904142". A response with two tokens or fewer logs an
        /// empty value.
        /// </summary>
        private void SysName(string Response_SysName)
        {
            string[] hexValuesSplit = Response_SysName.Split(' ');
            string newResponse_SysName = string.Empty;
            for (int i = 2; i < hexValuesSplit.Length; i++)
            {
                newResponse_SysName += hexValuesSplit[i];
            }
            AppState.AppendLog("\r\n\r\n", false);
            AppState.AppendLog("Votre Ds est : " + newResponse_SysName, true);
            AppState.AppendLog("\r\n\r\n", false);
        }
   

        /// <summary>
        /// Ticking the confirmation box enables Start and writes a fixed text into the status box.
        /// </summary>
        private void Checked_Event(object sender, RoutedEventArgs e)
        {

            statusTextBox.Text = "1234567890ABCD";
            startButton.IsEnabled = true;
        }

        /// <summary>
        /// Reverses Checked_Event by disabling Start; the click handler still tests IsChecked on
        /// its own.
        /// </summary>
        private void Unchecked_Event(object sender, RoutedEventArgs e)
        {

            statusTextBox.Text = "0123456789ABCD";
            startButton.IsEnabled = false;
        }

        /// <summary>
        /// GoBack throws when the back stack is empty, which is the case after a load with _purge_historique
        /// true. A new Selection_ECU is then shown instead.
        /// </summary>
        private void OnClick_Retour(object sender, RoutedEventArgs e)
        {
            // Errors on close are ignored so that navigation always goes ahead; Page_Loaded opens
            // the connection again when an Entretien page loads.
            try
            {
                AppState.DbConnection.Close();
            }
            catch
            {

            }
            try
            {
                NavigationService.GoBack();
            }
            catch
            {
                Selection_ECU selection_ECU = new Selection_ECU(true);
                this.NavigationService.Navigate(selection_ECU);
            }
        }
    }
}
