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
        BitmapImage bitmap;
        Uri uri;
        BackgroundWorker bw;
        BackgroundWorker bw_2;
        /// <summary>
        /// Written by the workers on their own threads and read on the UI thread only in the
        /// completed handlers.
        /// </summary>
        bool isOk = false;
        string response;

        bool status_received; //Flag indicating the ECU response received
        int errorCount; //Number of errors
        /// <summary>
        /// After parsing, this holds at least one entry, which may be a placeholder.
        /// </summary>
        List<DtcCode> Result; //Requested services list

        int index;
        private bool previousPage = false;

        /// <summary>
        /// Used with Dispatcher.Invoke so the workers can set label text on the UI thread.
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
            // When the page is opened with previous set, the whole back stack is dropped, so Back
            // falls through to the new Selection_ECU page in goback.
            if (previousPage) while (NavigationService.RemoveBackEntry() != null) ;
            myAppParam.WriteConsole("------", false);
            myAppParam.WriteConsole("Lecture de Défaut", false);
            myAppParam.WriteConsole("------", false);
            // The command object is shared, so its text and parameters are reset before each query
            // and cleared again after use.
            myAppParam.myCommandTable.CommandText = "SELECT * FROM ees_ecus WHERE rowid = @ecu";
            myAppParam.myCommandTable.Parameters.Clear();
            var ecuParameter = myAppParam.myCommandTable.CreateParameter();
            ecuParameter.ParameterName = "@ecu";
            ecuParameter.Value = myAppParam.appParams.ecu;
            myAppParam.myCommandTable.Parameters.Add(ecuParameter);
            myAppParam.dr = myAppParam.myCommandTable.ExecuteReader();
            // The ECU row must exist. The result of Read is not checked, so a missing row surfaces
            // as an exception from GetString.
            myAppParam.dr.Read();
            myAppParam.write_txt = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("protocole"));
            myAppParam.read_txt = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("id_reception"));
            myAppParam.id_ecu = myAppParam.dr.GetInt32(myAppParam.dr.GetOrdinal("id_ecu"));
            myAppParam.dr.Close();
            myAppParam.myCommandTable.Parameters.Clear();
            myAppParam.myCommandTable.CommandText = "SELECT * FROM protocols WHERE PROTOCOLID = @protocol";
            var protocolParameter = myAppParam.myCommandTable.CreateParameter();
            protocolParameter.ParameterName = "@protocol";
            // The protocols row is selected by the id_ecu value read from the ECU row just above.
            protocolParameter.Value = myAppParam.id_ecu;
            myAppParam.myCommandTable.Parameters.Add(protocolParameter);
            myAppParam.dr = myAppParam.myCommandTable.ExecuteReader();
            myAppParam.dr.Read();
            myAppParam.start_diag = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("DIAG_INITIALISATION"));
            myAppParam.exit_diag = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("DIAG_INITIALISATION_NEGATIVE_RESPONSE"));
            myAppParam.security_init = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("SECURITY_INITIALISATION"));
            myAppParam.security_access = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("SECURITY_ACCESS"));
            myAppParam.security_unlocked = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("SECURITY_UNLOCKED"));
            myAppParam.service = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("SECURITY_IDENTIFIER"));
            myAppParam.req_session_mode_hs = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("REQUEST_SESSION_MODE_HS"));
            myAppParam.response_session_mode_hs = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("RESPONSE_SESSION_MODE_HS"));
            myAppParam.req_session_mode_nofault = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("REQUEST_SESSION_MODE_NO_FAULT"));
            myAppParam.response_session_mode_nofault = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("RESPONSE_SESSION_MODE_NO_FAULT"));
            myAppParam.nofault_response = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("NO_FAULT_RESPONSE"));
            myAppParam.diag_param_1 = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("DIAG_PARAM_1"));
            myAppParam.diag_param_2 = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("DIAG_PARAM_2"));
            myAppParam.command_clear_fault_hs = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("COMMAND_CLEAR_FAULT_HS"));
            myAppParam.response_clear_fault_hs = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("RESPONSE_CLEAR_FAULT_HS"));
            myAppParam.command_step_2 = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("COMMAND_STEP_2"));
            myAppParam.response_step_2 = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("RESPONSE_STEP_2"));
            myAppParam.command_read_fault_HS = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("COMMAND_READ_FAULT_HS"));
            myAppParam.response_read_fault_hs = myAppParam.dr.GetString(myAppParam.dr.GetOrdinal("RESPONSE_READ_FAULT_HS"));
            myAppParam.dr.Close();
            myAppParam.myCommandTable.Parameters.Clear();
            // isOk is shared by both workers and is read by their completed handlers, so it is
            // reset before the load worker starts.
            isOk = false;
            bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(MyBackgroundWorker);
            // The same method name is overloaded, and the delegate type picks the DoWork or the
            // RunWorkerCompleted version.
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MyBackgroundWorker);
            bw.RunWorkerAsync();
        }
        /// <summary>
        /// This runs on the worker thread. The order is: open the session, send the clear-faults
        /// command, open the session again, then read and parse the faults. Label updates go
        /// through Dispatcher.Invoke, which blocks until the UI thread has applied them.
        /// </summary>
        private void MyBackgroundWorker(object sender, DoWorkEventArgs e)
        {
            uint timeOut = 1000;
            LabelDelegate dele = new LabelDelegate(setLabelContent);
            int i = 0;
            EcuResponse reply;
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Start Diagnostic session HS" });

            //Init diag mode
            myAppParam.InitDiagMode(myAppParam.write_txt, myAppParam.read_txt, myAppParam.diagBus);
            i = 0;
            
            // Send start diagnostic session command
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Start Diagnostic session HS" });
            i = 0;
            do
            {
                myAppParam.serialPort.SendString();
                i++;
                myAppParam.serialPort.APC2(myAppParam.security_init);
                myAppParam.WriteConsole("retry => " + i.ToString() + " : " + myAppParam.security_init);
                response = myAppParam.SendMessageAndWaitResponse(false).Reponse;
                isOk = response.Contains(myAppParam.security_access);
                myAppParam.WriteConsole("sucess => " + isOk.ToString() + " : " + response);
            } while (!isOk & i < 5);

            // Clear ECU faults
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Claer faults" });
            i = 0;
            do
            {
                myAppParam.serialPort.SendString();
                i++;
                myAppParam.serialPort.APC2(myAppParam.command_clear_fault_hs);
                myAppParam.WriteConsole("retry => " + i.ToString() + " : " + myAppParam.command_clear_fault_hs);
                timeOut = myAppParam.serialPort.SendString(out reply, 1000);
                // This is a substring match. If the expected value loaded from the database is an
                // empty string, every reply matches and the step passes on its first attempt.
                isOk = reply.Reponse.Contains(myAppParam.response_clear_fault_hs);
                myAppParam.WriteConsole("sucess => " + isOk.ToString() + " : " + reply.Reponse);
                if(isOk == true)
                {
                    myAppParam.response = string.Empty;

                    // The reply is split on single spaces without removing empty entries, the
                    // first two tokens are dropped, and the rest are joined with no separator. For
                    // example, "AA BB 01 02" gives "0102".
                    char[] delimiter = {(char)0x20}; //blank character
                    string[] responseSuccess = reply.Reponse.Split(delimiter);
                    for (int j = 2; j < responseSuccess.Length; j++)
                    {
                        myAppParam.response +=(string)responseSuccess[j];
                    }

                    myAppParam.WriteConsole("Réponse Ok sans Preamble (AD ED 92 PR SID)");
                    myAppParam.WriteConsole("Réponse => " + myAppParam.response);
                    myAppParam.WriteConsole("Réponse Ok sans Preamble (AD ED 92 PR SID)");
                }
            } while (!isOk & i < 5);
            if (isOk)
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Clear faults OK : " + i.ToString() });
            }
            else
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Clear faults failed : " + i.ToString() });
            }

            // Restart diagnostic session
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Send request" });
            i = 0;
            do
            {
                myAppParam.serialPort.SendString();
                i++;
                myAppParam.serialPort.APC2(myAppParam.security_init);
                myAppParam.WriteConsole("retry => " + i.ToString() + " : " + myAppParam.security_init);
                response = myAppParam.SendMessageAndWaitResponse(false).Reponse;
                isOk = response.Contains(myAppParam.security_access);
                myAppParam.WriteConsole("sucess => " + isOk.ToString() + " : " + response);
            } while (!isOk & i < 5);

            //Read the ECU faults
            i = 0;
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Diagnosing..." });
            do
            {
                myAppParam.serialPort.SendString();
                i++;
                myAppParam.serialPort.APC2(myAppParam.command_read_fault_HS);
                myAppParam.WriteConsole("retry => " + i.ToString() + " : " + myAppParam.command_read_fault_HS);
                timeOut = myAppParam.serialPort.SendString(out reply, 1000);
                isOk = reply.Reponse.Contains(myAppParam.response_read_fault_hs);
                myAppParam.WriteConsole("sucess => " + isOk.ToString() + " : " + reply.Reponse);
                if (isOk)
                {
                    myAppParam.WriteConsole("Réponse Ok sans Preamble (AD ED 92 PR SID)", false);
                    myAppParam.WriteConsole("Réponse lecture => " + reply.Reponse, false);
                    myAppParam.WriteConsole("Réponse Ok sans Preamble (AD ED 92 PR SID)", false);
                }
            } while (!isOk & i < 5);
            // Parsing runs on the last reply even when all 5 read attempts failed. The completed
            // handler decides what to show from isOk of this read loop, not from the parse result.
            diagnosis_session(reply.Reponse, out status_received, out errorCount, out Result);
        }
        private void MyBackgroundWorker(object sender, RunWorkerCompletedEventArgs e)
        {
            // The wait animation is optional, so any failure to load it is swallowed and the
            // results are still shown.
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
            // Both buttons are enabled whatever the outcome of the read.
            bt_cloture.IsEnabled = true;
            bt_previous.IsEnabled = true;
            if (isOk)
            {
                bt_previous.IsEnabled = true;
                uri = new Uri("pack://application:,,,/Images/duration_time_icon.png");
                bitmap = new BitmapImage(uri);
                i_chrono.Source = bitmap;
                // This box shows the number of fault codes parsed.
                textBox_duree.Text = errorCount.ToString();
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
                // This branch is also reached when the reply matched but parsing failed, because
                // every parse failure sets errorCount to 0.
                if (errorCount == 0)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Content = "No Codes Retrieved";
                    lb_codemotor.Items.Add(item);
                    textBox_descriptor.Text = "The error code(s) received is/are not integrated into the tool.";
                }
                else
                {
                    bool isOkToCreateCorrespondanceFile = true;
                    // errorCount is greater than 0 only when it equals faultCodes.Count, so
                    // Result[0] exists here.
                    foreach (DtcCode dtc in Result)
                    {
                        ListBoxItem item = new ListBoxItem();
                        item.Content = dtc.Code + " (" + dtc.StatusFault + ")";
                        lb_codemotor.Items.Add(item);
                        isOkToCreateCorrespondanceFile &= dtc.IsOk;
                    }
                    // Setting SelectedIndex raises SelectionChanged, which already calls
                    // LoadErrorDescription for index 0. The call below repeats it and replaces the
                    // code text set just before.
                    lb_codemotor.SelectedIndex = 0;
                    textBox_descriptor.Text = Result[0].Code;
                    index = 0;
                    LoadErrorDescription(index);

                    if (isOkToCreateCorrespondanceFile == false)
                    {
                        MessageBoxResult result = MessageBox.Show("Do you wish to create the DTC correspondence file ?", "WELRATIX-COM", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                        if (result == MessageBoxResult.Yes)
                        {
                            // The query string lists only the codes whose IsOk is false. "&;"
                            // separates a code from its status and "&&;" ends each entry, as in
                            // "Devtools_corres.xaml?C1&;S1&&;C2&;S2&&;".
                            string stringPageName = "Devtools_corres.xaml?";
                            foreach (DtcCode dtc in Result)
                            {
                                if (dtc.IsOk == false) stringPageName += dtc.Code + "&;" + dtc.StatusFault + "&&;"; //Create string for xaml.cs data pass
                            }
                            NavigationService.Navigate(new Uri(stringPageName, UriKind.RelativeOrAbsolute));
                        }
                    }
                }
            }
            else
            {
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

        /// <summary>
        /// Only Label controls may be passed in, because the as-cast yields null for any other
        /// control.
        /// </summary>
        void setLabelContent(Control control, string text)
        {
            Label myLabel = control as Label;
            myLabel.Content = text;
        }

        // Analysis of the test result
        bool diagnosis_session(string str, out bool isReadingValid, out int errorCount, out List<DtcCode> faultCodes)
        {
            //Init
            isReadingValid = false;
            errorCount = 0;
            faultCodes = new List<DtcCode>(); faultCodes.Clear();
            // The carriage returns and '>' characters are blanked out and the ends trimmed before
            // any checks, so these characters never reach the hex conversion.
            str = str.Replace('\r', ' ');
            str = str.Replace('>', ' ');
            str = str.Trim();
            this.response = str;
            if (str == string.Empty) //If empty
            {
                isReadingValid = false;
                errorCount = 0;
                faultCodes.Add(new DtcCode(("Error code")));
                return false;
            }
            // Fewer than 5 characters cannot hold the marker plus a count byte. For example, "8A
            // 0" is 4 characters.
            if (str.Length < 5) //If incomplete
            {
                isReadingValid = false;
                errorCount = 0;
                faultCodes.Add(new DtcCode());
                return false;
            }
            // The comparison is case-sensitive, so a reply starting with "8a" is rejected like any
            // other non-ECU reply.
            if (str.Substring(0, 2) != "8A") //If the reading is not from the ECU
            {
                isReadingValid = false;
                errorCount = 0;
                faultCodes.Add(new DtcCode(("Error code")));
                return false;
            }
            byte[] response;
            string[] responseByte;
            try
            {
                // Only the "8A" marker is removed, and empty tokens from repeated spaces are
                // discarded before conversion.
                this.response = str.Remove(0, 2);
                this.response = this.response.Trim();
                responseByte = this.response.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int i = 0;
                response = new byte[responseByte.Length];
                foreach (string s in responseByte)
                {
                    response[i] = MainWindow.hexaStringToByte(s);
                    i++;
                }
            }
            catch //If conversion failed
            {
                isReadingValid = false;
                errorCount = 0;
                faultCodes.Add(new DtcCode(("Error code")));
                return false;
            }
            // The first byte after the marker is the number of codes the ECU reports. The input is
            // trimmed, at least 5 characters long and starts with "8A", so at least one token
            // remains here and response[0] always exists.
            byte responseLenght = response[0]; //Response length
            if (responseLenght == 0) //If no response
            {
                isReadingValid = true;
                errorCount = 0;
                faultCodes.Add(new DtcCode("No Codes Retrieved"));
                return true;
            }
            int j = 1;
            // Fault codes are read as 3-byte groups starting after the count byte, and a trailing
            // group of fewer than 3 bytes is ignored. Example: "8A 02 12 34 56 00 00 00" gives
            // bytes [02,12,34,56,00,00,00], so the group at 1 is kept, the group at 4 is skipped
            // as empty, and the loop stops at 7. That leaves 1 code against a count of 2.
            while (j + 2 < response.Length) //Syntax: 3 bytes per DTC
            {
                // A group whose first two bytes are both zero is treated as an empty slot and is
                // not listed.
                if (!(response[j] == 0 & response[j + 1] == 0))
                {
                    faultCodes.Add(new DtcCode(response[j], response[j + 1], response[j + 2]));
                }
                j += 3;
            }
            // A count mismatch only sets isReadingValid to false. The parsed codes are still
            // returned with errorCount equal to their number, and the method still returns true.
            if (faultCodes.Count == responseLenght)
            {
                isReadingValid = true;
                errorCount = faultCodes.Count;
            }
            else
            {
                isReadingValid = false;
                errorCount = faultCodes.Count;
            }
            return true;
        }

        /// <summary>
        /// Any exception, including an index of -1 when the selection is cleared or an index past
        /// the end of Result, fills every field with "???".
        /// </summary>
        private void LoadErrorDescription(int index)
        {
            try
            {
                textBox_descriptor.Text = Result[index].Description;
                textBox_Status_dec.Text = Result[index].typeName;
                textBox_Text_Status.Text = Result[index].StatusFaultText;
                tb_error.Text = Result[index].MID;
                tb_error_code.Text = Result[index].Error_code.ToString();
                tb_error_lenght.Text = Result[index].Length.ToString();
                tb_hex.Text = Result[index].HexCode.ToString();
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
            // GoBack throws when there is no back entry, which is always the case after the
            // history was cleared on load. The page then opens a new Selection_ECU instead.
            try
            {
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
            index = lb_codemotor.SelectedIndex; 
            LoadErrorDescription(index);
        }

        private void bt_cloture_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled before the prompt so a second clearing cannot start while one
            // runs. It is re-enabled only when the clearing worker completes, so after a "No" it
            // stays disabled.
            bt_cloture.IsEnabled = false;

            MessageBoxResult result = MessageBox.Show("Do you wish to clear the faults ?", "WELRATIX-COM", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (result == MessageBoxResult.Yes)
            {
                MessageBox.Show("Please, don't turn off the Ignition key before the clearing ends", "WELRATIX-COM", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                bw_2 = new BackgroundWorker();
                bw_2.DoWork += new DoWorkEventHandler(MyBackgroundWorker_2);
                bw_2.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MyBackgroundWorker_2);
                bw_2.RunWorkerAsync();
            }
        }  
        /// <summary>
        /// A failed step does not stop the sequence, because every later step still runs. isOk is
        /// overwritten by each step, so the completed handler sees only the result of the final
        /// service request.
        /// </summary>
        private void MyBackgroundWorker_2(object sender, DoWorkEventArgs e)
        {
            myAppParam.WriteConsole("------", false);
            myAppParam.WriteConsole("Cloture de Défaut", false);
            myAppParam.WriteConsole("------", false);
            LabelDelegate dele = new LabelDelegate(setLabelContent);
            int i = 0;
            uint timeOut;
            EcuResponse reply;

            // Clear ECU faults
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Start Diagnostic session HS" });
            i = 0;
            do
            {
                myAppParam.serialPort.SendString();
                i++;
                myAppParam.serialPort.APC2(myAppParam.command_clear_fault_hs);
                myAppParam.WriteConsole("retry => " + i.ToString() + " : " + myAppParam.command_clear_fault_hs, false);
                timeOut = myAppParam.serialPort.SendString(out reply, 1000);
                isOk = reply.Reponse.Contains(myAppParam.response_clear_fault_hs);
                myAppParam.WriteConsole("sucess => " + isOk.ToString() + " : " + reply.Reponse, false);
            } while (!isOk & i < 5);
            if (isOk)
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Clear faults OK : " + i.ToString() });
            }
            else
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Clear faults failed : " + i.ToString() });
            }

            // Second request
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Send request" });
            i = 0;
            do
            {
                myAppParam.serialPort.SendString();
                i++;
                myAppParam.serialPort.APC2(myAppParam.command_step_2);
                myAppParam.WriteConsole("retry => " + i.ToString() + " : " + myAppParam.command_step_2, false);
                timeOut = myAppParam.serialPort.SendString(out reply, 1000);
                isOk = reply.Reponse.Contains(myAppParam.response_step_2);
                myAppParam.WriteConsole("sucess => " + isOk.ToString() + " : " + reply.Reponse, false);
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
            do
            {
                myAppParam.serialPort.SendString();
                i++;
                myAppParam.serialPort.APC2(myAppParam.command_read_fault_HS);
                myAppParam.WriteConsole("retry => " + i.ToString() + " : " + myAppParam.command_read_fault_HS, false);
                timeOut = myAppParam.serialPort.SendString(out reply, 1000);
                isOk = reply.Reponse.Contains(myAppParam.response_read_fault_hs);
                myAppParam.WriteConsole("sucess => " + isOk.ToString() + " : " + reply.Reponse, false);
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
            do
            {
                myAppParam.serialPort.SendString();
                i++;
                myAppParam.serialPort.APC2(myAppParam.service);
                myAppParam.WriteConsole("retry => " + i.ToString() + " : " + myAppParam.service, false);
                timeOut = myAppParam.serialPort.SendString(out reply, 1000);
                isOk = reply.Reponse.Contains(myAppParam.req_session_mode_hs);
                myAppParam.WriteConsole("sucess => " + isOk.ToString() + " : " + reply.Reponse, false);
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
                myAppParam.serialPort.SendString();
                i++;
                // The value sent here is loaded from RESPONSE_SESSION_MODE_HS, and success means
                // the reply contains the value from REQUEST_SESSION_MODE_NO_FAULT.
                myAppParam.serialPort.APC2(myAppParam.response_session_mode_hs);
                myAppParam.WriteConsole("retry => " + i.ToString() + " : " + myAppParam.response_session_mode_hs, false);
                timeOut = myAppParam.serialPort.SendString(out reply, 1000);
                isOk = reply.Reponse.Contains(myAppParam.req_session_mode_nofault);
                myAppParam.WriteConsole("sucess => " + isOk.ToString() + " : " + reply.Reponse, false);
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
                myAppParam.serialPort.SendString();
                i++;
                // The value sent here is loaded from RESPONSE_SESSION_MODE_NO_FAULT, and success
                // means the reply contains NO_FAULT_RESPONSE. No status line reports this step's
                // outcome.
                myAppParam.serialPort.APC2(myAppParam.response_session_mode_nofault);
                myAppParam.WriteConsole("retry => " + i.ToString() + " : " + myAppParam.response_session_mode_nofault, false);
                response = myAppParam.SendMessageAndWaitResponse(false).Reponse;
                isOk = response.Contains(myAppParam.nofault_response);
                myAppParam.WriteConsole("sucess => " + isOk.ToString() + " : " + response, false);
            } while (!isOk & i < 5);

            // Service request
            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Service request" });
            i = 0;
            do
            {
                myAppParam.serialPort.SendString();
                i++;
                myAppParam.serialPort.APC2(myAppParam.service);
                myAppParam.WriteConsole("retry => " + i.ToString() + " : " + myAppParam.service, false);
                timeOut = myAppParam.serialPort.SendString(out reply, 1000);
                isOk = reply.Reponse.Contains(myAppParam.req_session_mode_hs);
                myAppParam.WriteConsole("sucess => " + isOk.ToString() + " : " + reply.Reponse, false);
            } while (!isOk & i < 5);
            if (isOk)
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Service OK : " + i.ToString() });
            }
            else
            {
                this.Dispatcher.Invoke(dele, new object[] { lb_status, "Service failed : " + i.ToString() });
            }

            this.Dispatcher.Invoke(dele, new object[] { lb_status, "Clearing finished" });
        }

        private void MyBackgroundWorker_2(object sender, RunWorkerCompletedEventArgs e)
        {
            bt_cloture.IsEnabled = true;
            // On success the list is replaced by a single "No Codes Retrieved" entry without
            // parsing the last read. Result keeps the codes from the page load.
            if (isOk)
            {
                uri = new Uri("pack://application:,,,/Images/duration_time_icon.png");
                bitmap = new BitmapImage(uri);
                i_chrono.Source = bitmap;
                textBox_duree.Text = "Clear faults successfully";
                uri = new Uri("pack://application:,,,/Images/true.png");
                bitmap = new BitmapImage(uri);
                i_result.Source = bitmap;
                label_result.Content = "Faults :";
                lb_status.Content = "FINISHED";
                lb_codemotor.Items.Clear();
                ListBoxItem item = new ListBoxItem();
                item.Content = "No Codes Retrieved";
                lb_codemotor.Items.Add(item);
                textBox_descriptor.Text = "The error code(s) received is/are not integrated into the tool.";
            }
            else
            {
                uri = new Uri("pack://application:,,,/Images/emergency_timeout.png");
                bitmap = new BitmapImage(uri);
                i_chrono.Source = bitmap;
                lb_status.Content = "Time Out";
            }
        }
    }
}
