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
        private BitmapImage bitmapimage;
        private Uri myUri;
        private BackgroundWorker worker;
        private BackgroundWorker workerStart;
        private bool boResponseOK;
        private string sResponse;
        private bool boFaultFound;
        private int FaultCount;
        private List<DTCEntry> DTCList;
        private int iItem;
        private bool NOT_File = false;
        private delegate void UpdateUIDelegate(System.Windows.Controls.Control ctlControl, string Text);
        public dtc_Airbag(bool EntryMenu)
        {
            this.InitializeComponent();
            // When true, Page_Loaded clears the navigation history.
            NOT_File = EntryMenu;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (NOT_File == true)
            {
                // Cancello tutti i riferimenti alle pagine precedenti in modo che indietro porti il menù utente senza passare per l'analisi
                NavigationService.RemoveBackEntry();
                while (NavigationService.RemoveBackEntry() != null)
                {
                }
            }

            MainWindow.WriteLog("**********************************", false);
            MainWindow.WriteLog("DTC AIRBAG", false);
            MainWindow.WriteLog("**********************************", false);

            // Recupero dalla tabella DB_OBD i parametri della ECU selezionata
            MainWindow.sqlCommand.CommandText = "SELECT * FROM DB_OBD" + " WHERE ID = " + MainWindow.fileECU.Current_ECU.ToString();
            // The reader is shared through MainWindow and is closed before the next command reuses
            // it.
            MainWindow.sqlDataReader = MainWindow.sqlCommand.ExecuteReader();
            MainWindow.sqlDataReader.Read();
            MainWindow.Part_2_DTC_Path = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("DOC"));
            MainWindow.Part_2_Protocol = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("PROTOCOL"));
            MainWindow.Current_ECU_ID = MainWindow.sqlDataReader.GetInt32(MainWindow.sqlDataReader.GetOrdinal("ID_ECU"));
            MainWindow.sqlDataReader.Close();


            // Memorizzo tutti i parametri relativi alla ECU
            MainWindow.sqlCommand.CommandText = "SELECT * FROM DB_ECU " + "WHERE ID = " + MainWindow.Current_ECU_ID.ToString();
            MainWindow.sqlDataReader = MainWindow.sqlCommand.ExecuteReader();
            MainWindow.sqlDataReader.Read();
            MainWindow.Part_2_DTC_Cmd = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("READ_DTC"));
            MainWindow.Part_2_SOL_Cmd = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("SOL_CMD"));
            MainWindow.Part_2_UBAT_Width = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("UBAT_WIDTH"));
            MainWindow.Part_2_UBAT_WidthOK = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("UBAT_WIDTH_OK"));
            MainWindow.Part_2_Request_Flash_Erase = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("REQUEST_FLASH_ERASE"));
            MainWindow.Part_2_Pulisci_Memoria = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("PULISCI_FAULT_CMD"));
            MainWindow.Part_2_Pulisci_MemoriaOK = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("PULISCI_FAULT_OK"));
            MainWindow.Part_2_SOL_State = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("SOL_STATE_CMD"));
            MainWindow.Part_2_SOL_StateOK = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("SOL_STATE_OK"));
            MainWindow.Part_2_EOL_Cmd = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("EOL_ALLOWED_CMD"));
            MainWindow.Part_2_EOL_CmdOK = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("EOL_ALLOWED_OK"));
            MainWindow.Part_2_Leggi_Memoria = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("LEGGI_MEMORIA_CMD"));
            MainWindow.Part_2_Leggi_MemoriaOK = MainWindow.sqlDataReader.GetString(MainWindow.sqlDataReader.GetOrdinal("LEGGI_MEMORIA_OK"));
            MainWindow.sqlDataReader.Close();


            // The flag is cleared before the worker starts, so a value from an earlier run cannot
            // leak into the result.
            boResponseOK = false;
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);
            worker.RunWorkerAsync();
        }



        private void DoWork(object sender, DoWorkEventArgs e)
        {
            UpdateUIDelegate thisAssignment = new UpdateUIDelegate(UpdateUIElement);
            CANResponse canResponse;
            string sAnswer;

            // DoWork runs off the UI thread, so label updates go through the Dispatcher. Invoke
            // blocks until the label is set, so the text shows before the bus step starts.
            Dispatcher.Invoke(thisAssignment, new object[] { this.LabelResult, "RESET USB COMMUNICATION..." });
            // Communication is set up with the path and protocol loaded in Page_Loaded.
            // Page_Loaded must have filled these values before the worker starts.
            MainWindow.InitCommunication(MainWindow.Part_2_DTC_Path, MainWindow.Part_2_Protocol, MainWindow.ComPort);

            Dispatcher.Invoke(thisAssignment, new object[] { this.LabelResult, "Evaluating VBAT2..." });
            int count = 0;
            do
            {
                // Zero manage Timer, Dispacher and Semaphore
                MainWindow.Py_CAN_Thread_Managment.Zero_UsbCanManagment();
                count++;
                MainWindow.Py_CAN_Thread_Managment.Dispatch_CAN_Message(MainWindow.Part_2_UBAT_Width);
                MainWindow.DebugLog("Attempt " + count.ToString() + " - " + MainWindow.Part_2_UBAT_Width);
                sAnswer = MainWindow.ReadResponse(false).Text;
                boResponseOK = sAnswer.Contains(MainWindow.Part_2_UBAT_WidthOK);
                MainWindow.DebugLog("Result " + boResponseOK.ToString() + " - " + sAnswer);
            } while (!boResponseOK & count < 5);


            // A failed supply check does not stop the sequence. Only the last step, the trouble
            // code read, decides what RunWorkerCompleted shows.
            Dispatcher.Invoke(thisAssignment, new object[] { this.LabelResult, "Checking EolAllowed..." });
            count = 0;
            do
            {
                MainWindow.Py_CAN_Thread_Managment.Zero_UsbCanManagment();
                count++;
                MainWindow.Py_CAN_Thread_Managment.Dispatch_CAN_Message(MainWindow.Part_2_EOL_Cmd);
                MainWindow.DebugLog("Attempt " + count.ToString() + " - " + MainWindow.Part_2_EOL_Cmd);
                MainWindow.Py_CAN_Thread_Managment.Read_CAN_Message(out canResponse, 1000u);
                boResponseOK = canResponse.Text.Contains(MainWindow.Part_2_EOL_CmdOK);
                MainWindow.DebugLog("Result " + boResponseOK.ToString() + " - " + canResponse.Text);
                if (boResponseOK)
                {
                    // Concateno i byte della risposta a partire dal terzo valore
                    MainWindow.Part_2_EOL_Data = string.Empty;
                    string[] sValues = canResponse.Text.Split(new char[] { ' ' });
                    // Tokens from the third one on are joined with no separator. For example, "A B
                    // C D" gives "CD".
                    for (int i = 2; i < sValues.Length; i++)
                    {
                        MainWindow.Part_2_EOL_Data += sValues[i];
                    }
                    MainWindow.DebugLog("------------------------------");
                    MainWindow.DebugLog("EOL data: " + MainWindow.Part_2_EOL_Data);
                    MainWindow.DebugLog("------------------------------");
                }
            } while (!boResponseOK & count < 5);

            if (boResponseOK)
            {
                Dispatcher.Invoke(thisAssignment, new object[] { this.LabelResult, "EolAllowed OK, attempts: " + count.ToString() });
            }
            else
            {
                Dispatcher.Invoke(thisAssignment, new object[] { this.LabelResult, "EolAllowed NOT OK, attempts: " + count.ToString() });
            }


            // Same command and expected reply as the first supply check. This result is
            // overwritten by the trouble code read below.
            Dispatcher.Invoke(thisAssignment, new object[] { this.LabelResult, "VBAT_MIN Check..." });
            count = 0;
            do
            {
                MainWindow.Py_CAN_Thread_Managment.Zero_UsbCanManagment();
                count++;
                MainWindow.Py_CAN_Thread_Managment.Dispatch_CAN_Message(MainWindow.Part_2_UBAT_Width);
                MainWindow.DebugLog("Attempt " + count.ToString() + " - " + MainWindow.Part_2_UBAT_Width);
                sAnswer = MainWindow.ReadResponse(false).Text;
                boResponseOK = sAnswer.Contains(MainWindow.Part_2_UBAT_WidthOK);
                MainWindow.DebugLog("Result " + boResponseOK.ToString() + " - " + sAnswer);
            } while (!boResponseOK & count < 5);


            // ***************************************************
            // **** Lettura delle anomalie presenti nella ECU ****
            // ***************************************************
            count = 0;
            Dispatcher.Invoke(thisAssignment, new object[] { this.LabelResult, "Determinig CDTC ..." });
            do
            {
                MainWindow.Py_CAN_Thread_Managment.Zero_UsbCanManagment();
                count++;
                MainWindow.Py_CAN_Thread_Managment.Dispatch_CAN_Message(MainWindow.Part_2_Leggi_Memoria);
                MainWindow.DebugLog("Read DTC attempt " + count.ToString() + " - " + MainWindow.Part_2_Leggi_Memoria);
                MainWindow.Py_CAN_Thread_Managment.Read_CAN_Message(out canResponse, 1000u);
                boResponseOK = canResponse.Text.Contains(MainWindow.Part_2_Leggi_MemoriaOK);
                MainWindow.DebugLog("Result " + boResponseOK.ToString() + " - " + canResponse.Text);
                if (boResponseOK)
                {
                    MainWindow.WriteLog("------------------------------", false);
                    MainWindow.WriteLog("DTC response: " + canResponse.Text, false);
                    MainWindow.WriteLog("------------------------------", false);
                }
            } while (!boResponseOK & count < 5);

            // canResponse holds the reply to the last attempt, so it is parsed even when no
            // attempt matched the expected reply. In that case boResponseOK stays false and
            // RunWorkerCompleted shows the command error instead of these results.
            VerifyValidity(canResponse.Text, out boFaultFound, out FaultCount, out DTCList);
        }


        // Visualizzo il risultato dell'analisi
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string sLoadingGif = "pack://application:,,,/Resources/loading.gif";
            BitmapImage biLoading;
            // A failure loading the animation is ignored, so the results below are still shown.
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

            // Clearing the items raises SelectionChanged with index -1. CBresults handles that
            // through its catch and shows "-".
            listBox.Items.Clear();
            textBox1.Text = string.Empty;
            ButtonBack.IsEnabled = true;
            this.ButtonClearAnalysis.IsEnabled = true;

            if (boResponseOK)
            {
                this.ButtonClearAnalysis.IsEnabled = true;
                myUri = new Uri("pack://application:,,,/Resources/comm_ok.png");
                bitmapimage = new BitmapImage(myUri);
                imageCommState.Source = bitmapimage;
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

                if (FaultCount == 0)
                {
                    ListBoxItem lbItem = new ListBoxItem();
                    lbItem.Content = "NO_FAULT_CODES_FOUND";
                    listBox.Items.Add(lbItem);
                    textBox1.Text = "NO_FAULT";
                }
                else
                {
                    //Concateno per singola descrizione dei dati presenti nel vettore
                    bool boOK = true;

                    foreach (DTCEntry Fault in DTCList)
                    {
                        ListBoxItem lbItem = new ListBoxItem();
                        lbItem.Content = Fault.DTCDescrizioneByte1 + " : " + Fault.DTCDescrizioneByte2 + "\n";
                        listBox.Items.Add(lbItem);
                        // boOK stays true only if every entry reports DTC_OK. One entry without it
                        // triggers the lookup prompt.
                        boOK = boOK & Fault.DTC_OK;
                    }
                    // Setting the index raises SelectionChanged, which also calls CBresults for
                    // entry 0.
                    listBox.SelectedIndex = 0;
                    textBox1.Text = DTCList[0].DTCDescrizioneByte1;
                    iItem = 0;

                    CBresults(iItem);

                    if (boOK == false)
                    {
                        MessageBoxResult result = MessageBox.Show("Do you want to look up the trouble codes?", "DTC AIRBAG", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                        if (result == MessageBoxResult.Yes)
                        {
                            string sSearch = "https://dtc-help.example/search?q=";
                            foreach (DTCEntry Fault in DTCList)
                            {
                                if (!Fault.DTC_OK)
                                {
                                    // Only entries without DTC_OK are added, each followed by a
                                    // space.
                                    sSearch = sSearch + Fault.DTCDescrizioneByte1 + " " + Fault.DTCDescrizioneByte2 + " ";
                                }
                            }
                            NavigationService.Navigate(new Uri(sSearch));
                        }
                    }
                }
            }
            else
            {
                LabelResult.Content = "ERRORE_COMANDO";
                myUri = new Uri("pack://application:,,,/Resources/comm_error.png");
                bitmapimage = new BitmapImage(myUri);
                imageCommState.Source = bitmapimage;
                listBox.Items.Clear();
                ListBoxItem lbItem = new ListBoxItem();
                lbItem.Content = "ERRORE_COMANDO";
                listBox.Items.Add(lbItem);
                textBox1.Text = "ERRORE_COMANDO";
            }
        }




        /// <summary>
        /// The control is cast to Label before its Content is set, so only Label controls are
        /// passed in.
        /// </summary>
        private void UpdateUIElement(System.Windows.Controls.Control ctlControl, string Text)
        {
            Label LabelControl = ctlControl as Label;
            LabelControl.Content = Text;
        }






        // ************************************
        // ***** VALORE INVALIDO CONTROLLO ****
        // ************************************
        private bool VerifyValidity(string inp, out bool boComplete, out int cou, out List<DTCEntry> List)
        {
            bool iRes;
            boComplete = false;
            cou = 0;
            List = new List<DTCEntry>();
            List.Clear();

            // Carriage returns and '>' characters are blanked out before trimming. Only
            // space-separated byte tokens should be left.
            inp = inp.Replace('\r', ' ');
            inp = inp.Replace('>', ' ');
            inp = inp.Trim();

            sResponse = inp;



            //La stringa è vuota
            if (inp == string.Empty)
            {
                boComplete = false;
                cou = 0;
                List.Add(new DTCEntry("NO_RESPONSE"));
                iRes = false;
            }
            else
            //risposta minore di 5 caratteri
            if (inp.Length < 5)
            {
                boComplete = false;
                cou = 0;
                List.Add(new DTCEntry());
                iRes = false;
            }
            else
            //stringa con inizio XXXX
            {
                string Header = inp.Substring(0, 2);
                if (Header == "XXXX")
                {
                    boComplete = false;
                    cou = 0;
                    List.Add(new DTCEntry("NO_RESPONSE"));
                    iRes = false;
                }
                else
                {
                    byte[] byBuffer;
                    try
                    {
                        // The first two characters are dropped before the rest is split on spaces
                        // into hex tokens.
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
                            byBuffer[i] = MainWindow.FromHexStr2(value);
                            i++;
                        }
                    }
                    catch
                    {
                        boComplete = false;
                        cou = 0;
                        List.Add(new DTCEntry("NO_RESPONSE"));
                        iRes = false;
                        return iRes;
                    }


                    //Processo gli elementi del buffer
                    byte Length = byBuffer[0];
                    if (Length == 0)
                    {
                        boComplete = true;
                        cou = 0;
                        List.Add(new DTCEntry("NO_FAULT_CODES_FOUND"));
                        iRes = true;
                    }
                    else
                    {

                        for (int index = 1; index < byBuffer.Length; index = index + 2)
                        {
                            // A 00 00 pair is an empty slot. It is skipped, so it does not count
                            // toward Length.
                            if ((byBuffer[index] == 0) & (byBuffer[index + 1] == 0))
                            {
                                //no-fault found so skip entry
                            }
                            else
                            {
                                List.Add(new DTCEntry(byBuffer[index], byBuffer[index + 1]));
                            }
                        }

                        // The result is complete only when the decoded pairs match the reported
                        // count. cou is the number actually decoded either way, and FaultCount in
                        // the UI comes from it, not from the header byte.
                        if (List.Count == Length) // Good entry can define to what is available to be decoded.
                        {
                            boComplete = true;
                            cou = List.Count;
                            iRes = true;
                        }
                        else
                        {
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
        private void CBresults(int index)
        {
            try
            {
                textBox1.Text = DTCList[index].DTCDescrizione;
                textBlockDTCCode.Text = DTCList[index].DTCCode;
                textBlockDTCDetail.Text = DTCList[index].DTCDettaglio;
            }
            catch
            {
                textBox1.Text = "-";
                textBlockDTCCode.Text = "-";
                textBlockDTCDetail.Text = "-";
            }
        }



        /// <summary>
        /// SelectedIndex is -1 when the list is cleared. CBresults handles that case.
        /// </summary>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            iItem = listBox.SelectedIndex;
            CBresults(iItem);
        }



        //worker thread per cancellare i DTC
        void WorkerStart_DoWork(object sender, DoWorkEventArgs e)
        {
            UpdateUIDelegate thisAssignment = new UpdateUIDelegate(UpdateUIElement);
            int count = 0;
            string sAnswer;

            // This shares boResponseOK with the read worker. The completion handler reads the
            // value left by the last clear attempt.
            this.Dispatcher.Invoke(thisAssignment, new object[] { this.LabelResult, "Deleting trouble codes" });
            do
            {
                MainWindow.Py_CAN_Thread_Managment.Zero_UsbCanManagment();
                count++;
                MainWindow.Py_CAN_Thread_Managment.Dispatch_CAN_Message(MainWindow.Part_2_Pulisci_Memoria);
                MainWindow.DebugLog("Clear attempt " + count.ToString() + " - " + MainWindow.Part_2_Pulisci_Memoria);
                sAnswer = MainWindow.ReadResponse(false).Text;
                boResponseOK = sAnswer.Contains(MainWindow.Part_2_Pulisci_MemoriaOK);
                MainWindow.DebugLog("Result " + boResponseOK.ToString() + " - " + sAnswer);
            } while (!boResponseOK & count < 5);

            Dispatcher.Invoke(thisAssignment, new object[] { this.LabelResult, "VERIFICA OPERAZIONE ..." });
        }



        void WorkerStart_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.ButtonClearAnalysis.IsEnabled = true;

            // Success is judged only from the reply to the clear command. The codes are not read
            // again, and the display is simply reset to show zero faults.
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
                textBox1.Text = "NO_FAULT";
            }
            else
            {
                myUri = new Uri("pack://application:,,,/Resources/comm_error.png");
                bitmapimage = new BitmapImage(myUri);
                imageCommState.Source = bitmapimage;
                LabelResult.Content = "Trouble codes cannot delete";
            }
        }



        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NavigationService.GoBack();
            }
            catch
            {
                Selection_ECU selection = new Selection_ECU(true);
                NavigationService.Navigate(selection);
            }
        }



        private void ButtonClearAnalysis_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled so a second clear cannot start while one is running.
            // WorkerStart_RunWorkerCompleted enables it again.
            this.ButtonClearAnalysis.IsEnabled = false;
            MessageBoxResult result = MessageBox.Show("Do you wanto to eliminate the Trouble Code?", "DTC AIRBAG", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (result == MessageBoxResult.Yes)
            {
                MessageBox.Show("Keep the ignition on while the trouble codes are deleted", "DTC AIRBAG", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                //Worker che mi invia un dato asincrono mentre il processo continua
                workerStart = new BackgroundWorker();
                workerStart.DoWork += new DoWorkEventHandler(WorkerStart_DoWork);
                workerStart.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkerStart_RunWorkerCompleted);
                workerStart.RunWorkerAsync();
            }
        }
    }
}
