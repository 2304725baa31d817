/*
 * A WPF page reads the BSI's fault codes over the interface in AppState, lists them with their
 * details, and can clear them. On load it reads the unit's name and its command strings, each with
 * its expected answer (sid), from the database. It then starts bg_read on a worker, which sends
 * each command up to five times until the answer contains its sid, and parses the fault read with
 * format_dtc_read_ok. The worker fills rccm_ok, int_dtc_count and bsi_dtc, and
 * bg_read_RunWorkerCompleted reads them on the UI thread once the worker has ended. The finish
 * button runs bg_clear, which sends the clear and stop commands and then resets the display to no
 * faults when the stop answer matched.
 */
namespace TELDETRO
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using WpfAnimatedGif;
    using resx = TELDETRO.Properties.Settings;
    /// <summary>
    /// Logique d'interaction pour dtc_Bsi.xaml
    /// </summary>
    public sealed partial class dtc_Bsi : Page
    {
        /// <summary>
        /// When true, Page_Loaded empties the navigation back stack, so the back button falls into
        /// its catch and opens a new Selection_ECU page.
        /// </summary>
        private bool clearHistory = false;

        /// <summary>
        /// The flag is only stored here; Page_Loaded, which runs after construction, acts on it.
        /// </summary>
        public dtc_Bsi(bool clearHistory)
        {
            this.InitializeComponent();
            this.clearHistory = clearHistory;
        }

        BitmapImage bmp;
        Uri myImageUri;

        System.ComponentModel.BackgroundWorker bg_read;
        System.ComponentModel.BackgroundWorker bg_clear;
        /// <summary>
        /// Shared success flag: each retry loop sets it to whether the last answer contained the
        /// expected sid, and both completion handlers read it on the UI thread.
        /// </summary>
        bool rccm_ok;
        /// <summary>
        /// Outcome of the DTC read loop, saved before the later loops overwrite rccm_ok and copied
        /// back into rccm_ok at the end of bg_read_DoWork.
        /// </summary>
        bool dtc_ok;
        /// <summary>
        /// Set by format_dtc_read_ok, first to the cleaned answer and then to the text after the
        /// "7F" header.
        /// </summary>
        string dtc_values;
        /// <summary>
        /// Receives bool_isComplete from format_dtc_read_ok: true when the count byte is zero or
        /// equals the number of decoded entries.
        /// </summary>
        bool defautPresent;
        /// <summary>
        /// Number of decoded fault entries; 0 both when none are declared and when
        /// format_dtc_read_ok fails, so both cases show the no-fault item.
        /// </summary>
        int int_dtc_count;
        /// <summary>
        /// Null until the first parse in bg_read_DoWork.
        /// </summary>
        List<Record> bsi_dtc;
        /// <summary>
        /// Index last selected in LB_DTC, used to index bsi_dtc through FillTextBoxes.
        /// </summary>
        int int_ListBox_index = 0;

        // The BSI's name and its commands with the answer (sid) each expects, read on load.
        string ecu_name, ecu_description, cmd_result;
        /// <summary>
        /// Id read from the ECU row and appended to the second query to select the command row.
        /// </summary>
        int evcs_cp00_cq_get_evcs_id;
        string cmd_name, cmd_sid, qh, qh_sid;
        string ex_c800_clear, ex_c902_stop, ex_c902_stop_sid, ex_c800_query34_36, ex_c800_query34_36_sid;
        string ex_c800_read, ex_c800_read_sid, ex_c900_write, ex_c900_write_sid;
        string ex_c800_query30, ex_c800_query30_sid, ex_c901_set, ex_c901_set_sid;
        string ex_c903_session, ex_c903_session_sid;

        /// <summary>
        /// Lets the workers update a label through Dispatcher.Invoke, which runs the update on the
        /// UI thread and waits for it to finish.
        /// </summary>
        delegate void dg_ControlTool_Update(System.Windows.Controls.Control lbl, string str);

        /// <summary>
        /// Stays disabled from the click until the clear worker completes, or is enabled again at
        /// once if the user answers No.
        /// </summary>
        private void button_Terminer_Click(object sender, RoutedEventArgs e)
        {
            // Disabled while the prompt is shown; enabled again on "No", or by
            // bg_clear_RunWorkerCompleted after the stop sequence.
            button_Terminer.IsEnabled = false;
            // The clear only starts on Yes.
            MessageBoxResult messageBoxResult = MessageBox.Show(resx.Default.panneIntructions2, resx.Default.appName, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                // MessageBox.Show blocks, so the clear worker starts only after the user closes
                // this second message.
                MessageBox.Show(resx.Default.panneDebrancherInterface, resx.Default.appName, MessageBoxButton.OK, MessageBoxImage.Asterisk);

                // A new worker is built on each confirmed click, with handlers attached before
                // RunWorkerAsync.
                bg_clear = new System.ComponentModel.BackgroundWorker();
                bg_clear.DoWork += new System.ComponentModel.DoWorkEventHandler(bg_clear_DoWork);
                bg_clear.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bg_clear_RunWorkerCompleted);
                bg_clear.RunWorkerAsync();
            }
            else
            {
                button_Terminer.IsEnabled = true;
            }
        }

        /// <summary>
        /// Returns to the previous page when there is one.
        /// </summary>
        private void button_Retour_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // GoBack throws when there is no back entry, which is always so after Page_Loaded
                // has emptied the stack.
                NavigationService.GoBack();
            }
            catch
            {                
                // Fallback when GoBack fails: a new selection page, given true as its own
                // argument.
                Selection_ECU nextPage = new Selection_ECU(true);
                NavigationService.Navigate(nextPage);                
            }       
        }

        /// <summary>
        /// Also fires when LB_DTC.Items.Clear removes a selection, with SelectedIndex -1;
        /// FillTextBoxes then shows the unknown text.
        /// </summary>
        private void LB_DTC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int_ListBox_index = LB_DTC.SelectedIndex;
            FillTextBoxes(int_ListBox_index);
        }

        /// <summary>
        /// Runs the whole sequence: history cleanup, the two database reads that fill the command
        /// fields, then the read worker, which depends on those fields.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // RemoveBackEntry returns null once nothing is left, so the loop below removes every
            // back entry.
            if (clearHistory)
            {
                while (NavigationService.RemoveBackEntry() != null) ;
            }

            AppState.AppendLog("========================================", false);
            AppState.AppendLog("Page DTC BSI", false);
            AppState.AppendLog("========================================", false);

            // ECU name
            AppState.DbCommand.CommandText = sql_command.reqsql_dtc_read_description_from_ecu_table + AppState.SelectedEcuId.ToString();
            // The query text is followed by the selected ECU id; only the first row is read, and
            // its evcs_cp00_cq_get_evcs_id picks the command row below.
            AppState.DbReader = AppState.DbCommand.ExecuteReader();
            AppState.DbReader.Read();
            ecu_name = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("name"));
            ecu_description = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("description"));
            evcs_cp00_cq_get_evcs_id = AppState.DbReader.GetInt32(AppState.DbReader.GetOrdinal("evcs_cp00_cq_get_evcs_id"));
            // The reader is closed before the command runs the next one.
            AppState.DbReader.Close();

            // Parameters read per cmd_id
            AppState.DbCommand.CommandText = sql_command.reqsql_dtc_read_cmd_from_cmd_table + evcs_cp00_cq_get_evcs_id.ToString();
            // Reuses the same command object, which is why the first reader was closed before this
            // call.
            AppState.DbReader = AppState.DbCommand.ExecuteReader();
            // Only the first returned row is used; each column read below fills one command or sid
            // field.
            AppState.DbReader.Read();
            // Read RCCM Params
            cmd_name = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("name"));
            cmd_sid = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("sid"));
            // Read DTC Description Params
            qh = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("qh"));
            qh_sid = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("qh_sid"));
            // Read clear Params
            ex_c800_clear = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c800_clear"));
            // Read stop Params
            ex_c902_stop = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c902_stop"));
            ex_c902_stop_sid = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c902_stop_sid"));
            // Read STAR Params
            ex_c800_query34_36 = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c800_query34_36"));
            ex_c800_query34_36_sid = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c800_query34_36_sid"));
            // Read DTC Params
            ex_c800_read = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c800_read"));
            ex_c800_read_sid = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c800_read_sid"));
            // SID before scan
            ex_c900_write = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c900_write"));
            ex_c900_write_sid = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c900_write_sid"));
            // Read query Params
            ex_c800_query30 = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c800_query30"));
            ex_c800_query30_sid = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c800_query30_sid"));
            // SID after scan
            ex_c901_set = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c901_set"));
            ex_c901_set_sid = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c901_set_sid"));
            // Read session Params
            ex_c903_session = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c903_session"));
            ex_c903_session_sid = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ex_c903_session_sid"));

            // Closed before the worker starts, since the shared DbCommand and DbReader live in
            // AppState.
            AppState.DbReader.Close();

            // Indicate that RCCM is ok
            rccm_ok = false;

            // bg_read_DoWork uses the command strings read above, so the worker is only started
            // after both readers have been consumed.
            bg_read = new System.ComponentModel.BackgroundWorker();
            bg_read.DoWork += new System.ComponentModel.DoWorkEventHandler(bg_read_DoWork);
            bg_read.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bg_read_RunWorkerCompleted);
            // The CAN exchange runs on a worker, and bg_read_RunWorkerCompleted reads its
            // results on the UI thread.
            bg_read.RunWorkerAsync();
        }

        /// <summary>
        /// Sends five phases in a fixed order, each as a retry loop: qh, the DTC read, qh again,
        /// ex_c900_write, then ex_c901_set. Only the DTC read sets the result shown by the
        /// completion handler.
        /// </summary>
        private void bg_read_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Reply resultcmdInBytes;
            Object Control = label_StatusBar;
            // Every status update below goes through this delegate with label_StatusBar as the
            // target.
            dg_ControlTool_Update delUpdate = new dg_ControlTool_Update(LabelControlUpdate);
            this.Dispatcher.Invoke(
                delUpdate,
                new object[] { Control, resx.Default.panneRapidVerificationStart });

            //Authentify
            AppState.OpenInterface();
            AppState.AppendLog(ecu_name + " " + ecu_description, true);

            int count = 0;

            this.Dispatcher.Invoke(
                delUpdate,
                new object[] { Control, resx.Default.panneRapidVerificationAuth });
            
            count = 0;
            // Retry pattern used by every loop here: reset the interface, send, read, and test
            // whether the answer text contains the sid anywhere; it makes one to five tries and
            // stops at the first match.
            do
            {
                AppState.ResetInterface();
                count++;
                AppState.SendCommand(qh);
                AppState.AppendLog("P3_B  ReqDTC essai " + count.ToString() + " : " + qh, true);
                resultcmdInBytes = AppState.ReadResponse(false);
                rccm_ok = resultcmdInBytes.text.Contains(qh_sid);

                AppState.AppendLog("R3  REP=" + rccm_ok.ToString() + " : " + resultcmdInBytes.text, true);

            } while (!rccm_ok & count < 5);

            this.Dispatcher.Invoke(
               delUpdate,
               new object[] { Control, resx.Default.panneRapidVerificationDTC });

            count = 0;
            do
            {
                AppState.ResetInterface();
                count++;
                AppState.SendCommand(ex_c800_read);
                AppState.AppendLog("P3_B  ReqDTC essai " + count.ToString() + " : " + ex_c800_read, true);
                // This loop reads the answer with ReadResponseFrame and a 1000u timeout instead of
                // ReadResponse.
                AppState.ReadResponseFrame(out resultcmdInBytes, 1000u);
                // A match anywhere in the answer counts, so the text may also hold other bytes
                // around the sid.
                rccm_ok = resultcmdInBytes.text.Contains(ex_c800_read_sid);
                AppState.AppendLog("R3  REP=" + rccm_ok.ToString() + " : " + resultcmdInBytes.text, true);

                if (rccm_ok)
                {
                    // keep the bytes after the answer header
                    cmd_result = string.Empty;
                    // Splits on single spaces and joins tokens from index 2 on without separators:
                    // "7F 02 12 34" logs "1234". The result only goes to the log.
                    string[] tab_str_bytes = resultcmdInBytes.text.Split(new char[] { ' ' });
                    for (int index = 2; index < tab_str_bytes.Length; index++)
                    {
                        cmd_result += tab_str_bytes[index];
                    }
                    AppState.AppendLog("----------------------------------------", true);
                    AppState.AppendLog("DTC : " + cmd_result, true);
                    AppState.AppendLog("----------------------------------------", true);
                }

            } while (!rccm_ok & count < 5);

            // Parses the last answer even when all five tries failed; the return value is ignored,
            // and the three out values replace the fields every time.
            format_dtc_read_ok(resultcmdInBytes.text, out defautPresent, out int_dtc_count, out bsi_dtc);
            // Keeps the DTC read outcome before the later loops reuse rccm_ok.
            dtc_ok = rccm_ok;

            if (rccm_ok)
            {
                // count is the number of tries used, between 1 and 5.
                this.Dispatcher.Invoke(
                    delUpdate,
                    new object[] { Control, "Lecture des DTC reussie, essais : " + count.ToString() });
            }
            else
            {
                this.Dispatcher.Invoke(
                    delUpdate,
                    new object[] { Control, "Lecture des DTC en echec, essais : " + count.ToString() });
            }

            this.Dispatcher.Invoke(
                delUpdate,
                new object[] { Control, resx.Default.panneRapidVerificationSupDef });

            // Same request as the first loop, repeated after the DTC read; its outcome only
            // reaches the log.
            count = 0;
            do
            {
                AppState.ResetInterface();
                count++;
                AppState.SendCommand(qh);
                AppState.AppendLog("P3_B  ReqDTC essai " + count.ToString() + " : " + qh, true);
                resultcmdInBytes = AppState.ReadResponse(false);
                rccm_ok = resultcmdInBytes.text.Contains(qh_sid);
                AppState.AppendLog("R3  REP=" + rccm_ok.ToString() + " : " + resultcmdInBytes.text, true);

            } while (!rccm_ok & count < 5);

            count = 0;
            this.Dispatcher.Invoke(
                delUpdate,
                new object[] { Control, "Lecture de l'etat des defauts..." });

            // Wait for param before scan
            do
            {
                AppState.ResetInterface();
                count++;
                AppState.SendCommand(ex_c900_write);
                AppState.AppendLog("P3_F  Param ECU essai " + count.ToString() + " : " + ex_c900_write, true);
                // Read with ReadResponseFrame and a 1000u timeout, like the DTC read loop.
                AppState.ReadResponseFrame(out resultcmdInBytes, 1000u);
                rccm_ok = resultcmdInBytes.text.Contains(ex_c900_write_sid);
                AppState.AppendLog("R3  REP=" + rccm_ok.ToString() + " : " + resultcmdInBytes.text, true);

                if (rccm_ok)
                {
                    AppState.AppendLog("----------------------------------------", false);
                    AppState.AppendLog("Etat DTC : " + resultcmdInBytes.text, false);
                    AppState.AppendLog("----------------------------------------", false);
                }

            } while (!rccm_ok & count < 5);


            this.Dispatcher.Invoke(
                delUpdate,
                new object[] { Control, "Fin de la lecture des defauts..." });
            
            // Wait for param after scan
            count = 0;
            do
            {
                AppState.ResetInterface();
                count++;
                AppState.SendCommand(ex_c901_set);
                AppState.AppendLog("P3_G  Param ECU essai " + count.ToString() + " : " + ex_c901_set, true);
                // Last phase; its rccm_ok value is replaced on the next line, so a failure here
                // only shows in the log.
                resultcmdInBytes = AppState.ReadResponse(false);
                rccm_ok = resultcmdInBytes.text.Contains(ex_c901_set_sid);
                AppState.AppendLog("R3  REP=" + rccm_ok.ToString() + " : " + resultcmdInBytes.text, true);

            } while (!rccm_ok & count < 5);      

            // The completion handler reads rccm_ok, so it is set back to the outcome of the
            // DTC read; the later loops only affect the log.
            rccm_ok = dtc_ok;
        }

        /// <summary>
        /// Runs on the UI thread after bg_read_DoWork has ended, so the fields it filled can be
        /// read here without locking.
        /// </summary>
        private void bg_read_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // A worker that threw did not finish the read: it is shown as a failed one.
            if (e.Error != null)
            {
                AppState.AppendLog(e.Error.ToString(), true);
                rccm_ok = false;
            }
            // Builds a relative path from a setting, e.g. an id "load" gives
            // "Data/images/load.gif".
            string imgPath = "Data/images/" + resx.Default.loadImageId + ".gif";
            BitmapImage bitmap;
            // Any exception while loading or attaching the animation is swallowed, so the results
            // below are still shown.
            try
            {
                bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(imgPath, UriKind.Relative);
                bitmap.EndInit();
                ImageBehavior.SetAnimatedSource(loadImageId, bitmap);
            }
            catch { }

            // Clearing the items also clears the selection, which raises LB_DTC_SelectionChanged
            // with index -1.
            LB_DTC.Items.Clear();
            TextBox_ListeDTC.Text = string.Empty;

            button_Retour.IsEnabled = true;
            button_Terminer.IsEnabled = true;

            // rccm_ok here is the outcome of the DTC read, restored at the end of
            // bg_read_DoWork (false when the worker threw).
            if (rccm_ok)
            {
                //Authentify OK
                button_Terminer.IsEnabled = true;

                // Id Rcd
                myImageUri = new Uri("pack://application:,,,/Data/Images/flash_bon.png");
                bmp = new BitmapImage(myImageUri);
                Button_ImageRapideId.Source = bmp;
                // Shows the decoded entry count, not the count byte declared in the answer.
                label_IdRcd.Text = int_dtc_count.ToString();

                // Rcd Valide
                if (int_dtc_count > 0)
                {
                    myImageUri = new Uri("pack://application:,,,/Data/Images/stop_defauts.png");
                    bmp = new BitmapImage(myImageUri);
                    Button_ImageRapideValid.Source = bmp;
                    label_RapideValid.Content = resx.Default.panneRapideBsiDefInd;
                }
                else
                {
                    myImageUri = new Uri("pack://application:,,,/Data/Images/flash_bon.png");
                    bmp = new BitmapImage(myImageUri);
                    Button_ImageRapideValid.Source = bmp;
                    label_RapideValid.Content = resx.Default.panneRapideBsiNoDef;
                }

                label_StatusBar.Content = resx.Default.panneAutoOk;

                // A zero count comes either from an answer declaring no faults or from a failed
                // parse; the placeholder Record in bsi_dtc is not listed in either case.
                if (int_dtc_count == 0)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Content = resx.Default.nodefoundbsidtc;
                    LB_DTC.Items.Add(item);
                    TextBox_ListeDTC.Text = resx.Default.txt_NotDtcFound;
                }
                else
                {
                    // all dtc confirmed ?
                    bool bool_AllDtcFound = true;

                    // Items are added in the same order as bsi_dtc, so a list index is also a
                    // bsi_dtc index for FillTextBoxes.
                    foreach (Record defaut in bsi_dtc)
                    {
                        ListBoxItem item = new ListBoxItem();
                        item.Content = defaut.Title + " (" + defaut.Prefix + ")";
                        LB_DTC.Items.Add(item);

                        bool_AllDtcFound &= defaut.Found;
                    }

                    // Selecting index 0 raises SelectionChanged, and the FillTextBoxes call below
                    // sets TextBox_ListeDTC.Text again, to the Description, replacing the Title
                    // set next.
                    LB_DTC.SelectedIndex = 0;
                    TextBox_ListeDTC.Text = bsi_dtc[0].Title;
                    int_ListBox_index = 0;
                    FillTextBoxes(int_ListBox_index);

                    if (!bool_AllDtcFound)
                    {
                        // Asked only when at least one listed record has Found false.
                        MessageBoxResult messageBoxResult = MessageBox.Show(resx.Default.panneRapidVerificationDTCAlertMsg, resx.Default.appName, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                        if (messageBoxResult == MessageBoxResult.Yes)
                        {
                            // new Uri(string) needs an absolute URI, so this setting must hold
                            // one, with the fault list appended to it.
                            string strNextPage = resx.Default.panneUrlEffacerCDMT;

                            foreach (Record defaut in bsi_dtc)
                            {
                                if (defaut.Found == false)
                                {
                                    // Each unconfirmed fault adds "Title;Prefix&", so two
                                    // faults give "...A;1234&B;5678&" with a trailing '&'.
                                    strNextPage += defaut.Title + ";" + defaut.Prefix + "&";
                                }
                            }
                            NavigationService.Navigate(new System.Uri(strNextPage));
                        }
                    }
                }
            }
            else
            {
                // Shown when the DTC read loop never matched its sid or the worker threw.
                label_StatusBar.Content = resx.Default.panneRapideBsiNotCompatibles;

                myImageUri = new Uri("pack://application:,,,/Data/Images/prendre_controle.png");
                bmp = new BitmapImage(myImageUri);
                Button_ImageRapideId.Source = bmp;

                LB_DTC.Items.Clear();
                ListBoxItem item1 = new ListBoxItem();
                item1.Content = resx.Default.panneRapideBsiNotCompatibles;
                LB_DTC.Items.Add(item1);                
                TextBox_ListeDTC.Text = resx.Default.panneRapideBsiNotCompatibles;
            }
        }

        /// <summary>
        /// Casts with as, so the target must be a Label; every call in this page passes
        /// label_StatusBar.
        /// </summary>
        private void LabelControlUpdate(System.Windows.Controls.Control ctrlLabel, String LabelText)
        {
            System.Windows.Controls.Label lbl;
            lbl = ctrlLabel as System.Windows.Controls.Label;
            lbl.Content = LabelText;
        }

        /// <summary>
        /// Parses the DTC read answer as "7F", then a declared count byte, then two-byte fault
        /// codes. Returns false only on the early error paths.
        /// </summary>
        private bool format_dtc_read_ok(string str, out bool bool_isComplete, out int int_dtc_count, out List<Record> liste_dtc)
        {
            // Every out value is set before any return, as C# requires for out parameters on each
            // path.
            bool_isComplete = false;
            int_dtc_count = 0;
            liste_dtc = new List<Record>();
            liste_dtc.Clear();

            // Example: "7F 01 12 34\r>" becomes "7F 01 12 34" after the replaces and Trim.
            str = str.Replace('\r', ' ');
            str = str.Replace('>', ' ');

            str = str.Trim();

            dtc_values = str;

            // An empty answer, for instance after a timeout, gives one placeholder Record with the
            // resx message and a count of 0.
            if (str == string.Empty)
            {
                bool_isComplete = false;
                int_dtc_count = 0;
                liste_dtc.Add(new Record(resx.Default.panneDefautRetourColon));
                return false;
            }

            // if len < 5 => error
            const int int_Header_Size = 5;
            // "7F 00" is five characters, the shortest text with the header and a count byte; a
            // shorter answer yields an empty Record.
            if (str.Length < int_Header_Size)
            {
                bool_isComplete = false;
                int_dtc_count = 0;
                liste_dtc.Add(new Record());
                return false;
            }

            // is request cmd really accepted (= starts by the expected answer header)
            string cmd_ok_head = str.Substring(0, 2);
            // Ordinal, case-sensitive compare: an answer starting with "7f" is rejected.
            string cmd_expected_head = "7F";

            if (cmd_ok_head != cmd_expected_head)
            {
                bool_isComplete = false;
                int_dtc_count = 0;
                liste_dtc.Add(new Record(resx.Default.panneDefautRetourColon));
                return false;
            }

            string[] tab_str_dtc_hex;
            byte[] tab_byteDTC;
            int int_byte_index;

            // convert strings to bytes
            try
            {
                // strip the header
                dtc_values = str.Remove(0, 2);

                dtc_values = dtc_values.Trim();

                // split each byte
                StringSplitOptions option = StringSplitOptions.RemoveEmptyEntries;
                char[] splitParams = { ' ' };
                // After the length check and Trim, at least one non-space character follows the
                // header, so the split gives at least one token and index 0 below exists.
                tab_str_dtc_hex = dtc_values.Split(splitParams, option);

                // declare array of raw DTC
                int_byte_index = 0;
                tab_byteDTC = new byte[tab_str_dtc_hex.Length];

                foreach (string str_byteDTC_str in tab_str_dtc_hex)
                {
                    // Any conversion exception jumps to the catch, which discards all bytes parsed
                    // so far.
                    tab_byteDTC[int_byte_index] = (byte)AppState.ParseHexByte(str_byteDTC_str);
                    int_byte_index++;
                }
            }
            catch
            {
                bool_isComplete = false;
                int_dtc_count = 0;
                liste_dtc.Add(new Record(resx.Default.panneDefautRetourColon));
                return false;
            }

            // decode DTC
           
            byte value = tab_byteDTC[0];

            // The first byte is the declared count; when it is zero the function returns at once,
            // and any bytes after it are not read.
            if (value == 0)
            {
                // no DTC
                bool_isComplete = true;
                int_dtc_count = 0;
                liste_dtc.Add(new Record(resx.Default.nodefoundbsidtc));
                return true;
            }
            else
            {
                // Example: "7F 02 12 34 00 00 56 78" gives pairs (12,34), (00,00) and (56,78); the
                // zero pair is skipped, two entries remain, and the count matches.
                int_byte_index = 1;

                // An odd trailing byte is left out: in "7F 01 12 34 56" the loop stops before 56.
                while ((int_byte_index + 1) < tab_byteDTC.Length)
                {
                    byte dtc_byte_0 = tab_byteDTC[int_byte_index];
                    byte dtc_byte_1 = tab_byteDTC[int_byte_index + 1];
                    // Only a pair where both bytes are zero is skipped; "00 12" is still recorded.
                    if (dtc_byte_0 == 0 & dtc_byte_1 == 0)
                    {
                        // empty slot
                        int_byte_index += 2;

                        continue;
                    }

                    // The third constructor argument is always 0 here.
                    liste_dtc.Add(new Record(dtc_byte_0, dtc_byte_1, 0));
                    int_byte_index += 2;
                }

                // A declared count that differs from the decoded entries still returns true with
                // the decoded count; only bool_isComplete turns false. Example: "7F 03 12 34 00 00"
                // decodes one entry against a declared 3, giving false and a count of 1.
                if (liste_dtc.Count == value)
                {
                    bool_isComplete = true;
                    int_dtc_count = liste_dtc.Count;
                    return true;
                }
                else
                {
                    bool_isComplete = false;
                    int_dtc_count = liste_dtc.Count;
                    return true;
                }
            }
        }

        /// <summary>
        /// Shows one record's details; an index of -1, a null bsi_dtc before the first parse, or an
        /// index beyond the list all end in the catch, which shows the unknown text.
        /// </summary>
        private void FillTextBoxes(int index)
        {
            try
            {
                TextBox_ListeDTC.Text = bsi_dtc[index].Description;
                text_state.Text = bsi_dtc[index].Kind;
                text_occurence.Text = bsi_dtc[index].Subtitle;
            }catch{
                TextBox_ListeDTC.Text = resx.Default.unknown;
                text_state.Text = resx.Default.unknown;
                text_occurence.Text = resx.Default.unknown;
            }
        }

        /// <summary>
        /// Sends the clear command once, then the stop command with the same five-try pattern as
        /// the read. It reuses the rccm_ok
        /// field, which bg_clear_RunWorkerCompleted then reads.
        /// </summary>
        private void bg_clear_DoWork(object sender, DoWorkEventArgs e)
        {
            // Status updates reach label_StatusBar through Dispatcher.Invoke, like in
            // bg_read_DoWork.
            dg_ControlTool_Update delUpdate = new dg_ControlTool_Update(LabelControlUpdate);
            int count = 0;

            this.Dispatcher.Invoke(
                    delUpdate,
                    new object[] { label_StatusBar, resx.Default.panneRefreshStart });

            AppState.ResetInterface();
            AppState.SendCommand(ex_c800_clear);
            // The clear answer is read inside the log call and only logged; its content does not
            // affect rccm_ok.
            AppState.AppendLog("P3_C  Effacement : " + ex_c800_clear + " : " + AppState.ReadResponse(false).text, true);
            count = 0;
            do
            {
                AppState.ResetInterface();
                count++;
                AppState.SendCommand(ex_c902_stop);
                AppState.AppendLog("P3_H  Fin session essai " + count.ToString() + " : " + ex_c902_stop, true);
                var defaut = AppState.ReadResponse(false);
                // The stop answer alone decides rccm_ok and so what bg_clear_RunWorkerCompleted
                // shows.
                rccm_ok = defaut.text.Contains(ex_c902_stop_sid);
                AppState.AppendLog("R3  REP=" + rccm_ok.ToString() + " : " + defaut.text, true);

            } while (!rccm_ok & count < 5);

            this.Dispatcher.Invoke(
                    delUpdate,
                    new object[] { label_StatusBar, resx.Default.panneRefreshStop });
        }

        private void bg_clear_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Enabled again whatever the outcome, so the user can retry the clear and stop
            // sequence.
            button_Terminer.IsEnabled = true;

            // On a matched stop answer the display is reset to zero faults without reading the
            // unit again.
            if (rccm_ok)
            {
                // Id Rcd
                myImageUri = new Uri("pack://application:,,,/Data/Images/flash_bon.png");
                bmp = new BitmapImage(myImageUri);
                Button_ImageRapideId.Source = bmp;
                label_IdRcd.Text = "0";

                // Rcd Valide
                myImageUri = new Uri("pack://application:,,,/Data/Images/flash_bon.png");
                bmp = new BitmapImage(myImageUri);
                Button_ImageRapideValid.Source = bmp;
                label_RapideValid.Content = resx.Default.panneRapideBsiNoDef;

                label_StatusBar.Content = resx.Default.panneRefreshCompleted;

                LB_DTC.Items.Clear();
                ListBoxItem item = new ListBoxItem();
                item.Content = resx.Default.nodefoundbsidtc;
                LB_DTC.Items.Add(item);
                TextBox_ListeDTC.Text = resx.Default.txt_NotDtcFound;
            }
            else
            {
                myImageUri = new Uri("pack://application:,,,/Data/Images/prendre_controle.png");
                bmp = new BitmapImage(myImageUri);
                Button_ImageRapideId.Source = bmp;

                // Only the identification image and the status text change; the fault list stays
                // as it was.
                label_StatusBar.Content = "Echec de la fermeture de session";
            }
        }
    }
}
