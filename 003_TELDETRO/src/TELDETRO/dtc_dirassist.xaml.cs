using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using WpfAnimatedGif;

namespace TELDETRO
{
    /// <summary>
    /// Interaction logic for dtc_dirassist.xaml
    /// </summary>
    public sealed partial class dtc_dirassist : Page
    {

        //***********************************************************
        //***********************************************************
        // Variable temporaire désignant le code d'identification et sa réception

        private BitmapImage _imgDefaut;
        private Uri _imageuri;

        /// <summary>
        /// A new worker is made on every load and every clear. Results come back only through the
        /// fields above.
        /// </summary>
        private BackgroundWorker _Bworker1;
        private BackgroundWorker _Bworker2;
        /// <summary>
        /// This flag is shared by both workers. Each RunWorkerCompleted handler reads whatever its
        /// own DoWork left here last.
        /// </summary>
        private bool _Réponse_TRUE;
        /// <summary>
        /// This field is written both by the worker loops and by decode_request_dtc, which stores
        /// the cleaned reply here.
        /// </summary>
        private string _strResponse;
        private bool _defautPresent;
        /// <summary>
        /// This holds the count returned by decode_request_dtc. It drives the fault or no-fault
        /// branch and the list contents.
        /// </summary>
        private int _nbrdefaut;
        private List<dtc_elt> _dtcelt;
        /// <summary>
        /// This is the index into _dtcelt shown in the detail fields. It is -1 while nothing is
        /// selected.
        /// </summary>
        private int _indexdtcselected;

        delegate void delegate_view_country(Control viewport, string data);

        /// <summary>
        /// This holds the clearJournal argument. When true, the navigation history is emptied on
        /// load.
        /// </summary>
        private bool ISPERCENT = false;

        //***********************************************************
        //***********************************************************
        //Function pour initialisé le process
        public dtc_dirassist(bool clearJournal)
        {
            InitializeComponent();
            ISPERCENT = clearJournal;
        }

        //***********************************************************
        //***********************************************************
        //Function au demarrage de la page
        private void P_Loaded(object sender, RoutedEventArgs e)
        {
            JournalEntry x;

            // With clearJournal set, every back entry is removed. Precedent's GoBack then throws
            // and falls back to a new Selection_ECU.
            if (ISPERCENT)
                while ((x = NavigationService.RemoveBackEntry()) != null)
                    ;
            

            MainWindow.Ecriture_Start_Process(UIquestion.Content.ToString(), false);
            MainWindow.Ecriture_Stop_Process(UIquestion.Content.ToString(), false);
            MainWindow.Ecriture_Start_Process(UIquestion.Content.ToString(), false);

            MainWindow.conn.CommandText = "SELECT ECU FROM Equipement_Auto_DataVoiture WHERE ID = " + MainWindow.cpt.ID.ToString();
            MainWindow.db_data = MainWindow.conn.ExecuteReader();
            MainWindow.db_data.Read();
            MainWindow.szEcuHardwarePartNumber = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("ECU_HARDWARE_NR"));
            MainWindow.szEcuSoftwarePartNumber = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("ECU_SOFTWARE_NR"));
            MainWindow.iEcuID = MainWindow.db_data.GetInt32(MainWindow.db_data.GetOrdinal("ID"));
            MainWindow.db_data.Close();

