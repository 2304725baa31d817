/*
 * Shows the airbag ECU's trouble codes and can clear them. On load, the page reads the ECU's
 * command strings and expected replies from the DB_OBD and DB_ECU tables. It then starts a
 * background worker that opens the interface, runs four command/answer loops and parses the last
 * fault-memory answer into a count and a list of Record entries. RunWorkerCompleted runs on the UI
 * thread and turns the shared boResponseOK, FaultCount and DTCList fields into status images and
 * list items. Selecting an item fills the detail boxes through FillTextBoxes. The clear button
 * starts a second worker that sends the clear command and updates the display the same way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Data.OleDb;
using System.Windows.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using WpfAnimatedGif;


namespace TELDETRO
{
    public sealed partial class dtc_Airbag : Page
    {
        /// <summary>
        /// Scratch values reused for every status image that is set, so only the most recent image
        /// is kept here.
        /// </summary>
        private BitmapImage bitmapimage;
        private Uri myUri;
        /// <summary>
        /// Created on each Page_Loaded; workerClear below is created again on each confirmed clear
        /// request.
        /// </summary>
        private BackgroundWorker worker;
        private BackgroundWorker workerClear;
        /// <summary>
        /// Result of the latest retry loop. Worker threads write it and the completion handlers
        /// read it, so for the analysis only the final fault-memory loop decides what is shown.
        /// </summary>
        private bool boResponseOK;
        /// <summary>
        /// Holds the cleaned response text that VerifyValidity works on, including on its
        /// early-return paths.
        /// </summary>
        private string sResponse;
        /// <summary>
        /// boFaultFound, FaultCount and DTCList are written together through VerifyValidity's out
        /// parameters at the end of DoWork.
        /// </summary>
        private bool boFaultFound;
        private int FaultCount;
        private List<Record> DTCList;
        /// <summary>
        /// Index of the selected list item, or -1 after the list is cleared.
        /// </summary>
        private int iItem;
        // Requests and expected answers of the airbag ECU, read from DB_OBD and DB_ECU on load.
        private string Doc, Protocol, Read_DTC, SOL_Cmd, UBAT_Width, UBAT_Width_OK;
        private string Request_Flash_Erase, Pulisci_Fault_Cmd, Pulisci_Fault_OK, SOL_State_Cmd, SOL_State_OK;
        /// <summary>
        /// EOL_Data is not read from the database: DoWork builds it from the EOL answer.
        /// </summary>
        private string EOL_Allowed_Cmd, EOL_Allowed_OK, EOL_Data, Leggi_Memoria_Cmd, Leggi_Memoria_OK;
        /// <summary>
        /// Key read from DB_OBD that selects the matching DB_ECU row.
        /// </summary>
        private int ID_ECU;
        /// <summary>
        /// Set by the constructor; when true, Page_Loaded empties the navigation journal.
        /// </summary>
        private bool clearHistory = false;
        /// <summary>
        /// Lets the worker threads change label text by handing the call to the page's Dispatcher.
        /// </summary>
        private delegate void UpdateUIDelegate(System.Windows.Controls.Control ctlControl, string Text);
        public dtc_Airbag(bool clearHistory)
        {
            this.InitializeComponent();
            // Only stored here; Page_Loaded acts on it once NavigationService is available.
            this.clearHistory = clearHistory;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (clearHistory == true)
            {
                // Cancello tutti i riferimenti alle pagine precedenti in modo che indietro porti il menù utente senza passare per l'analisi
                NavigationService.RemoveBackEntry();
                // RemoveBackEntry returns null once the journal is empty, so this loop removes
                // every remaining entry and GoBack will then fail over to ButtonBack_Click's
                // catch.
                while (NavigationService.RemoveBackEntry() != null)
                {
                }
            }

            AppState.AppendLog("**********************************", false);
            AppState.AppendLog("DTC AIRBAG", false);
            AppState.AppendLog("**********************************", false);

            // Recupero dalla tabella DB_OBD i parametri della ECU selezionata
            AppState.DbCommand.CommandText = "SELECT * FROM DB_OBD" + " WHERE ID = " + AppState.SelectedEcuId.ToString();
            // The reader is shared through AppState and is closed before the next command reuses
            // it.
            AppState.DbReader = AppState.DbCommand.ExecuteReader();
            // Only the first row of each query is read, and every column is read as the type its
            // getter names.
            AppState.DbReader.Read();
            Doc = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("DOC"));
            Protocol = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("PROTOCOL"));
            // Read as an integer and concatenated into the DB_ECU query below.
            ID_ECU = AppState.DbReader.GetInt32(AppState.DbReader.GetOrdinal("ID_ECU"));
            AppState.DbReader.Close();


            // Memorizzo tutti i parametri relativi alla ECU
            AppState.DbCommand.CommandText = "SELECT * FROM DB_ECU " + "WHERE ID = " + ID_ECU.ToString();
            AppState.DbReader = AppState.DbCommand.ExecuteReader();
            AppState.DbReader.Read();
            Read_DTC = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("READ_DTC"));
            SOL_Cmd = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("SOL_CMD"));
            UBAT_Width = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("UBAT_WIDTH"));
            UBAT_Width_OK = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("UBAT_WIDTH_OK"));
            Request_Flash_Erase = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("REQUEST_FLASH_ERASE"));
            Pulisci_Fault_Cmd = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("PULISCI_FAULT_CMD"));
            Pulisci_Fault_OK = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("PULISCI_FAULT_OK"));
            SOL_State_Cmd = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("SOL_STATE_CMD"));
            SOL_State_OK = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("SOL_STATE_OK"));
            EOL_Allowed_Cmd = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("EOL_ALLOWED_CMD"));
            EOL_Allowed_OK = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("EOL_ALLOWED_OK"));
            Leggi_Memoria_Cmd = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("LEGGI_MEMORIA_CMD"));
            Leggi_Memoria_OK = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("LEGGI_MEMORIA_OK"));
            // The clear command and its expected reply are loaded here too, so WorkerClear_DoWork
            // depends on this method having run.
            AppState.DbReader.Close();


            // Reset before the worker starts so that a result from an earlier run is not shown.
            boResponseOK = false;
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);
            // DoWork runs on a thread-pool thread; RunWorkerCompleted is raised back on the UI
            // thread because the worker is started from it.
            worker.RunWorkerAsync();
        }



        private void DoWork(object sender, DoWorkEventArgs e)
        {
            // Dispatcher.Invoke blocks the worker until the label has been updated on the UI
            // thread.
            UpdateUIDelegate updateLabel = new UpdateUIDelegate(UpdateUIElement);
            Reply canResponse;
            string sAnswer;

            Dispatcher.Invoke(updateLabel, new object[] { this.LabelResult, "RESET USB COMMUNICATION..." });
            // Communication is opened; the path and protocol loaded in Page_Loaded go to the log.
            // Page_Loaded must have filled these values before the worker starts.
            AppState.OpenInterface();
            // Doc and Protocol were set in Page_Loaded before the worker started, so they are read
            // here without locking.
            AppState.AppendLog(Doc + " " + Protocol, true);

            Dispatcher.Invoke(updateLabel, new object[] { this.LabelResult, "Evaluating VBAT2..." });
            int count = 0;
            // Each attempt resets the interface, sends one command and checks whether the reply
            // contains the expected text. The loop stops at the first match or after five
            // attempts; for example, a match on attempt 3 leaves count at 3.
            do
            {
                // Zero manage Timer, Dispacher and Semaphore
                AppState.ResetInterface();
                count++;
                AppState.SendCommand(UBAT_Width);
                AppState.AppendLog("Attempt " + count.ToString() + " - " + UBAT_Width, true);
                sAnswer = AppState.ReadResponse(false).text;
                // Contains accepts the expected text anywhere in the reply, so extra bytes around
                // it do not cause a failure.
                boResponseOK = sAnswer.Contains(UBAT_Width_OK);
                AppState.AppendLog("Result " + boResponseOK.ToString() + " - " + sAnswer, true);
            } while (!boResponseOK & count < 5);


            Dispatcher.Invoke(updateLabel, new object[] { this.LabelResult, "Checking EolAllowed..." });
            count = 0;
            do
            {
                AppState.ResetInterface();
                count++;
                AppState.SendCommand(EOL_Allowed_Cmd);
                AppState.AppendLog("Attempt " + count.ToString() + " - " + EOL_Allowed_Cmd, true);
                // ReadResponseFrame hands back its reply through the out parameter; only its text
                // is examined.
                AppState.ReadResponseFrame(out canResponse, 1000u);
                boResponseOK = canResponse.text.Contains(EOL_Allowed_OK);
                AppState.AppendLog("Result " + boResponseOK.ToString() + " - " + canResponse.text, true);
                if (boResponseOK)
                {
                    // Concateno i byte della risposta a partire dal terzo valore
                    EOL_Data = string.Empty;
                    // For example, a reply text of "A B C D" splits into four tokens, and from
                    // index 2 on "C" and "D" are joined without spaces into "CD". Empty tokens
                    // from repeated spaces add nothing.
                    string[] sValues = canResponse.text.Split(new char[] { ' ' });
                    for (int i = 2; i < sValues.Length; i++)
                    {
                        EOL_Data += sValues[i];
                    }
                    AppState.AppendLog("------------------------------", true);
                    AppState.AppendLog("EOL data: " + EOL_Data, true);
                    AppState.AppendLog("------------------------------", true);
                }
            } while (!boResponseOK & count < 5);

            // This outcome only changes the label: the sequence goes on either way, and later
            // loops overwrite boResponseOK.
            if (boResponseOK)
            {
                Dispatcher.Invoke(updateLabel, new object[] { this.LabelResult, "EolAllowed OK, attempts: " + count.ToString() });
            }
            else
            {
                Dispatcher.Invoke(updateLabel, new object[] { this.LabelResult, "EolAllowed NOT OK, attempts: " + count.ToString() });
            }


            Dispatcher.Invoke(updateLabel, new object[] { this.LabelResult, "VBAT_MIN Check..." });
            count = 0;
            // Repeats the same battery check as the first loop, with its own five attempts.
            do
            {
                AppState.ResetInterface();
                count++;
                AppState.SendCommand(UBAT_Width);
                AppState.AppendLog("Attempt " + count.ToString() + " - " + UBAT_Width, true);
                sAnswer = AppState.ReadResponse(false).text;
                boResponseOK = sAnswer.Contains(UBAT_Width_OK);
                AppState.AppendLog("Result " + boResponseOK.ToString() + " - " + sAnswer, true);
            } while (!boResponseOK & count < 5);


            // ***************************************************
            // **** Lettura delle anomalie presenti nella ECU ****
            // ***************************************************
            count = 0;
            Dispatcher.Invoke(updateLabel, new object[] { this.LabelResult, "Determinig CDTC ..." });
            do
            {
                AppState.ResetInterface();
                count++;
                AppState.SendCommand(Leggi_Memoria_Cmd);
                AppState.AppendLog("Read DTC attempt " + count.ToString() + " - " + Leggi_Memoria_Cmd, true);
                AppState.ReadResponseFrame(out canResponse, 1000u);
                // The outcome of this last loop is what RunWorkerCompleted uses to choose between
                // the result display and the error display.
                boResponseOK = canResponse.text.Contains(Leggi_Memoria_OK);
                AppState.AppendLog("Result " + boResponseOK.ToString() + " - " + canResponse.text, true);
                if (boResponseOK)
                {
                    AppState.AppendLog("------------------------------", false);
                    AppState.AppendLog("DTC response: " + canResponse.text, false);
                    AppState.AppendLog("------------------------------", false);
                }
            } while (!boResponseOK & count < 5);

            // Parses the text of the last attempt even when all five attempts failed. The return
            // value is not used; only the out values reach the fields.
            VerifyValidity(canResponse.text, out boFaultFound, out FaultCount, out DTCList);
        }


        // Visualizzo il risultato dell'analisi
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A worker that threw did not finish the analysis: it is shown as a command error.
            if (e.Error != null)
            {
                AppState.AppendLog(e.Error.ToString(), true);
                boResponseOK = false;
            }
            // Loading errors for the animated image are swallowed so that the results below are
            // still displayed.
            string sLoadingGif = "pack://application:,,,/Resources/loading.gif";
            BitmapImage biLoading;
            try
            {
                biLoading = new BitmapImage();
                biLoading.BeginInit();
                biLoading.UriSource = new Uri(sLoadingGif);
                biLoading.EndInit();
                ImageBehavior.SetAnimatedSource(imageLoading, biLoading);
            }
            catch
            {
            }

            // Clearing the items raises SelectionChanged with index -1. FillTextBoxes handles that
            // through its catch and shows "-".
            listBox.Items.Clear();
            textBoxDTCDescription.Text = string.Empty;
            // Back and clear are enabled whether the analysis succeeded or not.
            ButtonBack.IsEnabled = true;
            this.ButtonClearAnalysis.IsEnabled = true;

            if (boResponseOK)
            {
                this.ButtonClearAnalysis.IsEnabled = true;
                myUri = new Uri("pack://application:,,,/Resources/comm_ok.png");
                bitmapimage = new BitmapImage(myUri);
                imageCommState.Source = bitmapimage;
                // FaultCount is the number of non-zero code pairs that VerifyValidity decoded.
                textBoxFaultCount.Text = FaultCount.ToString();

                if (FaultCount > 0)
                {
                    myUri = new Uri("pack://application:,,,/Resources/fault.png");
                    bitmapimage = new BitmapImage(myUri);
                    imageFaultState.Source = bitmapimage;
                    LabelFaultState.Content = "Trouble codes found";
                }
                else
                {
                    myUri = new Uri("pack://application:,,,/Resources/no_fault.png");
                    bitmapimage = new BitmapImage(myUri);
                    imageFaultState.Source = bitmapimage;
                    LabelFaultState.Content = "No trouble codes";
                }

                LabelResult.Content = "Analisis Completed";

                // Zero also covers a reply whose count byte is non-zero but whose pairs are all
                // zero; one placeholder item is shown in that case.
                if (FaultCount == 0)
                {
                    ListBoxItem lbItem = new ListBoxItem();
                    lbItem.Content = "NO_FAULT_CODES_FOUND";
                    listBox.Items.Add(lbItem);
                    textBoxDTCDescription.Text = "NO_FAULT";
                }
                else
                {
                    //Concateno per singola descrizione dei dati presenti nel vettore
                    bool boOK = true;

                    // Items are added in DTCList order, so a list index maps directly onto a
                    // DTCList index.
                    foreach (Record Fault in DTCList)
                    {
                        ListBoxItem lbItem = new ListBoxItem();
                        lbItem.Content = Fault.Id + " : " + Fault.Title + "\n";
                        listBox.Items.Add(lbItem);
                        // boOK stays true only if every entry reports Found. One entry without it
                        // triggers the lookup prompt.
                        boOK = boOK & Fault.Found;
                    }
                    // Setting the index raises SelectionChanged, which also calls FillTextBoxes for
                    // entry 0.
                    listBox.SelectedIndex = 0;
                    // FillTextBoxes on the next lines replaces this with the Description of entry
                    // 0.
                    textBoxDTCDescription.Text = DTCList[0].Id;
                    iItem = 0;

                    FillTextBoxes(iItem);

                    // The prompt appears only when at least one entry reports Found as false.
                    if (boOK == false)
                    {
                        MessageBoxResult result = MessageBox.Show("Do you want to look up the trouble codes?", "DTC AIRBAG", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                        if (result == MessageBoxResult.Yes)
                        {
                            string sSearch = "https://dtc-help.example/search?q=";
                            foreach (Record Fault in DTCList)
                            {
                                if (!Fault.Found)
                                {
                                    // Only entries without Found are added, each followed by a
                                    // space.
                                    sSearch = sSearch + Fault.Id + " " + Fault.Title + " ";
                                }
                            }
                            // Navigates this page's frame to the built web address. The page is
                            // left, but the navigation journal keeps it.
                            NavigationService.Navigate(new Uri(sSearch));
                        }
                    }
                }
            }
            else
            {
                // Reached when the final fault-memory loop never matched or the worker threw.
                LabelResult.Content = "ERRORE_COMANDO";
                myUri = new Uri("pack://application:,,,/Resources/comm_error.png");
                bitmapimage = new BitmapImage(myUri);
                imageCommState.Source = bitmapimage;
                listBox.Items.Clear();
                ListBoxItem lbItem = new ListBoxItem();
                lbItem.Content = "ERRORE_COMANDO";
                listBox.Items.Add(lbItem);
                textBoxDTCDescription.Text = "ERRORE_COMANDO";
            }
        }




        private void UpdateUIElement(System.Windows.Controls.Control ctlControl, string Text)
        {
            // Callers pass only LabelResult, so the cast to Label matches every use shown.
            Label LabelControl = ctlControl as Label;
            LabelControl.Content = Text;
        }






        // ************************************
        // ***** VALORE INVALIDO CONTROLLO ****
        // ************************************
        private bool VerifyValidity(string inp, out bool boComplete, out int cou, out List<Record> List)
        {
            // Cleans the reply and maps it to Records. An empty reply gives NO_RESPONSE, a reply
            // shorter than five characters gives an empty Record, and a reply starting with "XXXX"
            // gives NO_RESPONSE; these return false. Otherwise the first two characters are
            // dropped and the tokens become bytes. The first byte is the expected count, and each
            // following pair that is not two zeros becomes a Record.
            bool iRes;
            boComplete = false;
            cou = 0;
            List = new List<Record>();
            List.Clear();

            // Carriage returns and '>' become spaces, so they act as token separators or are
            // trimmed away.
            inp = inp.Replace('\r', ' ');
            inp = inp.Replace('>', ' ');
            inp = inp.Trim();

            sResponse = inp;



            //La stringa è vuota
            if (inp == string.Empty)
            {
                boComplete = false;
                cou = 0;
                List.Add(new Record("NO_RESPONSE"));
                iRes = false;
            }
            else
            //risposta minore di 5 caratteri
            if (inp.Length < 5)
            {
                boComplete = false;
                cou = 0;
                List.Add(new Record());
                iRes = false;
            }
            else
            //stringa con inizio XXXX
            {
                // Safe because inp has at least five characters here.
                string Header = inp.Substring(0, 4);
                if (Header == "XXXX")
                {
                    boComplete = false;
                    cou = 0;
                    List.Add(new Record("NO_RESPONSE"));
                    iRes = false;
                }
                else
                {
                    byte[] byBuffer;
                    try
                    {
                        // After Trim, inp has at least five characters and ends in a non-space.
                        // Dropping two leaves at least one token, so byBuffer[0] exists below.
                        sResponse = inp.Remove(0, 2);
                        sResponse = sResponse.Trim();
                        StringSplitOptions sso = StringSplitOptions.RemoveEmptyEntries;
                        //Memorizzo i valori separati con lo 'spazio' in un Array
                        char[] separators = new char[] { ' ' };
                        String[] saValuesBatch = sResponse.Split(separators, sso);
                        int i =  0;

                        // Valorizzo l'array di byte in base alla lista di valori memorizzata nella stinga
                        byBuffer = new byte[saValuesBatch.Length];
                        foreach (string value in saValuesBatch)
                        {
                            //Converte a bytes from the batch
                            byBuffer[i] = (byte)AppState.ParseHexByte(value);
                            i++;
                        }
                    }
                    catch
                    {
                        // Any parsing error returns at once with no decoded entries and a false
                        // result.
                        boComplete = false;
                        cou = 0;
                        List.Add(new Record("NO_RESPONSE"));
                        iRes = false;
                        return iRes;
                    }


                    //Processo gli elementi del buffer
                    byte Length = byBuffer[0];
                    // A zero count returns true with a NO_FAULT_CODES_FOUND placeholder but sets
                    // cou to 0, so the caller still shows no faults.
                    if (Length == 0)
                    {
                        boComplete = true;
                        cou = 0;
                        List.Add(new Record("NO_FAULT_CODES_FOUND"));
                        iRes = true;
                    }
                    else
                    {

                        // Pairs start at index 1; a trailing byte without its pair is ignored.
                        for (int index = 1; index + 1 < byBuffer.Length; index = index + 2)
                        {
                            // A pair of two zeros is treated as an empty slot and is not counted.
                            if ((byBuffer[index] == 0) & (byBuffer[index + 1] == 0))
                            {
                                //no-fault found so skip entry
                            }
                            else
                            {
                                List.Add(new Record(byBuffer[index], byBuffer[index + 1], 0));
                            }
                        }

                        if (List.Count == Length) // Good entry can define to what is available to be decoded.
                        {
                            boComplete = true;
                            cou = List.Count;
                            iRes = true;
                        }
                        else
                        {
                            // For example, a count of 3 with only two non-zero pairs sets
                            // boComplete to false. cou is still 2 and the method still returns
                            // true.
                            boComplete = false;
                            cou = List.Count;
                            iRes = true;
                        }
                    }
                }

            }
            return iRes;
        }





        // *******************************
        // ***** VISUALIZZA ERRORI *******
        // *******************************
        private void FillTextBoxes(int index)
        {
            // An index of -1, an index past the end, or a DTCList not yet filled throws here, and
            // the catch shows "-" in all three fields.
            try
            {
                textBoxDTCDescription.Text = DTCList[index].Description;
                textBlockDTCCode.Text = DTCList[index].Code;
                textBlockDTCDetail.Text = DTCList[index].Subtitle;
            }
            catch
            {
                textBoxDTCDescription.Text = "-";
                textBlockDTCCode.Text = "-";
                textBlockDTCDetail.Text = "-";
            }
        }



        /// <summary>
        /// SelectedIndex is -1 when the list is cleared. FillTextBoxes handles that case.
        /// </summary>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With only a placeholder item in the list, selecting it reads DTCList[0], whichever
            // record the last parse left there.
            iItem = listBox.SelectedIndex;
            FillTextBoxes(iItem);
        }



        //worker thread per cancellare i DTC
        void WorkerClear_DoWork(object sender, DoWorkEventArgs e)
        {
            // Uses the same retry pattern as DoWork: up to five attempts, stopping at the first
            // reply that contains Pulisci_Fault_OK.
            UpdateUIDelegate updateLabel = new UpdateUIDelegate(UpdateUIElement);
            int count = 0;
            string sAnswer;

            this.Dispatcher.Invoke(updateLabel, new object[] { this.LabelResult, "Deleting trouble codes" });
            do
            {
                AppState.ResetInterface();
                count++;
                AppState.SendCommand(Pulisci_Fault_Cmd);
                AppState.AppendLog("Clear attempt " + count.ToString() + " - " + Pulisci_Fault_Cmd, true);
                sAnswer = AppState.ReadResponse(false).text;
                // Written from this worker thread and read by WorkerClear_RunWorkerCompleted once
                // the worker ends.
                boResponseOK = sAnswer.Contains(Pulisci_Fault_OK);
                AppState.AppendLog("Result " + boResponseOK.ToString() + " - " + sAnswer, true);
            } while (!boResponseOK & count < 5);

            // Shown after the loop, whatever the outcome; the completion handler then replaces it
            // with the result.
            Dispatcher.Invoke(updateLabel, new object[] { this.LabelResult, "VERIFICA OPERAZIONE ..." });
        }



        void WorkerClear_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The clear button is enabled again here, which ends the lockout set in
            // ButtonClearAnalysis_Click.
            this.ButtonClearAnalysis.IsEnabled = true;

            // On success, the display is reset to the no-fault state without reading the ECU
            // again.
            if (boResponseOK)
            {
                myUri = new Uri("pack://application:,,,/Resources/comm_ok.png");
                bitmapimage = new BitmapImage(myUri);
                imageCommState.Source = bitmapimage;
                textBoxFaultCount.Text = "0";
                myUri = new Uri("pack://application:,,,/Resources/no_fault.png");
                bitmapimage = new BitmapImage(myUri);
                imageFaultState.Source = bitmapimage;
                LabelFaultState.Content = "No trouble codes";
                LabelResult.Content = "Trouble codes have been deleted";
                listBox.Items.Clear();
                ListBoxItem lbItem = new ListBoxItem();
                lbItem.Content = "NO_FAULT_CODES_FOUND";
                listBox.Items.Add(lbItem);
                textBoxDTCDescription.Text = "NO_FAULT";
            }
            else
            {
                myUri = new Uri("pack://application:,,,/Resources/comm_error.png");
                bitmapimage = new BitmapImage(myUri);
                imageCommState.Source = bitmapimage;
                // The earlier fault list stays on screen, so the codes that were not cleared
                // remain visible.
                LabelResult.Content = "Trouble codes cannot delete";
            }
        }



        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // GoBack throws InvalidOperationException when there is no back entry, for example
                // after Page_Loaded emptied the journal.
                NavigationService.GoBack();
            }
            catch
            {
                // Falls back to a new selection page when there is no page to go back to.
                Selection_ECU selection = new Selection_ECU(true);
                NavigationService.Navigate(selection);
            }
        }



        private void ButtonClearAnalysis_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled so a second clear cannot start while one is running.
            // "No" or WorkerClear_RunWorkerCompleted enables it again.
            this.ButtonClearAnalysis.IsEnabled = false;
            // The clear only starts after this question is confirmed.
            MessageBoxResult result = MessageBox.Show("Do you wanto to eliminate the Trouble Code?", "DTC AIRBAG", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (result == MessageBoxResult.Yes)
            {
                MessageBox.Show("Keep the ignition on while the trouble codes are deleted", "DTC AIRBAG", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                //Worker che mi invia un dato asincrono mentre il processo continua
                workerClear = new BackgroundWorker();
                workerClear.DoWork += new DoWorkEventHandler(WorkerClear_DoWork);
                workerClear.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkerClear_RunWorkerCompleted);
                workerClear.RunWorkerAsync();
            }
            else
            {
                this.ButtonClearAnalysis.IsEnabled = true;
            }
        }
    }
}
