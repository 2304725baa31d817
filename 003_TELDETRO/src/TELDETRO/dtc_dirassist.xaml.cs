/*
 * Reads the fault codes of the selected ECU through the diagnostic interface on one WPF page, and
 * can clear them. On load, the page reads the ECU name and its request and reply frames from the
 * database, then starts a background worker. That worker opens the interface, opens a diagnostic
 * session, requests the fault codes, sends the session frame again and then a stop frame. Each
 * step is retried up to five times until the reply contains the expected text. The read reply is
 * decoded into Record entries held in _dtcelt, and the completion handler shows them in the list,
 * the images and the detail fields, or offers to open dtc_offsession with the entries whose Found
 * is false. The clear button runs a second worker with the same retry rule, and _Réponse_TRUE
 * carries each worker's outcome to its completion handler.
 */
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
        /// <summary>
        /// Scratch fields reused for every image the page sets, so each assignment replaces the
        /// previous one.
        /// </summary>
        private Uri _imageuri;

        /// <summary>
        /// A new worker is created on each load and on each clear request, and is never reused.
        /// </summary>
        private BackgroundWorker _Bworker1;
        private BackgroundWorker _Bworker2;
        /// <summary>
        /// Written on the worker thread and read by the RunWorkerCompleted handlers once the worker
        /// has finished, so it always reflects the last run that completed.
        /// </summary>
        private bool _Réponse_TRUE;
        /// <summary>
        /// Holds the last raw reply in the retry loops, and is overwritten by decode_request_dtc
        /// with the cleaned and then shortened reply.
        /// </summary>
        private string _strResponse;
        private bool _defautPresent;
        private int _nbrdefaut;
        /// <summary>
        /// Null until decode_request_dtc first runs, and always a list afterwards, even when it is
        /// empty.
        /// </summary>
        private List<Record> _dtcelt;
        /// <summary>
        /// Mirrors UIDefaultListbox.SelectedIndex, so it is -1 when nothing is selected.
        /// </summary>
        private int _indexdtcselected;

        /// <summary>
        /// Matches view, so worker threads can pass a control and a text to Dispatcher.Invoke and
        /// have the UI thread set the label.
        /// </summary>
        delegate void delegate_view(Control viewport, string data);

        /// <summary>
        /// Set only by the constructor and read in P_Loaded to decide whether the navigation
        /// history is emptied.
        /// </summary>
        private bool _clearJournal = false;

        // The power-steering ECU, its identification and its frames with the reply each expects,
        // read from Equipement_Auto_DataVoiture and Description_Software on load.
        private string szEcu, szREVISION_CODE, szASSEMBLY_CODE, szHW_REF_APPLI_B, szINTERNAL_FREESCALE_TAGNAME, szVW_TYPE;
        private string frame_echg_dgse_session, rep_echg_dgse_session, frame_request_clear_dtc, frame_request_clear_dtc_response;
        private string frame_request_dtc, rep_request_dtc, frame_stop, rep_stop, szRequest_Default;
        /// <summary>
        /// Copied from AppState.SelectedEcuId, and used as the key of the Description_Software
        /// query.
        /// </summary>
        private int iEcuID;
        /// <summary>
        /// A reply starting with this (negative response) is no reply.
        /// </summary>
        private const string request_sans_reponse = "7F";
        /// <summary>
        /// Text of the Record added when the reply is empty, starts with the negative code, or
        /// holds a token that is not hex.
        /// </summary>
        private const string pas_de_reponse = "PAS DE REPONSE";
        /// <summary>
        /// Shown in every detail field when Affich_Record cannot read the selected entry.
        /// </summary>
        private const string no_defaut = "---";

        //***********************************************************
        //***********************************************************
        //Function pour initialisé le process
        public dtc_dirassist(bool clearJournal)
        {
            // Creates the named controls, which the Loaded handler and the workers use later.
            InitializeComponent();
            _clearJournal = clearJournal;
        }

        //***********************************************************
        //***********************************************************
        //Function au demarrage de la page
        private void P_Loaded(object sender, RoutedEventArgs e)
        {
            // Removes every back entry, so GoBack has nothing left to return to and Precedent
            // falls into its catch block.
            if (_clearJournal)
                while (NavigationService.RemoveBackEntry() != null)
                    ;
            

            AppState.AppendLog(UIquestion.Content.ToString(), false);
            AppState.AppendLog(UIquestion.Content.ToString(), false);
            AppState.AppendLog(UIquestion.Content.ToString(), false);

            // The ID is concatenated into the SQL text. The first row is read without checking
            // Read's result, so an ID with no row makes the GetString that follows throw.
            AppState.DbCommand.CommandText = "SELECT ECU FROM Equipement_Auto_DataVoiture WHERE ID = " + AppState.SelectedEcuId.ToString();
            AppState.DbReader = AppState.DbCommand.ExecuteReader();
            AppState.DbReader.Read();
            szEcu = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ECU"));
            iEcuID = AppState.SelectedEcuId;
            // Closed before the shared AppState.DbCommand runs its next query, because both
            // queries use the same AppState.DbReader.
            AppState.DbReader.Close();

            // Each field is fetched by column name, so the order of the select list does not
            // matter. The frames come from CIT_INDEX, HW_REF_APPLI_C, KCA_TAGNAME and
            // NBR_CYLINDER, and their expected replies from HW_REF_APPLI_A, HW_REF_APPLI_D,
            // INJECTOR_TYPE and REPROG_SUPPORT.
            AppState.DbCommand.CommandText = "SELECT REVISION_CODE,ASSEMBLY_CODE,CIT_INDEX,HW_REF_APPLI_A,HW_REF_APPLI_B,HW_REF_APPLI_C,HW_REF_APPLI_D,INTERNAL_FREESCALE_TAGNAME,VW_TYPE,KCA_TAGNAME,INJECTOR_TYPE,NBR_CYLINDER,REPROG_SUPPORT FROM Description_Software WHERE ID =" + iEcuID.ToString();
            AppState.DbReader = AppState.DbCommand.ExecuteReader();
            AppState.DbReader.Read();
            szREVISION_CODE = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("REVISION_CODE"));
            szASSEMBLY_CODE = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ASSEMBLY_CODE"));
            frame_echg_dgse_session = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("CIT_INDEX"));
            rep_echg_dgse_session = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("HW_REF_APPLI_A"));
            szHW_REF_APPLI_B = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("HW_REF_APPLI_B"));
            frame_request_clear_dtc = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("HW_REF_APPLI_C"));
            frame_request_clear_dtc_response = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("HW_REF_APPLI_D"));
            szINTERNAL_FREESCALE_TAGNAME = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("INTERNAL_FREESCALE_TAGNAME"));
            szVW_TYPE = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("VW_TYPE"));
            frame_request_dtc = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("KCA_TAGNAME"));
            rep_request_dtc = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("INJECTOR_TYPE"));
            frame_stop = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("NBR_CYLINDER"));
            rep_stop = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("REPROG_SUPPORT"));
            AppState.DbReader.Close();

            // Reset before the worker starts, because the completion handler decides success or
            // failure from this flag alone.
            _Réponse_TRUE = false;
            _Bworker1 = new BackgroundWorker();
            _Bworker1.DoWork += bworker1_DoWork;
            _Bworker1.RunWorkerCompleted += bworker1_RunWorkerCompleted;
            // DoWork runs on a thread-pool thread. RunWorkerCompleted comes back on the UI thread,
            // because the worker was started from the UI thread.
            _Bworker1.RunWorkerAsync();
        }

        void bworker1_DoWork(object sender, DoWorkEventArgs e)
        {
            Reply reply;
            // view casts its control to Label, so every call made through this delegate must pass
            // a Label.
            delegate_view deleg = new delegate_view(view);

            // Dispatcher.Invoke blocks the worker until the UI thread has set the label, so status
            // texts appear in call order.
            Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Start Process in Progress" });


            // Opens the interface once per page load. The clear worker sends its frames without
            // opening the interface again.
            AppState.OpenInterface();
            AppState.AppendLog(szEcu, true);
            int j = 0;

            Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Request Diag Session" });
            j = 0;

            // Up to five attempts, stopping at the first reply that contains the expected text as
            // a substring. After five failures the sequence still goes on to the fault read.
            do
            {
                AppState.ResetInterface();
                j++;
                AppState.SendCommand(frame_echg_dgse_session);
                AppState.AppendLog("TxFunctionnalTimeout " + j.ToString() + "=>" + frame_echg_dgse_session, false);
                reply = AppState.ReadResponse(false);

                _strResponse = reply.text;
                _Réponse_TRUE = _strResponse.Contains(rep_echg_dgse_session);
                AppState.AppendLog("Response " + _Réponse_TRUE.ToString() + "=>" + _strResponse, false);
            } while ((!_Réponse_TRUE) && (j < 5));

            Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Request Read DTC" });
            j = 0;
            uint I;

            do
            {
                AppState.ResetInterface();
                j++;
                AppState.SendCommand(frame_request_dtc);
                AppState.AppendLog("TxFunctionnalTimeout " + j.ToString() + "=>" + frame_request_dtc, false);
                // Unlike the session loop, this reads one response frame through ReadResponseFrame
                // with 1000 as its limit.
                AppState.ReadResponseFrame(out reply, 1000);
                _Réponse_TRUE = reply.text.Contains(rep_request_dtc);
                AppState.AppendLog("Response " + _Réponse_TRUE.ToString() + "=>" + reply.text, false);

                if (_Réponse_TRUE)
                {
                    // Rebuilt only for the log: every token from the third onward is joined
                    // without spaces. For example, "59 02 AA BB" logs "AABB".
                    szRequest_Default = string.Empty;
                    String[] tempdefault = reply.text.Split(' ');
                    for (I = 2; I < tempdefault.Length; I++)
                    {
                        szRequest_Default += tempdefault[I];
                    }
                    AppState.AppendLog("----------------------------------------------------", false);
                    AppState.AppendLog("Request Defaut = " + szRequest_Default, false);
                    AppState.AppendLog("----------------------------------------------------", false);
                }
            }
            while ((!_Réponse_TRUE) && (j < 5));
            // Runs whether or not the read succeeded, on the text of the last attempt, so
            // _nbrdefaut and _dtcelt always hold a result, which may be a single fallback entry.
            // The boolean it returns is not used here.
            decode_request_dtc(reply.text, out _defautPresent, out _nbrdefaut, out _dtcelt);
            bool lectureOk = _Réponse_TRUE;

            // j is the number of attempts used, from 1 to 5. The restore and stop loops that
            // follow reuse _Réponse_TRUE; the read's result is put back after them.
            if (_Réponse_TRUE)
            {
                Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Request Read DTC Success " + j.ToString() });
            }
            else
            {
                Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Request Read DTC Failed " + j.ToString() });
            }


            // The session frame goes out again after the read, with the same five-attempt rule.
            // Its result is only logged.
            Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Restore Diag Session" });
            j = 0;

            do
            {
                AppState.ResetInterface();
                j++;
                AppState.SendCommand(frame_echg_dgse_session);
                AppState.AppendLog("TxFunctionnalTimeout " + j.ToString() + "=>" + frame_echg_dgse_session, false);
                reply = AppState.ReadResponse(false);

                _strResponse = reply.text;
                _Réponse_TRUE = _strResponse.Contains(rep_echg_dgse_session);
                AppState.AppendLog("Response " + _Réponse_TRUE.ToString() + "=>" + _strResponse, false);
            } while ((!_Réponse_TRUE) && (j < 5));

            j = 0;
            Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Stop Process in Progress" });

            // The stop frame's outcome only affects the log and the attempt count. It never
            // changes what the page shows.
            do
            {
                AppState.ResetInterface();
                j++;
                AppState.SendCommand(frame_stop);
                AppState.AppendLog("Global Stop " + j.ToString() + "=>" + frame_stop, false);
                AppState.ReadResponseFrame(out reply, 1000);
                _Réponse_TRUE = reply.text.Contains(rep_stop);
                AppState.AppendLog("Response " + _Réponse_TRUE.ToString() + "=>" + reply.text, false);

                if (_Réponse_TRUE)
                {
                    AppState.AppendLog("----------------------------------------------------", false);
                    AppState.AppendLog("Stop Response = " + reply.text, false);
                    AppState.AppendLog("----------------------------------------------------", false);
                }
            } while ((!_Réponse_TRUE) && (j < 5));
            _Réponse_TRUE = lectureOk;
        }

        void bworker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Any failure to load or attach the animation is swallowed, so the fault results below
            // are still shown.
            string path = @"..\res\Image\connect_animat.gif";
            BitmapImage image;
            // animation image source
            try
            {
                image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(path, UriKind.Relative);
                image.EndInit();
                ImageBehavior.SetAnimatedSource(UIgif, image);
            }
            catch
            {
            }

            //Clear Liste
            UIDefaultListbox.Items.Clear();
            UIText.Text = string.Empty;


            // Both buttons are enabled whether the read succeeded or failed, so the user can retry
            // the clear or leave the page.
            UIPrecedent.IsEnabled = true;
            UIClearDtc.IsEnabled = true;


            // This flag is the result of the fault read in bworker1_DoWork.
            if (_Réponse_TRUE) //REQUETTE OK
            {
                UIPrecedent.IsEnabled = true;

                _imageuri = new System.Uri(@"..\res\Image\connect.png", UriKind.Relative);
                _imgDefaut = new BitmapImage(_imageuri);
                UIConnectImage.Source = _imgDefaut;
                // This is the number of records kept by decode_request_dtc, which can be lower
                // than the count byte of the reply.
                UInumdefaut.Text = _nbrdefaut.ToString();

                if (_nbrdefaut > 0)
                {
                    _imageuri = new System.Uri(@"..\res\Image\error.png", UriKind.Relative);
                    _imgDefaut = new BitmapImage(_imageuri);
                    UIimagedefaut.Source = _imgDefaut;
                    UIlibdefaut.Content = "DEFAULTS";
                }
                else
                {
                    _imageuri = new System.Uri(@"..\res\Image\correct.png", UriKind.Relative);
                    _imgDefaut = new BitmapImage(_imageuri);
                    UIimagedefaut.Source = _imgDefaut;
                    UIlibdefaut.Content = "NO DEFECT";
                }

                UIOutputStatus.Content = "Displaying Defects...";
                //Contruction de la liste
                if (_nbrdefaut == 0)
                {
                    ListBoxItem itm = new ListBoxItem();
                    itm.Content = "ECU NO DEFECT DTC";
                    UIDefaultListbox.Items.Add(itm);
                    UIText.Text = "NO DEFECT";
                }
                else
                {
                    //Aller à la page suivante si pas defaut.
                    bool _defaut_ok = true;

                    foreach (Record si in _dtcelt)
                    {
                        ListBoxItem itm = new ListBoxItem();
                        itm.Content = si.Id + " [" + si.Kind + "]";
                        UIDefaultListbox.Items.Add(itm);
                        // _defaut_ok stays true only if every entry's Found is true. A
                        // single false entry triggers the prompt below.
                        _defaut_ok = _defaut_ok && si.Found;
                    }
                    // Changing SelectedIndex from -1 raises SelectedDefaultChanged. UIText gets
                    // the Id and is then overwritten with the Code by Affich_Record.
                    UIDefaultListbox.SelectedIndex = 0;
                    UIText.Text = _dtcelt[0].Id;
                    _indexdtcselected = 0;
                    Affich_Record(_indexdtcselected);

                    if (!_defaut_ok)
                    {
                        // Asked only when at least one entry has Found false. Answering No leaves
                        // the page as it is.
                        MessageBoxResult yesno = System.Windows.MessageBox.Show("VOULEZ VOUS CONTINUER ?", "CLEAR DTC", MessageBoxButton.YesNo, MessageBoxImage.Information);
                        if (yesno == MessageBoxResult.Yes)
                        {
                            // The query starts at "?", and entries are appended with no other
                            // separator, so the string always ends with "§".
                            System.String testoffsession = "../Page/dtc_offsession.xaml?";
                            foreach (Record si in _dtcelt)
                            {
                                if (!si.Found)
                                {
                                    // Only entries whose Found is false are appended, each
                                    // as Id§Kind§. For example, "P1" with "X" appends "P1§X§"
                                    // to the page query.
                                    testoffsession += (si.Id + "§" + si.Kind + "§");
                                }
                            }
                            // Navigation happens inside the completion handler, after the list has
                            // already been filled.
                            NavigationService.Navigate(new Uri(testoffsession, UriKind.Relative));
                        }
                    }
                }
            }
            else //PAS DE REQUETTE
            {
                // Reached when every read attempt failed, even if the session or stop steps
                // succeeded.
                UIOutputStatus.Content = "PROCESS FAILED, PLEASE RETRY";

                _imageuri = new System.Uri(@"..\res\Image\noconnect.png", UriKind.Relative);
                _imgDefaut = new BitmapImage(_imageuri);
                UIConnectImage.Source = _imgDefaut;

                UIDefaultListbox.Items.Clear();
                ListBoxItem itm = new ListBoxItem();
                itm.Content = "PROCESS FAILED, PLEASE RETRY";
                UIDefaultListbox.Items.Add(itm);
                UIText.Text = "PROCESS FAILED, PLEASE RETRY";
            }

        }

        //***********************************************************
        //***********************************************************
        private void view(Control viewport, string data)
        {
            // Every caller passes UIOutputStatus. With a non-Label control, lbl would be null and
            // setting Content would throw.
            Label lbl = viewport as Label;
            lbl.Content = data;
        }

        /// <summary>
        /// Returns false for an empty, too short, negative or unparsable reply, and true once a
        /// count byte has been read. It also overwrites _strResponse with the cleaned text and then
        /// with the text that follows the first two characters.
        /// </summary>
        private Boolean decode_request_dtc(string strResponse, out Boolean defautPresent, out int nbrdefaut, out List<Record> dtcelt)
        {
            defautPresent = false;
            nbrdefaut = 0;
            // All three outputs are set before any check, so every return path leaves a list,
            // possibly with a single placeholder Record.
            dtcelt = new List<Record>();
            int pos;
            dtcelt.Clear();

            //EnlÃ¨ve les caractÃ¨res rajoutÃ© par la fonction readexisting ou '\r'
            strResponse = strResponse.Replace('\r', ' ');
            strResponse = strResponse.Replace('>', ' ');
            strResponse = strResponse.Trim();

            _strResponse = strResponse;

            if (strResponse == string.Empty) //Pas de rÃ©ponse
            {
                defautPresent = false;
                nbrdefaut = 0;
                dtcelt.Add(new Record(pas_de_reponse));
                return false;
            }
            // The length is checked after trimming. Anything shorter than 5 characters gets a
            // default Record, not the no-response entry.
            if (strResponse.Length < 5) //Pas de rÃ©ponse, Ã©criture du flush dans le port sÃ©rie
            {
                defautPresent = false;
                nbrdefaut = 0;
                dtcelt.Add(new Record());
                return false;
            }
            else if (strResponse.Substring(0, 2) == request_sans_reponse ) //Pas de rÃ©ponse
            {
                defautPresent = false;
                nbrdefaut = 0;
                dtcelt.Add(new Record(pas_de_reponse));
                return false;
            }

            string[] chaine;
            byte[] chainehex;
            try
            {
                // This removes the first two characters, not the first token. The rest is split on
                // spaces, and every token must pass AppState.ParseHexByte or the whole reply is treated as no
                // response.
                _strResponse = strResponse.Remove(0, 2);
                _strResponse = _strResponse.Trim();

                //Split dans une tableau chaine le format des caractÃ¨res
                chaine = _strResponse.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);


                //Convertis le tableaux en caractÃ¨res entiers
                int i = 0;
                // Every token becomes one byte through AppState.ParseHexByte. A parse exception
                // anywhere in the loop is caught below and gives the no-response result.
                chainehex = new byte[chaine.Length];
                foreach (string string1 in chaine)
                {
                    chainehex[i] = (byte)AppState.ParseHexByte(string1);
                    i++;
                }
            }
            catch
            {
                defautPresent = false;
                nbrdefaut = 0;
                dtcelt.Add(new Record(pas_de_reponse));
                return false;
            }


            //Si pas nbr de defaut
            if (chainehex[0] == 0)
            {
                // A zero count returns true with one text Record and nbrdefaut 0, without looking
                // at any later bytes.
                defautPresent = true;
                nbrdefaut = 0;
                dtcelt.Add(new Record("ECU NO DEFECT DTC"));
                return true;
            }

            // The bytes after the count are read as records of three, and a trailing group of
            // fewer than three bytes is ignored. A record whose first two bytes are both zero is
            // skipped. For example, the bytes [2, a, b, c, 0, 0, 0] keep one record (a, b, c) and
            // drop the all-zero one.
            for (pos = 1; pos + 2 < chainehex.Length; pos = pos + 3)
            {
                if (!((chainehex[pos] == 0) && (chainehex[(pos + 1)] == 0)))
                {
                    dtcelt.Add(new Record(chainehex[pos], chainehex[(pos + 1)], chainehex[(pos + 2)]));
                }
            }

            //Calcule du nbr de default rÃ©el obtenu
            if (dtcelt.Count == chainehex[0])
            {
                defautPresent = true;
                nbrdefaut = dtcelt.Count;
                return true;
            }
            else
            {
                defautPresent = false;
                nbrdefaut = dtcelt.Count;
                return true;
            }


        }

        /// <summary>
        /// Fills the detail fields from the entry at dtcindex. An index of -1 or past the end, or a
        /// null list, throws inside the try, and every field then shows "---".
        /// </summary>
        private void Affich_Record(int dtcindex)
        {
            try
            {
                UIText.Text = _dtcelt[dtcindex].Code;
                UIDescription.Text = _dtcelt[dtcindex].Description;
                UIStatus.Text = _dtcelt[dtcindex].Title;
                UIMethode.Text = _dtcelt[dtcindex].Subtitle;
                // The three flags are shown through bool.ToString, as "True" or "False".
                UIOCC.Text = _dtcelt[dtcindex].IsPrimary.ToString();
                UIUCC.Text = _dtcelt[dtcindex].IsSecure.ToString();
                UIRCC.Text = _dtcelt[dtcindex].IsReadOnly.ToString();
            }
            catch
            {
                UIText.Text = no_defaut;
                UIDescription.Text = no_defaut;
                UIStatus.Text = no_defaut;
                UIMethode.Text = no_defaut;
                UIOCC.Text = no_defaut;
                UIUCC.Text = no_defaut;
                UIRCC.Text = no_defaut;

            }
        }

        private void SelectedDefaultChanged(object sender, SelectionChangedEventArgs e)
        {
            _indexdtcselected = UIDefaultListbox.SelectedIndex;
            // Clearing the list raises this handler with SelectedIndex -1, and _dtcelt is still
            // null before the first read. In both cases Affich_Record falls back to its catch
            // block.
            Affich_Record(_indexdtcselected);
        }


        /// <summary>
        /// Sends the clear frame with the same five-attempt rule as the read sequence, on the
        /// interface that was opened during the load sequence.
        /// </summary>
        private void bworker2_DoWork(object sender, DoWorkEventArgs e)
        {
            Reply reply;

            delegate_view deleg = new delegate_view(view);
            int j = 0;



            Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Request Clear DTC" });
            j = 0;

            do
            {
                AppState.ResetInterface();
                j++;
                AppState.SendCommand(frame_request_clear_dtc);
                AppState.AppendLog("request clear dtc " + j.ToString() + "=>" + frame_request_clear_dtc, false);
                reply = AppState.ReadResponse(false);

                _strResponse = reply.text;
                // Success means the reply contains frame_request_clear_dtc_response as a
                // substring. The result replaces the read outcome in _Réponse_TRUE.
                _Réponse_TRUE = _strResponse.Contains(frame_request_clear_dtc_response);
                AppState.AppendLog("Response " + _Réponse_TRUE.ToString() + "=>" + _strResponse, false);
            } while ((!_Réponse_TRUE) && (j < 5));

            // Shown after the loop whatever the outcome. The completion handler then shows whether
            // the clear worked.
            Dispatcher.Invoke(deleg, new Object[] { UIOutputStatus, "Clear DTC Finished" });

        }

        void bworker2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            // Enabled again in both branches. Valider disabled the button before the worker
            // started.
            UIClearDtc.IsEnabled = true;


            if (_Réponse_TRUE)
            {
                _imageuri = new System.Uri(@"..\res\Image\connect.png", UriKind.Relative);
                _imgDefaut = new BitmapImage(_imageuri);
                UIConnectImage.Source = _imgDefaut;
                UInumdefaut.Text = "CLEAR DTC";

                _imageuri = new System.Uri(@"..\res\Image\correct.png", UriKind.Relative);
                _imgDefaut = new BitmapImage(_imageuri);
                UIimagedefaut.Source = _imgDefaut;
                UIlibdefaut.Content = "NO DEFECT";

                                
                UIOutputStatus.Content = "RESOLVED";

                // Only the list is reset to a single text item. _dtcelt keeps the records of the
                // last read.
                UIDefaultListbox.Items.Clear();
                ListBoxItem itm = new ListBoxItem();
                itm.Content = "ECU NO DEFECT DTC";
                UIDefaultListbox.Items.Add(itm);
                UIText.Text = "NO DEFECT";
            }
            else
            {
                _imageuri = new System.Uri(@"..\res\Image\noconnect.png", UriKind.Relative);
                _imgDefaut = new BitmapImage(_imageuri);
                UIConnectImage.Source = _imgDefaut;

                // On failure, the list and the detail fields keep what the last read showed.
                UIOutputStatus.Content = "FAIL";
            }
        }



        //***********************************************************
        //***********************************************************
        // Fonction revenir à la page précédente
        private void Precedent(object sender, RoutedEventArgs e)
        {
            // GoBack throws when there is no back entry, for example after P_Loaded emptied the
            // history. The catch then opens a new Selection_ECU page.
            try
            {
                this.NavigationService.GoBack();
            }
            catch
            {
                Selection_ECU page1 = new Selection_ECU(true);
                NavigationService.Navigate(page1);
            }
        }

        //***********************************************************
        //***********************************************************
        // Fonction bouton valider

        private void Valider(object sender, RoutedEventArgs e)
        {
            // The button is disabled before the questions. "No" or bworker2_RunWorkerCompleted
            // sets it enabled again.
            UIClearDtc.IsEnabled = false;
            // The worker starts only after Yes and the engine notice. Any other answer restores
            // the button and returns.
            MessageBoxResult m = System.Windows.MessageBox.Show("YOU CAN RESOLVE THE DEFECT ?", "CLEAR DTC", MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (m != MessageBoxResult.Yes)
            {
                UIClearDtc.IsEnabled = true;
                return;
            }

            System.Windows.MessageBox.Show("Please keep engine ON", "CLEAR DTC", MessageBoxButton.OK, MessageBoxImage.Information);
            // A new worker is created for each request. The button stays disabled while it runs,
            // so two clears cannot overlap from this page.
            _Bworker2 = new BackgroundWorker();
            _Bworker2.DoWork += bworker2_DoWork;
            _Bworker2.RunWorkerCompleted += bworker2_RunWorkerCompleted;
            _Bworker2.RunWorkerAsync();
        }



    }
}
