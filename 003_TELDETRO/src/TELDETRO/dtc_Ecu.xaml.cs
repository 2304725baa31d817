/*
 * Shows a page that reads diagnostic trouble codes from one ECU and can clear them. On load it
 * reads the ECU row and its protocol row through the shared AppState database command, keeps each
 * request and its expected reply as a string field, and then starts a BackgroundWorker that
 * depends on those fields. Each worker step resends a command up to five times until the reply
 * contains the expected text, and it updates the status label through the dispatcher. The
 * completed handler runs on the UI thread and reads the shared isOk, errorCount and faultCodes
 * fields to fill the code list and the detail boxes. Clearing follows the same worker pattern and
 * starts from the clear button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace TELDETRO
{
    public sealed partial class dtc_Ecu : Page
    {
        /// <summary>
        /// Reused by every handler that swaps an icon, together with uri below; each swap builds a
        /// new image from a pack URI.
        /// </summary>
        BitmapImage bitmap;
        Uri uri;
        BackgroundWorker readWorker;
        BackgroundWorker clearWorker;
        /// <summary>
        /// Shared between each worker and its completed handler: the worker writes the outcome of
        /// its deciding step, and the completed handler picks the success or timeout display from
        /// it.
        /// </summary>
        bool isOk = false;
        /// <summary>
        /// Last raw reply text. The retry loops overwrite it, and ParseFaultCodes later replaces it
        /// with the cleaned payload.
        /// </summary>
        string response;

        /// <summary>
        /// Written by ParseFaultCodes through its out parameter. It is true only when the number of
        /// parsed codes matches the count the ECU announced.
        /// </summary>
        bool status_received; //Flag indicating the ECU response received
        /// <summary>
        /// Equals faultCodes.Count after a parse that reached the triplet loop, and 0 for every
        /// error or empty case.
        /// </summary>
        int errorCount; //Number of errors
        List<Record> faultCodes;

        /// <summary>
        /// Position of the selected code in faultCodes, kept in step with
        /// lb_codemotor.SelectedIndex.
        /// </summary>
        int index;

        // Requests and expected answers of the ECU, read from ees_ecus and protocols on load.
        string protocole, id_reception;
        /// <summary>
        /// Holds the key used to look up the protocols row in Page_Loaded.
        /// </summary>
        int id_ecu;
        string diag_initialisation, diag_initialisation_negative_response, security_initialisation, security_access, security_unlocked, security_identifier;
        string request_session_mode_hs, response_session_mode_hs, request_session_mode_no_fault, response_session_mode_no_fault, no_fault_response;
        string diag_param_1, diag_param_2, command_clear_fault_hs, response_clear_fault_hs, command_step_2, response_step_2;
        string command_read_fault_hs, response_read_fault_hs;
        /// <summary>
        /// When true, Page_Loaded empties the navigation back stack, so goback falls through to
        /// building a new Selection_ECU page.
        /// </summary>
        private bool previousPage = false;

        /// <summary>
        /// Matches setLabelContent so that worker threads can hand label updates to the UI thread
        /// through Dispatcher.Invoke.
        /// </summary>
        private delegate void LabelDelegate(Control control, string text);

        public dtc_Ecu(bool previous)
        {
            InitializeComponent();
            previousPage = previous;
        }

        //On page loaded
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // RemoveBackEntry returns null once the journal is empty, so this loop removes every
            // back entry.
            if (previousPage) while (NavigationService.RemoveBackEntry() != null) ;
            AppState.AppendLog("------", false);
            AppState.AppendLog("Lecture de Défaut", false);
            AppState.AppendLog("------", false);
            // AppState.DbCommand is one shared command object, so its parameters are cleared
            // before and after each query to keep a stale parameter out of the next one.
            AppState.DbCommand.CommandText = "SELECT * FROM ees_ecus WHERE rowid = @ecu";
            AppState.DbCommand.Parameters.Clear();
            var ecuParameter = AppState.DbCommand.CreateParameter();
            ecuParameter.ParameterName = "@ecu";
            ecuParameter.Value = AppState.SelectedEcuId;
            AppState.DbCommand.Parameters.Add(ecuParameter);
            AppState.DbReader = AppState.DbCommand.ExecuteReader();
            // The result of Read is not checked, so the ECU row must exist for the column reads
            // below to succeed.
            AppState.DbReader.Read();
            protocole = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("protocole"));
            id_reception = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("id_reception"));
            id_ecu = AppState.DbReader.GetInt32(AppState.DbReader.GetOrdinal("id_ecu"));
            AppState.DbReader.Close();
            AppState.DbCommand.Parameters.Clear();
            AppState.DbCommand.CommandText = "SELECT * FROM protocols WHERE PROTOCOLID = @protocol";
            var protocolParameter = AppState.DbCommand.CreateParameter();
            protocolParameter.ParameterName = "@protocol";
            // The protocols row is selected with the id_ecu column of the ECU row, not with the
            // protocole string, which goes only to InitDiagMode.
            protocolParameter.Value = id_ecu;
            AppState.DbCommand.Parameters.Add(protocolParameter);
            AppState.DbReader = AppState.DbCommand.ExecuteReader();
            AppState.DbReader.Read();
            diag_initialisation = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("DIAG_INITIALISATION"));
            diag_initialisation_negative_response = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("DIAG_INITIALISATION_NEGATIVE_RESPONSE"));
            security_initialisation = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("SECURITY_INITIALISATION"));
            security_access = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("SECURITY_ACCESS"));
            security_unlocked = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("SECURITY_UNLOCKED"));
            security_identifier = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("SECURITY_IDENTIFIER"));
            request_session_mode_hs = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("REQUEST_SESSION_MODE_HS"));
            response_session_mode_hs = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("RESPONSE_SESSION_MODE_HS"));
            request_session_mode_no_fault = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("REQUEST_SESSION_MODE_NO_FAULT"));
            response_session_mode_no_fault = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("RESPONSE_SESSION_MODE_NO_FAULT"));
            no_fault_response = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("NO_FAULT_RESPONSE"));
            diag_param_1 = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("DIAG_PARAM_1"));
            diag_param_2 = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("DIAG_PARAM_2"));
            command_clear_fault_hs = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("COMMAND_CLEAR_FAULT_HS"));
            response_clear_fault_hs = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("RESPONSE_CLEAR_FAULT_HS"));
            command_step_2 = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("COMMAND_STEP_2"));
            response_step_2 = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("RESPONSE_STEP_2"));
            command_read_fault_hs = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("COMMAND_READ_FAULT_HS"));
            response_read_fault_hs = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("RESPONSE_READ_FAULT_HS"));
            AppState.DbReader.Close();
            AppState.DbCommand.Parameters.Clear();
            // Reset before the worker starts. If DoWork throws before its first loop assigns isOk,
            // the completed handler still sees false and shows TIME OUT.
            isOk = false;
            readWorker = new BackgroundWorker();
            // DoWork and RunWorkerCompleted use the two ReadFaults overloads. C# picks the
            // overload by the event-args type of each handler delegate.
            readWorker.DoWork += new DoWorkEventHandler(ReadFaults);
            readWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ReadFaults);
            readWorker.RunWorkerAsync();
        }
        /// <summary>
        /// This runs on the worker thread. The order is: open the session, open it again, then
        /// read and parse the faults. Label updates go through Dispatcher.Invoke, which blocks
        /// until the UI thread has applied them.
        /// </summary>
        private void ReadFaults(object sender, DoWorkEventArgs e)
        {
            // Every status update below calls Dispatcher.Invoke with this delegate, because the
            // labels belong to the UI thread.
            LabelDelegate dele = new LabelDelegate(setLabelContent);
            int i = 0;
            Reply reply;
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Start Diagnostic session HS" });

            //Init diag mode
            AppState.InitDiagMode(protocole, id_reception);
            i = 0;
            
            // Send start diagnostic session command
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Start Diagnostic session HS" });
            i = 0;
            // Tries up to five times. The loop ends on the first reply that contains
            // security_access, or when i reaches 5; the second loop below repeats the same
            // exchange.
            do
            {
                AppState.ResetInterface();
                i++;
                AppState.SendCommand(security_initialisation);
                AppState.AppendLog("retry => " + i.ToString() + " : " + security_initialisation, true);
                response = AppState.ReadResponse(false).text;
                // The result here is overwritten by the next loops, so only the fault-read step
                // decides isOk for the completed handler.
                isOk = response.Contains(security_access);
                AppState.AppendLog("sucess => " + isOk.ToString() + " : " + response, true);
            } while (!isOk & i < 5);

            // Restart diagnostic session
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Send request" });
            i = 0;
            do
            {
                AppState.ResetInterface();
                i++;
                AppState.SendCommand(security_initialisation);
                AppState.AppendLog("retry => " + i.ToString() + " : " + security_initialisation, true);
                response = AppState.ReadResponse(false).text;
                isOk = response.Contains(security_access);
                AppState.AppendLog("sucess => " + isOk.ToString() + " : " + response, true);
            } while (!isOk & i < 5);

            //Read the ECU faults
            i = 0;
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Diagnosing..." });
            do
            {
                AppState.ResetInterface();
                i++;
                AppState.SendCommand(command_read_fault_hs);
                AppState.AppendLog("retry => " + i.ToString() + " : " + command_read_fault_hs, true);
                // Unlike the earlier steps, this one reads a whole frame into reply and passes
                // 1000 as the second argument. The reply.text checked here is the one parsed after
                // the loop.
                AppState.ReadResponseFrame(out reply, 1000);
                isOk = reply.text.Contains(response_read_fault_hs);
                AppState.AppendLog("sucess => " + isOk.ToString() + " : " + reply.text, true);
                if (isOk)
                {
                    AppState.AppendLog("Réponse Ok sans Preamble (AD ED 92 PR SID)", false);
                    AppState.AppendLog("Réponse lecture => " + reply.text, false);
                    AppState.AppendLog("Réponse Ok sans Preamble (AD ED 92 PR SID)", false);
                }
            } while (!isOk & i < 5);
            // Runs even after five failed attempts and parses the last reply; the completed
            // handler then ignores the parsed values because isOk is false. The bool result is
            // dropped, and the out parameters set the fields directly.
            ParseFaultCodes(reply.text, out status_received, out errorCount, out faultCodes);
        }
        private void ReadFaults(object sender, RunWorkerCompletedEventArgs e)
        {
            // The waiting animation is set again when the worker completes, and any failure to
            // load it is swallowed so that the results below are still shown.
            string animationPath = "pack://application:,,,/Images/wait.gif";
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(animationPath);
                image.EndInit();
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(i_animation, image);
            }
            catch{}

            lb_codemotor.Items.Clear();
            textBox_descriptor.Text = string.Empty;
            // Both buttons are enabled whether the read succeeded or timed out.
            bt_cloture.IsEnabled = true;
            bt_previous.IsEnabled = true;
            if (isOk)
            {
                bt_previous.IsEnabled = true;
                uri = new Uri("pack://application:,,,/Images/duration_time_icon.png");
                bitmap = new BitmapImage(uri);
                i_chrono.Source = bitmap;
                // Shows the number of parsed codes even when it does not match the count the ECU
                // announced; status_received is not used here.
                textBox_faultCount.Text = errorCount.ToString();
                if (errorCount > 0)
                {
                    uri = new Uri("pack://application:,,,/Images/bug_1.png");
                    bitmap = new BitmapImage(uri);
                    i_result.Source = bitmap;
                    label_result.Content = "Faults : ";
                }
                else
                {
                    uri = new Uri("pack://application:,,,/Images/true.png");
                    bitmap = new BitmapImage(uri);
                    i_result.Source = bitmap;
                    label_result.Content = "Faults :";
                }
                lb_status.Content = "FINISHED";
                // errorCount is 0 both for a reply announcing no codes and for malformed or empty
                // replies. In every such case faultCodes still holds one placeholder record.
                if (errorCount == 0)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Content = "No Codes Retrieved";
                    lb_codemotor.Items.Add(item);
                    textBox_descriptor.Text = "The error code(s) received is/are not integrated into the tool.";
                }
                else
                {
                    // Stays true only while every record has Found set, since the loop ANDs each
                    // record's Found into it.
                    bool isOkToCreateCorrespondanceFile = true;
                    // errorCount is greater than 0 only when it equals faultCodes.Count, so
                    // faultCodes[0] exists here.
                    foreach (Record dtc in faultCodes)
                    {
                        ListBoxItem item = new ListBoxItem();
                        item.Content = dtc.Id + " (" + dtc.Kind + ")";
                        lb_codemotor.Items.Add(item);
                        isOkToCreateCorrespondanceFile &= dtc.Found;
                    }
                    lb_codemotor.SelectedIndex = 0;
                    // LoadErrorDescription overwrites this text right away, with the record's
                    // Description or with "???" if reading it throws.
                    textBox_descriptor.Text = faultCodes[0].Id;
                    index = 0;
                    LoadErrorDescription(index);

                    if (isOkToCreateCorrespondanceFile == false)
                    {
                        // Shown only when at least one code has Found set to false. It offers to
                        // open the correspondence page for those codes.
                        MessageBoxResult result = MessageBox.Show("Do you wish to create the DTC correspondence file ?", "WELRATIX-COM", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                        if (result == MessageBoxResult.Yes)
                        {
                            string stringPageName = "Devtools_corres.xaml?";
                            foreach (Record dtc in faultCodes)
                            {
                                // Appends each unmatched code as Id "&;" Kind "&&;". For example,
                                // one unmatched record with Id A and Kind B gives
                                // "Devtools_corres.xaml?A&;B&&;".
                                if (dtc.Found == false) stringPageName += dtc.Id + "&;" + dtc.Kind + "&&;"; //Create string for xaml.cs data pass
                            }
                            NavigationService.Navigate(new Uri(stringPageName, UriKind.RelativeOrAbsolute));
                        }
                    }
                }
            }
            else
            {
                // Reached when the fault-read step never got the expected reply within five tries,
                // or when the worker threw before its first loop set isOk.
                lb_status.Content = "TIME OUT";
                uri = new Uri("pack://application:,,,/Images/emergency_timeout.png");
                bitmap = new BitmapImage(uri);
                i_chrono.Source = bitmap;
                lb_codemotor.Items.Clear();
                ListBoxItem item = new ListBoxItem();
                item.Content = "TIME OUT";
                lb_codemotor.Items.Add(item);
                textBox_descriptor.Text = "TIME OUT";
            }
        }

        void setLabelContent(Control control, string text)
        {
            // The cast with as gives null for a control that is not a Label, so the next line
            // would throw. Callers must pass a Label, as lb_status is used everywhere here.
            Label myLabel = control as Label;
            myLabel.Content = text;
        }

        // Analysis of the test result
        bool ParseFaultCodes(string str, out bool isReadingValid, out int errorCount, out List<Record> faultCodes)
        {
            //Init
            isReadingValid = false;
            errorCount = 0;
            faultCodes = new List<Record>(); faultCodes.Clear();
            // Carriage returns and '>' characters become spaces, so they act as token separators,
            // and Trim removes them at the ends.
            str = str.Replace('\r', ' ');
            str = str.Replace('>', ' ');
            str = str.Trim();
            // The cleaned text replaces the field even when parsing fails below.
            this.response = str;
            if (str == string.Empty) //If empty
            {
                isReadingValid = false;
                errorCount = 0;
                // Each failure path still adds one placeholder record, so faultCodes is never
                // empty on return.
                faultCodes.Add(new Record(("Error code")));
                return false;
            }
            if (str.Length < 5) //If incomplete
            {
                isReadingValid = false;
                errorCount = 0;
                faultCodes.Add(new Record());
                return false;
            }
            // Safe to take two characters because the length check above guarantees at least five.
            if (str.Substring(0, 2) != "8A") //If the reading is not from the ECU
            {
                isReadingValid = false;
                errorCount = 0;
                faultCodes.Add(new Record(("Error code")));
                return false;
            }
            byte[] responseBytes;
            string[] responseTokens;
            try
            {
                // Drops the two-character marker. Each remaining space-separated token must parse
                // as one hex byte, or the catch below returns the error record.
                this.response = str.Remove(0, 2);
                this.response = this.response.Trim();
                responseTokens = this.response.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int i = 0;
                responseBytes = new byte[responseTokens.Length];
                foreach (string s in responseTokens)
                {
                    // Any token that AppState.ParseHexByte rejects by throwing sends control to
                    // the catch, so a single bad token discards the whole reply.
                    responseBytes[i] = (byte)AppState.ParseHexByte(s);
                    i++;
                }
            }
            catch //If conversion failed
            {
                isReadingValid = false;
                errorCount = 0;
                faultCodes.Add(new Record(("Error code")));
                return false;
            }
            // The first byte after the marker is the number of codes the ECU reports. The input is
            // trimmed, at least 5 characters long and starts with "8A", so at least one token
            // remains here and responseBytes[0] always exists.
            byte announcedCount = responseBytes[0];
            if (announcedCount == 0) //If no response
            {
                // A reply announcing zero codes is valid and returns true, yet errorCount stays 0
                // while faultCodes holds one placeholder.
                isReadingValid = true;
                errorCount = 0;
                faultCodes.Add(new Record("No Codes Retrieved"));
                return true;
            }
            int j = 1;
            // Reads the triplets at indexes 1–3, 4–6 and so on, and drops a trailing group shorter
            // than three bytes. For example, 8A 02 01 23 45 00 00 00 06 78 9A gives ten bytes and
            // a count of 2: 01 23 45 is added, 00 00 00 is skipped, 06 78 9A is added (9 < 10),
            // and the two counts match.
            while (j + 2 < responseBytes.Length) //Syntax: 3 bytes per DTC
            {
                // A triplet whose first two bytes are both zero is skipped and does not count
                // toward the announced total; the third byte is not checked.
                if (!(responseBytes[j] == 0 & responseBytes[j + 1] == 0))
                {
                    faultCodes.Add(new Record(responseBytes[j], responseBytes[j + 1], responseBytes[j + 2]));
                }
                j += 3;
            }
            if (faultCodes.Count == announcedCount)
            {
                isReadingValid = true;
                errorCount = faultCodes.Count;
            }
            else
            {
                isReadingValid = false;
                errorCount = faultCodes.Count;
            }
            // Returns true even when the counts differ. Only isReadingValid reports a mismatch,
            // and errorCount still carries the parsed count.
            return true;
        }

        /// <summary>
        /// Any exception, including an index of -1 when the selection is cleared or an index past
        /// the end of faultCodes, fills every field with "???".
        /// </summary>
        private void LoadErrorDescription(int index)
        {
            try
            {
                // Called for the first code after a read and again on every list selection. It
                // fills all seven boxes from the same record.
                textBox_descriptor.Text = faultCodes[index].Description;
                textBox_Status_dec.Text = faultCodes[index].Category;
                textBox_Text_Status.Text = faultCodes[index].Title;
                tb_error.Text = faultCodes[index].Subtitle;
                tb_error_code.Text = faultCodes[index].Prefix.ToString();
                tb_error_lenght.Text = faultCodes[index].IsPrimary.ToString();
                tb_hex.Text = faultCodes[index].Code.ToString();
            }
            catch
            {
                textBox_descriptor.Text = "???";
                textBox_Status_dec.Text = "???";
                textBox_Text_Status.Text = "???";
                tb_error.Text = "???";
                tb_error_code.Text = "???";
                tb_error_lenght.Text = "???";
                tb_hex.Text = "???";
            }
        }

        //back to previous page
        private void goback(object sender, RoutedEventArgs e)
        {
            try
            {
                // GoBack throws when the back stack is empty, as it is after Page_Loaded removes
                // every entry, so the catch opens a new Selection_ECU page.
                this.NavigationService.GoBack();
            }
            catch //To avoid page out of index
            {
                Selection_ECU next = new Selection_ECU(true);
                this.NavigationService.Navigate(next);
            }
        }

        private void OnSelChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the list has no selection; LoadErrorDescription then shows
            // "???".
            index = lb_codemotor.SelectedIndex; 
            LoadErrorDescription(index);
        }

        private void bt_cloture_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled before the prompt so a second clearing cannot start while one
            // runs. It is re-enabled on "No", or when the clearing worker completes.
            bt_cloture.IsEnabled = false;

            MessageBoxResult result = MessageBox.Show("Do you wish to clear the faults ?", "WELRATIX-COM", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (result == MessageBoxResult.Yes)
            {
                // Only a warning with an OK button; the clearing starts after it is closed.
                MessageBox.Show("Please, don't turn off the Ignition key before the clearing ends", "WELRATIX-COM", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                clearWorker = new BackgroundWorker();
                clearWorker.DoWork += new DoWorkEventHandler(ClearFaults);
                // The DoWork and completed handlers are paired through the ClearFaults overloads,
                // just as the read worker uses the ReadFaults pair.
                clearWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ClearFaults);
                clearWorker.RunWorkerAsync();
            }
            else
            {
                bt_cloture.IsEnabled = true;
            }
        }  
        /// <summary>
        /// A failed step does not stop the sequence, because every later step still runs. isOk is
        /// overwritten by each step and set back to the clear step's result at the end, so the
        /// completed handler shows whether the faults were cleared.
        /// </summary>
        private void ClearFaults(object sender, DoWorkEventArgs e)
        {
            AppState.AppendLog("------", false);
            AppState.AppendLog("Cloture de Défaut", false);
            AppState.AppendLog("------", false);
            LabelDelegate dele = new LabelDelegate(setLabelContent);
            int i = 0;
            Reply reply;

            // Clear ECU faults
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Start Diagnostic session HS" });
            i = 0;
            do
            {
                AppState.ResetInterface();
                i++;
                AppState.SendCommand(command_clear_fault_hs);
                AppState.AppendLog("retry => " + i.ToString() + " : " + command_clear_fault_hs, false);
                AppState.ReadResponseFrame(out reply, 1000);
                isOk = reply.text.Contains(response_clear_fault_hs);
                AppState.AppendLog("sucess => " + isOk.ToString() + " : " + reply.text, false);
            } while (!isOk & i < 5);
            if (isOk)
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Clear faults OK : " + i.ToString() });
            }
            else
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Clear faults failed : " + i.ToString() });
            }
            // Keeps the clear step's result, because every later step overwrites isOk.
            bool cleared = isOk;

            // Second request
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Send request" });
            i = 0;
            do
            {
                AppState.ResetInterface();
                i++;
                AppState.SendCommand(command_step_2);
                AppState.AppendLog("retry => " + i.ToString() + " : " + command_step_2, false);
                AppState.ReadResponseFrame(out reply, 1000);
                isOk = reply.text.Contains(response_step_2);
                AppState.AppendLog("sucess => " + isOk.ToString() + " : " + reply.text, false);
            } while (!isOk & i < 5);
            if (isOk)
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Request OK : " + i.ToString() });
            }
            else
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Request failed : " + i.ToString() });
            }

            // Read ECU faults
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Read faults" });
            i = 0;
            // Reads the faults again only to log the reply; the frame is not parsed, so faultCodes
            // and errorCount keep the values from the earlier read.
            do
            {
                AppState.ResetInterface();
                i++;
                AppState.SendCommand(command_read_fault_hs);
                AppState.AppendLog("retry => " + i.ToString() + " : " + command_read_fault_hs, false);
                AppState.ReadResponseFrame(out reply, 1000);
                isOk = reply.text.Contains(response_read_fault_hs);
                AppState.AppendLog("sucess => " + isOk.ToString() + " : " + reply.text, false);
            } while (!isOk & i < 5);
            if (isOk)
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Read faults OK : " + i.ToString() });
            }
            else
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Read faults failed : " + i.ToString() });
            }

            // Service request
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Service request" });
            i = 0;
            // Sends security_identifier and waits for security_unlocked; the same exchange runs
            // again after the fault check below.
            do
            {
                AppState.ResetInterface();
                i++;
                AppState.SendCommand(security_identifier);
                AppState.AppendLog("retry => " + i.ToString() + " : " + security_identifier, false);
                AppState.ReadResponseFrame(out reply, 1000);
                isOk = reply.text.Contains(security_unlocked);
                AppState.AppendLog("sucess => " + isOk.ToString() + " : " + reply.text, false);
            } while (!isOk & i < 5);
            if (isOk)
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Service OK : " + i.ToString() });
            }
            else
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Service failed : " + i.ToString() });
            }

            // Session request
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Session request" });
            i = 0;
            do
            {
                AppState.ResetInterface();
                i++;
                // Requests the session with request_session_mode_hs and treats a reply containing
                // response_session_mode_hs as success.
                AppState.SendCommand(request_session_mode_hs);
                AppState.AppendLog("retry => " + i.ToString() + " : " + request_session_mode_hs, false);
                AppState.ReadResponseFrame(out reply, 1000);
                isOk = reply.text.Contains(response_session_mode_hs);
                AppState.AppendLog("sucess => " + isOk.ToString() + " : " + reply.text, false);
            } while (!isOk & i < 5);
            if (isOk)
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Session OK : " + i.ToString() });
            }
            else
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Session failed : " + i.ToString() });
            }

            // Fault check
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Fault check" });
            i = 0;
            do
            {
                AppState.ResetInterface();
                i++;
                // Success means the reply contains NO_FAULT_RESPONSE. No status line reports this
                // step's outcome.
                AppState.SendCommand(request_session_mode_no_fault);
                AppState.AppendLog("retry => " + i.ToString() + " : " + request_session_mode_no_fault, false);
                // Unlike the neighbouring steps, this one reads with ReadResponse(false) instead
                // of a frame and stores the text in the response field.
                response = AppState.ReadResponse(false).text;
                isOk = response.Contains(no_fault_response);
                AppState.AppendLog("sucess => " + isOk.ToString() + " : " + response, false);
            } while (!isOk & i < 5);

            // Service request
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Service request" });
            i = 0;
            do
            {
                AppState.ResetInterface();
                i++;
                AppState.SendCommand(security_identifier);
                AppState.AppendLog("retry => " + i.ToString() + " : " + security_identifier, false);
                AppState.ReadResponseFrame(out reply, 1000);
                isOk = reply.text.Contains(security_unlocked);
                AppState.AppendLog("sucess => " + isOk.ToString() + " : " + reply.text, false);
            } while (!isOk & i < 5);
            if (isOk)
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Service OK : " + i.ToString() });
            }
            else
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Service failed : " + i.ToString() });
            }

            // Restores the clear step's result so that the completed handler reports on the clear
            // step alone.
            isOk = cleared;
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Clearing finished" });
        }

        private void ClearFaults(object sender, RunWorkerCompletedEventArgs e)
        {
            // Re-enabled in both branches, which releases the lock taken in bt_cloture_Click.
            bt_cloture.IsEnabled = true;
            // On success the list is replaced by a single "No Codes Retrieved" entry without
            // parsing the last read, and faultCodes by the same placeholder as a read with no code.
            if (isOk)
            {
                uri = new Uri("pack://application:,,,/Images/duration_time_icon.png");
                bitmap = new BitmapImage(uri);
                i_chrono.Source = bitmap;
                textBox_faultCount.Text = "Clear faults successfully";
                uri = new Uri("pack://application:,,,/Images/true.png");
                bitmap = new BitmapImage(uri);
                i_result.Source = bitmap;
                label_result.Content = "Faults :";
                lb_status.Content = "FINISHED";
                lb_codemotor.Items.Clear();
                ListBoxItem item = new ListBoxItem();
                item.Content = "No Codes Retrieved";
                lb_codemotor.Items.Add(item);
                faultCodes = new List<Record> { new Record("No Codes Retrieved") };
                textBox_descriptor.Text = "The error code(s) received is/are not integrated into the tool.";
            }
            else
            {
                // On failure the list, faultCodes and the fault count from the earlier read stay
                // as they were; only the icon and the status change.
                uri = new Uri("pack://application:,,,/Images/emergency_timeout.png");
                bitmap = new BitmapImage(uri);
                i_chrono.Source = bitmap;
                lb_status.Content = "Time Out";
            }
        }
    }
}