            // Frames and expected replies come from Description_Software columns whose names do
            // not match their use: CIT_INDEX/HW_REF_APPLI_A are the session request and its reply,
            // KCA_TAGNAME/INJECTOR_TYPE the DTC read, NBR_CYLINDER/REPROG_SUPPORT the stop,
            // HW_REF_APPLI_C/D the clear. Reassigning a column changes what is sent on the serial
            // link.
            MainWindow.conn.CommandText = "SELECT REVISION_CODE,ASSEMBLY_CODE,CIT_INDEX,HW_REF_APPLI_A,HW_REF_APPLI_B,HW_REF_APPLI_C,HW_REF_APPLI_D,INTERNAL_FREESCALE_TAGNAME,VW_TYPE,KCA_TAGNAME,INJECTOR_TYPE,NBR_CYLINDER,REPROG_SUPPORT FROM Description_Software WHERE ID =" + MainWindow.iEcuID.ToString();
            MainWindow.db_data = MainWindow.conn.ExecuteReader();
            MainWindow.db_data.Read();
            MainWindow.szREVISION_CODE = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("REVISION_CODE"));
            MainWindow.szASSEMBLY_CODE = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("ASSEMBLY_CODE"));
            MainWindow.frame_echg_dgse_session = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("CIT_INDEX"));
            MainWindow.rep_echg_dgse_session = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("HW_REF_APPLI_A"));
            MainWindow.szHW_REF_APPLI_B = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("HW_REF_APPLI_B"));
            MainWindow.frame_request_clear_dtc = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("HW_REF_APPLI_C"));
            MainWindow.frame_request_clear_dtc_response = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("HW_REF_APPLI_D"));
            MainWindow.szINTERNAL_FREESCALE_TAGNAME = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("INTERNAL_FREESCALE_TAGNAME"));
            MainWindow.szVW_TYPE = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("VW_TYPE"));
            MainWindow.frame_request_dtc = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("KCA_TAGNAME"));
            MainWindow.rep_request_dtc = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("INJECTOR_TYPE"));
            MainWindow.frame_stop = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("NBR_CYLINDER"));
            MainWindow.rep_stop = MainWindow.db_data.GetString(MainWindow.db_data.GetOrdinal("REPROG_SUPPORT"));
            MainWindow.db_data.Close();

            _Réponse_TRUE = false;
            _Bworker1 = new BackgroundWorker();
            _Bworker1.DoWork += bworker1_DoWork;
            _Bworker1.RunWorkerCompleted += bworker1_RunWorkerCompleted;
            _Bworker1.RunWorkerAsync();
        }

        void bworker1_DoWork(object sender, DoWorkEventArgs e)
        {
            uint uiresult = 0;
            Class_SerialPort_fct_return getTesterPresent;
            delegate_view_country deleg = new delegate_view_country(view);

            // The worker thread must not touch controls directly, so status text goes through
            // Dispatcher.Invoke and runs on the UI thread.
            Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Start Process in Progress" });


            MainWindow.Ecriture(MainWindow.szEcuHardwarePartNumber, MainWindow.szEcuSoftwarePartNumber, MainWindow.flag_txLog);
            int j = 0;

            Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Request Diag Session" });
            j = 0;

            // Each exchange is tried at most 5 times and stops at the first reply that contains
            // the expected text. The receive buffer is cleared before each write so a stale reply
            // cannot match.
            do
            {
                MainWindow._Global_SerialPort.Clear_ReceiveSerialPortBuffer();
                j++;
                MainWindow._Global_SerialPort.Write(MainWindow.frame_echg_dgse_session);
                MainWindow.Ecriture("TxFunctionnalTimeout " + j.ToString() + "=>" + MainWindow.frame_echg_dgse_session, false);
                getTesterPresent = MainWindow.SerialPort_fct(false);

                _strResponse = getTesterPresent.cString;
                _Réponse_TRUE = _strResponse.Contains(MainWindow.rep_echg_dgse_session);
                MainWindow.Ecriture("Response " + _Réponse_TRUE.ToString() + "=>" + _strResponse, false);
            } while ((!_Réponse_TRUE) && (j < 5));

            Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Request Read DTC" });
            j = 0;
            uint I;

            do
            {
                MainWindow._Global_SerialPort.Clear_ReceiveSerialPortBuffer();
                j++;
                MainWindow._Global_SerialPort.Write(MainWindow.frame_request_dtc);
                MainWindow.Ecriture("TxFunctionnalTimeout " + j.ToString() + "=>" + MainWindow.frame_request_dtc, false);
                uiresult = MainWindow._Global_SerialPort.SerialPort_fct(out getTesterPresent, 1000);
                _Réponse_TRUE = getTesterPresent.cString.Contains(MainWindow.rep_request_dtc);
                MainWindow.Ecriture("Response " + _Réponse_TRUE.ToString() + "=>" + getTesterPresent.cString, false);

                if (_Réponse_TRUE)
                {
                    MainWindow.szRequest_Default = string.Empty;
                    // The first two space-separated tokens are dropped and the rest are
                    // concatenated without separators. For example, "A B C D" gives "CD".
                    String[] tempdefault = getTesterPresent.cString.Split(' ');
                    for (I = 2; I < tempdefault.Length; I++)
                    {
                        MainWindow.szRequest_Default += tempdefault[I];
                    }
                    MainWindow.Ecriture("----------------------------------------------------", false);
                    MainWindow.Ecriture("Request Defaut = " + MainWindow.szRequest_Default, false);
                    MainWindow.Ecriture("----------------------------------------------------", false);
                }
            }
            while ((!_Réponse_TRUE) && (j < 5));

            // j is the number of attempts used, from 1 to 5. _Réponse_TRUE is overwritten by the
            // restore and stop loops that follow.
            if (_Réponse_TRUE)
            {
                Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Request Read DTC Success " + j.ToString() });
            }
            else
            {
                Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Request Read DTC Failed " + j.ToString() });
            }


            Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Restore Diag Session" });
            j = 0;

            do
            {
                MainWindow._Global_SerialPort.Clear_ReceiveSerialPortBuffer();
                j++;
                MainWindow._Global_SerialPort.Write(MainWindow.frame_echg_dgse_session);
                MainWindow.Ecriture("TxFunctionnalTimeout " + j.ToString() + "=>" + MainWindow.frame_echg_dgse_session, false);
                getTesterPresent = MainWindow.SerialPort_fct(false);

                _strResponse = getTesterPresent.cString;
                _Réponse_TRUE = _strResponse.Contains(MainWindow.rep_echg_dgse_session);
                MainWindow.Ecriture("Response " + _Réponse_TRUE.ToString() + "=>" + _strResponse, false);
            } while ((!_Réponse_TRUE) && (j < 5));

            j = 0;
            Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Stop Process in Progress" });

            do
            {
                MainWindow._Global_SerialPort.Clear_ReceiveSerialPortBuffer();
                j++;
                MainWindow._Global_SerialPort.Write(MainWindow.frame_stop);
                MainWindow.Ecriture("Global Stop " + j.ToString() + "=>" + MainWindow.frame_stop, false);
                uiresult = MainWindow._Global_SerialPort.SerialPort_fct(out getTesterPresent, 1000);
                _Réponse_TRUE = getTesterPresent.cString.Contains(MainWindow.rep_stop);
                MainWindow.Ecriture("Response " + _Réponse_TRUE.ToString() + "=>" + getTesterPresent.cString, false);

                if (_Réponse_TRUE)
                {
                    MainWindow.Ecriture("----------------------------------------------------", false);
                    MainWindow.Ecriture("Stop Response = " + getTesterPresent.cString, false);
                    MainWindow.Ecriture("----------------------------------------------------", false);
                }
            } while ((!_Réponse_TRUE) && (j < 5));

            decode_request_dtc(getTesterPresent.cString, out _defautPresent, out _nbrdefaut, out _dtcelt);
        }

        void bworker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Any failure while loading the animation is swallowed and leaves UIgif unchanged.
            string path = @"..\res\Image\connect_animat.gif";
            BitmapImage image;
            // animation image source
            try
            {
                image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(path);
                image.EndInit();
                ImageBehavior.SetAnimatedSource(UIgif, image);
            }
            catch
            {
            }

            //Clear Liste
            UIDedaultListbox.Items.Clear();
            UIText.Text = string.Empty;


            // Both buttons are enabled whatever the outcome of the read, so a clear can be
            // requested after a failed read.
            UIPrecedent.IsEnabled = true;
            UIetape2.IsEnabled = true;


            // This flag is the value left by the last loop run in bworker1_DoWork.
            if (_Réponse_TRUE) //REQUETTE OK
            {
                UIPrecedent.IsEnabled = true;

                _imageuri = new System.Uri(@"..\res\Image\connect.png", UriKind.Relative);
                _imgDefaut = new BitmapImage(_imageuri);
                UIImage2.Source = _imgDefaut;
                UInumdefaut.Text = _nbrdefaut.ToString();

                if (_nbrdefaut > 0)
                {
                    _imageuri = new System.Uri(@"..\res\Image\error.png", UriKind.Relative);
                    _imgDefaut = new BitmapImage(_imageuri);
                    UIimagedefaut.Source = _imgDefaut;
                    UIlibùdefaut.Content = "DEFAULTS";
                }
                else
                {
                    _imageuri = new System.Uri(@"..\res\Image\correct.png", UriKind.Relative);
                    _imgDefaut = new BitmapImage(_imageuri);
                    UIimagedefaut.Source = _imgDefaut;
                    UIlibùdefaut.Content = "NO DEFECT";
                }

                UIOutputStatus.Content = "Displaying Defects...";
                //Contruction de la liste
                if (_nbrdefaut == 0)
                {
                    ListBoxItem itm = new ListBoxItem();
                    itm.Content = "ECU NO DEFECT DTC";
                    UIDedaultListbox.Items.Add(itm);
                    UIText.Text = "NO DEFECT";
                }
                else
                {
                    //Aller à la page suivante si pas defaut.
                    bool _defaut_ok = true;

                    foreach (dtc_elt si in _dtcelt)
                    {
                        ListBoxItem itm = new ListBoxItem();
                        itm.Content = si.HexDTCCode + " [" + si.DTCCode_acuité + "]";
                        UIDedaultListbox.Items.Add(itm);
                        // _defaut_ok stays true only if every entry's Defaut_acuité is true. A
                        // single false entry triggers the prompt below.
                        _defaut_ok = _defaut_ok && si.Defaut_acuité;
                    }
                    UIDedaultListbox.SelectedIndex = 0;
                    UIText.Text = _dtcelt[0].HexDTCCode;
                    _indexdtcselected = 0;
                    Affich_dtc_elt(_indexdtcselected);

                    if (!_defaut_ok)
                    {
                        MessageBoxResult yesno = System.Windows.MessageBox.Show("VOULEZ VOUS CONTINUER ?", "CLEAR DTC", MessageBoxButton.YesNo, MessageBoxImage.Information);
                        if (yesno == MessageBoxResult.Yes)
                        {
                            System.String testoffsession = "../Page/dtc_offsession.xaml";
                            foreach (dtc_elt si in _dtcelt)
                            {
                                if (!si.Defaut_acuité)
                                {
                                    // Only entries whose Defaut_acuité is false are appended, each
                                    // as code§acuité§. For example, "P1" with "X" appends "P1§X§"
                                    // to the page path.
                                    testoffsession += (si.HexDTCCode + "§" + si.DTCCode_acuité + "§");
                                }
                            }
                            NavigationService.Navigate(new Uri(testoffsession));
                        }
                    }
                }
            }
            else //PAS DE REQUETTE
            {
                UIOutputStatus.Content = "PROCESS FAILED, PLEASE RETRY";

                _imageuri = new System.Uri(@"..\res\Image\noconnect.png", UriKind.Relative);
                _imgDefaut = new BitmapImage(_imageuri);
                UIImage2.Source = _imgDefaut;

                UIDedaultListbox.Items.Clear();
                ListBoxItem itm = new ListBoxItem();
                itm.Content = "PROCESS FAILED, PLEASE RETRY";
                UIDedaultListbox.Items.Add(itm);
                UIText.Text = "PROCESS FAILED, PLEASE RETRY";
            }

        }

        //***********************************************************
        //***********************************************************
        private void view(Control viewport, string data)
        {
            // viewport must be a Label. Any other control makes lbl null.
            Label lbl = viewport as Label;
            lbl.Content = data;
        }

        private Boolean decode_request_dtc(string strResponse, out Boolean defautPresent, out int nbrdefaut, out List<dtc_elt> dtcelt)
        {
            defautPresent = false;
            nbrdefaut = 0;
            dtcelt = new List<dtc_elt>();
            int isbit;
            dtcelt.Clear();

            //EnlÃ¨ve les caractÃ¨res rajoutÃ© par la fonction readexisting ou '\r'
            strResponse = strResponse.Replace('\r', ' ');
            strResponse = strResponse.Replace('>', ' ');
            strResponse = strResponse.Trim();

            _strResponse = strResponse;

            // Every early return leaves exactly one entry in dtcelt, so a caller can index 0 even
            // on failure.
            if (strResponse == string.Empty) //Pas de rÃ©ponse
            {
                defautPresent = false;
                nbrdefaut = 0;
                dtcelt.Add(new dtc_elt(MainWindow.pas_de_reponse));
                return false;
            }
            // The length is checked after trimming. Anything shorter than 5 characters gets a
            // default dtc_elt, not the no-response entry.
            if (strResponse.Length < 5) //Pas de rÃ©ponse, Ã©criture du flush dans le port sÃ©rie
            {
                defautPresent = false;
                nbrdefaut = 0;
                dtcelt.Add(new dtc_elt());
                return false;
            }
            else if (strResponse.Substring(0, 2) == MainWindow.request_sans_reponse ) //Pas de rÃ©ponse
            {
                defautPresent = false;
                nbrdefaut = 0;
                dtcelt.Add(new dtc_elt(MainWindow.pas_de_reponse));
                return false;
            }

            string[] chaine;
            byte[] chainehex;
            try
            {
                // This removes the first two characters, not the first token. The rest is split on
                // spaces, and every token must pass CharToHex or the whole reply is treated as no
                // response.
                _strResponse = strResponse.Remove(0, 2);
                _strResponse = _strResponse.Trim();

                //Split dans une tableau chaine le format des caractÃ¨res
                chaine = _strResponse.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);


                //Convertis le tableaux en caractÃ¨res entiers
                int i = 0;
                chainehex = new byte[chaine.Length];
                foreach (string string1 in chaine)
                {
                    chainehex[i] = MainWindow.CharToHex(string1);
                    i++;
                }
            }
            catch
            {
                defautPresent = false;
                nbrdefaut = 0;
                dtcelt.Add(new dtc_elt(MainWindow.pas_de_reponse));
                return false;
            }


            //Si pas nbr de defaut
            if (chainehex[0] == 0)
            {
                // A count of zero is a valid reply: one placeholder entry, zero faults, and a true
                // return.
                defautPresent = true;
                nbrdefaut = 0;
                dtcelt.Add(new dtc_elt("ECU NO DEFECT DTC"));
                return true;
            }

            // The bytes after the count are read as records of three, so they must come in whole
            // groups of three. A record whose first two bytes are both zero is skipped. For
            // example, the bytes [2, a, b, c, 0, 0, 0] keep one record (a, b, c) and drop the
            // all-zero one.
            for (isbit = 1; isbit < chainehex.Length; isbit = isbit + 3)
            {
                if (!((chainehex[isbit] == 0) && (chainehex[(isbit + 1)] == 0)))
                {
                    dtcelt.Add(new dtc_elt(chainehex[isbit], chainehex[(isbit + 1)], chainehex[(isbit + 2)]));
                }
            }

            //Calcule du nbr de default rÃ©el obtenu
            if (dtcelt.Count == chainehex[0])
            {
                // defautPresent is true only when the records kept match the count in byte 0. In
                // the example above, 1 kept against 2 announced gives false, but nbrdefaut is
                // still 1.
                defautPresent = true;
                nbrdefaut = dtcelt.Count;
                return true;
            }
            else
            {
                // nbrdefaut is always the number of records kept, whether or not it matches the
                // announced count.
                defautPresent = false;
                nbrdefaut = dtcelt.Count;
                return true;
            }


        }

        private void Affich_dtc_elt(int dtcindex)
        {
            try
            {
                UIText.Text = _dtcelt[dtcindex].DTCCode;
                UIDescription.Text = _dtcelt[dtcindex].DTCDescription;
                UIStatus.Text = _dtcelt[dtcindex].Status;
                UIMethode.Text = _dtcelt[dtcindex].DTCMethode;
                UIOCC.Text = _dtcelt[dtcindex].Occurence.ToString();
                UIUCC.Text = _dtcelt[dtcindex].Ucc.ToString();
                UIRCC.Text = _dtcelt[dtcindex].Rcc.ToString();
            }
            catch
            {
                UIText.Text = MainWindow.no_defaut;
                UIDescription.Text = MainWindow.no_defaut;
                UIStatus.Text = MainWindow.no_defaut;
                UIMethode.Text = MainWindow.no_defaut;
                UIOCC.Text = MainWindow.no_defaut;
                UIUCC.Text = MainWindow.no_defaut;
                UIRCC.Text = MainWindow.no_defaut;

            }
        }

        private void SelectedDefaultChanged(object sender, SelectionChangedEventArgs e)
        {
            _indexdtcselected = UIDedaultListbox.SelectedIndex;
            // Clearing the list raises this handler with SelectedIndex -1, and _dtcelt is still
            // null before the first read. In both cases Affich_dtc_elt falls back to its catch
            // block.
            Affich_dtc_elt(_indexdtcselected);
        }


        private void bworker2_DoWork(object sender, DoWorkEventArgs e)
        {
            Class_SerialPort_fct_return getTesterPresent;

            delegate_view_country deleg = new delegate_view_country(view);
            int j = 0;



            // This uses the same at-most-5-attempts loop as the read, matching on
            // frame_request_clear_dtc_response.
            Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Request Clear DTC" });
            j = 0;

            do
            {
                MainWindow._Global_SerialPort.Clear_ReceiveSerialPortBuffer();
                j++;
                MainWindow._Global_SerialPort.Write(MainWindow.frame_request_clear_dtc);
                MainWindow.Ecriture("request clear dtc " + j.ToString() + "=>" + MainWindow.frame_request_clear_dtc, false);
                getTesterPresent = MainWindow.SerialPort_fct(false);

                _strResponse = getTesterPresent.cString;
                _Réponse_TRUE = _strResponse.Contains(MainWindow.frame_request_clear_dtc_response);
                MainWindow.Ecriture("Response " + _Réponse_TRUE.ToString() + "=>" + _strResponse, false);
            } while ((!_Réponse_TRUE) && (j < 5));

            Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Clear DTC Finished" });

        }

        void bworker2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            UIetape2.IsEnabled = true;


            if (_Réponse_TRUE)
            {
                _imageuri = new System.Uri(@"..\res\Image\connect.png", UriKind.Relative);
                _imgDefaut = new BitmapImage(_imageuri);
                UIImage2.Source = _imgDefaut;
                // After a clear, this box shows text instead of a fault count.
                UInumdefaut.Text = "CLEAR DTC";

                _imageuri = new System.Uri(@"..\res\Image\correct.png", UriKind.Relative);
                _imgDefaut = new BitmapImage(_imageuri);
                UIimagedefaut.Source = _imgDefaut;
                UIlibùdefaut.Content = "NO DEFECT";

                                
                UIOutputStatus.Content = "RESOLVED";

                UIDedaultListbox.Items.Clear();
                ListBoxItem itm = new ListBoxItem();
                itm.Content = "ECU NO DEFECT DTC";
                UIDedaultListbox.Items.Add(itm);
                UIText.Text = "NO DEFECT";
            }
            else
            {
                _imageuri = new System.Uri(@"..\res\Image\noconnect.png", UriKind.Relative);
                _imgDefaut = new BitmapImage(_imageuri);
                UIImage2.Source = _imgDefaut;

                UIOutputStatus.Content = "FAIL";
            }
        }



        //***********************************************************
        //***********************************************************
        // Fonction revenir à la page précédente
        private void Precedent(object sender, RoutedEventArgs e)
        {
            try
            {
                this.NavigationService.GoBack();
            }
            catch
            {
                // GoBack throws InvalidOperationException when the journal has no back entry, so
                // this catch is the normal path after a cleared journal.
                Selection_ECU page1 = new Selection_ECU(true);
                NavigationService.Navigate(page1);
            }
        }

        //***********************************************************
        //***********************************************************
        // Fonction bouton valider

        private void Valider(object sender, RoutedEventArgs e)
        {
            // The button is disabled before the questions. Only bworker2_RunWorkerCompleted sets
            // it enabled again.
            UIetape2.IsEnabled = false;
            MessageBoxResult m = System.Windows.MessageBox.Show("YOU CAN RESOLVE THE DEFECT ?", "CLEAR DTC", MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (m != MessageBoxResult.Yes)
                return;

            // This notice is shown before the clear request starts, and the worker starts only
            // after it is dismissed.
            System.Windows.MessageBox.Show("Please keep engine ON", "CLEAR DTC", MessageBoxButton.OK, MessageBoxImage.Information);
            // A new worker is made for each clear, so handlers are never attached twice to the
            // same instance.
            _Bworker2 = new BackgroundWorker();
            _Bworker2.DoWork += bworker2_DoWork;
            _Bworker2.RunWorkerCompleted += bworker2_RunWorkerCompleted;
            _Bworker2.RunWorkerAsync();
        }



    }
}
