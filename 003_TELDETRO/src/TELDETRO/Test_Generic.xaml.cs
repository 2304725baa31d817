/*
 * Runs one ECU test from a page. Loading reopens the database connection, logs a banner and picks
 * the ECU whose key column contains the test's Calculateur. It then shows the instruction text and
 * starts a worker that opens the diagnostic session; after that, a 3 s timer keeps the link alive.
 * Message_OK_ou_NOK alternates through Is_OK: the first confirmed click starts a worker that sends
 * Message and then repeats HoldOnMessage, and the next click stops that worker through
 * Is_arret_demande and starts one that sends Message2. Workers and timer ticks share the interface
 * through isBusy under busyLock and push text to the UI through Dispatcher.Invoke. Back, or an
 * exception caught in a worker or tick, runs Fermeture_conn, which sends Message2 and Close,
 * closes the device and returns to Selection_ECU.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Data.SQLite;
using EcuCommunication;
 
namespace TELDETRO
{
    public sealed partial class Test_Generic : Page
    {       
        #region ////////////////////////////////////////////////////////////////////declaration variables///////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Created in Page_Loaded with a 3000 ms interval and left disabled until
        /// Test_Generic_Init_Test. Its Elapsed handler runs on a pool thread rather than the UI
        /// thread, which is why the tick takes busyLock before touching the interface.
        /// </summary>
        public System.Timers.Timer TesterPresentTimer;

        //Paramettres fonctionnt
        private bool Is_OK = false;
        /// <summary>
        /// Stop request polled by the retry loops of message_ON and message_OFF. Retour_Click and
        /// the deactivation branch set it, and message_ON clears it as it finishes.
        /// </summary>
        private bool Is_arret_demande = false;
        private BitmapImage Image_source;
        private Uri Uri;
        private bool _purge_historique = false;

        //Variable thread
        private System.ComponentModel.BackgroundWorker Worker_fonction_test;
        /// <summary>
        /// Runs message_OFF and is created anew by each deactivation click; Fermeture_conn reads
        /// its IsBusy and that of Worker_fonction_test only to write a log line.
        /// </summary>
        private System.ComponentModel.BackgroundWorker Worker_fin_test;
        /// <summary>
        /// Runs init_test once per page load; its completion handler is what turns the keep-alive
        /// timer on.
        /// </summary>
        private System.ComponentModel.BackgroundWorker Worker_init;
        /// <summary>
        /// Written by message_ON or message_OFF on the worker thread and read by the matching
        /// completion handler, which chooses the status texts and the ok or hold animation from it.
        /// </summary>
        private bool Is_test_OK;
        /// <summary>
        /// Set while a worker or a tick is exchanging frames with the unit; the keep-alive tick
        /// does nothing while it is true, so its frames do not land in the middle of another
        /// sequence. The tick holds busyLock for its whole exchange and the workers raise isBusy
        /// under it, so a worker waits for a tick in progress and later ticks see the flag.
        /// </summary>
        public bool isBusy;
        private readonly object busyLock = new object();

        //Variables ecu
        private EcuController testEcu;

        /// <summary>
        /// Signatures that Dispatcher.Invoke calls with an object array, so worker threads can set
        /// a Label's content or append to a TextBox on the UI thread.
        /// </summary>
        private delegate void SetLabelTextDelegate(Control ctrl, string text);
        private delegate void AppendTextDelegate(TextBox ctrl, string text);

        #endregion //////////////////////////////////////////////////////////////////////fin de la déclaration//////////////////://///////////////////////////////////////

        #region ///Constructeur//////////////////////////////////////////////////////
        /// <summary>
        /// When purge_historique is true, Page_Loaded empties the navigation journal so Back cannot return to
        /// earlier pages.
        /// </summary>
        public Test_Generic(bool purge_historique)
        {
            InitializeComponent();
            this._purge_historique = purge_historique;
        }
        #endregion //////////////////////////////////////////////////////////////////////fin de constructeur///////////////////////////////////////////////////////////

        #region ////////////////////////////////////////////////////////gestions des evenement///////////////////////////// 
        /// <summary>
        /// Runs on the UI thread when the page is shown. Every exchange with the unit is handed to
        /// Worker_init, so the page can render while the session opens.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Both closes ignore failures, so Open below starts from a closed connection whatever
            // state the previous page left the reader and connection in.
            try { AppState.DbReader.Close(); } catch {};
            try { AppState.DbConnection.Close(); } catch {};
            AppState.DbConnection.Open();
            //Clear backDest pages
            if (_purge_historique)
            {
                // RemoveBackEntry returns null once the journal is empty, which ends the loop; the
                // body is empty because the call in the iterator does the work.
                for (JournalEntry t = NavigationService.RemoveBackEntry() ; t != null; t = NavigationService.RemoveBackEntry()) { }
            }

            //recupereationn de l'ecu a partir de la page
            string debut = "######################## " + AppState.this_test.Designation + " ########################";
            string bannerPadding = "#";

            // Builds a frame line one character narrower than the banner: each pass inserts a
            // space after the leading '#', so a 60-character banner gives '#' plus 58 spaces, 59
            // characters in all.
            for (int i = 0; i < debut.Length - 2; i++)
            {
                bannerPadding = bannerPadding.Insert(1, " ");
            }

            AppState.AppendLog(bannerPadding, false);
            AppState.AppendLog(debut, false);
            AppState.AppendLog(bannerPadding, false);
            // Find returns the first ECU whose key column contains Calculateur as a substring, so
            // with overlapping keys the order of AppState.Ecus decides; the lines below need a
            // match to exist.
            testEcu = AppState.Ecus.Find(ecu => ecu.GetKeyColumn().Contains(AppState.this_test.Calculateur));

            AppState.AppendLog("       Désignation :        " + testEcu.GetEcuAddress(), true);
            AppState.AppendLog("        Consigne :            " + testEcu.GetTesterAddress(), true);

            // Has to stay ahead of RunWorkerAsync below, because init_test reads
            // AppState.EcuAddress and TesterAddress as soon as it runs.
            testEcu.SaveState();
            // Kept off until Test_Generic_Init_Test, so no test can be started before the session
            // request has been sent.
            startButton.IsEnabled = false;

            //Chargement des images 
            string image = "pack://application:,,,/IMAGES/Testeur-300x300 -.gif";
                            
            // A missing or unreadable animation is ignored; the page works without it.
            try
            {
                var image1 = new BitmapImage();
                    
                image1.BeginInit();
                image1.UriSource = new Uri(image);
                image1.EndInit();
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(spinnerImage, image1);
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(spinnerImageSecondary, image1);
                    
            }
            catch { };
            

            titleLabel.Content = AppState.this_test.Designation;
            
            //Affichage de la consigne
            // A backslash in Consigne marks a line break. RemoveEmptyEntries drops empty segments,
            // so "A\B\\C\" shows three lines: A, B, C.
            string[] words = AppState.this_test.Consigne.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            consigneTextBox.Clear();
            foreach (string a in words)
            {
                consigneTextBox.AppendText(a+Environment.NewLine);
            }
        
            // Starts disabled; enabling it only after init_test keeps keep-alive frames from going
            // out before the diagnostic session request.
            this.TesterPresentTimer = new System.Timers.Timer(3000);
            TesterPresentTimer.Elapsed += this.OnTesterPresentTick;
            TesterPresentTimer.Enabled = false;

            statusTextBox.AppendText("Initialisation du test en cours.");

            // DoWork runs init_test on a pool thread, and RunWorkerCompleted brings
            // Test_Generic_Init_Test back to the UI thread because RunWorkerAsync is called from
            // it.
            Worker_init = new System.ComponentModel.BackgroundWorker();
            Worker_init.DoWork += new System.ComponentModel.DoWorkEventHandler(init_test);
            Worker_init.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(Test_Generic_Init_Test);
            Worker_init.RunWorkerAsync();

            // Selects the activation branch of Message_OK_ou_NOK for the first click.
            Is_OK = true;

        }

        /// <summary>
        /// Opens the diagnostic session by sending Open with up to five attempts. If all five fail
        /// and Open is '1080' or '1081', it tries the other value up to three more times. The
        /// outcome only goes to the log: the page moves on to its waiting state either way.
        /// </summary>
        private void init_test(object sender, DoWorkEventArgs e)
        {


            try
            {
                AppState.AppendLog("Tache thread gestion ecu initialisation", false);
                lock (busyLock) this.isBusy = true;
                SetLabelTextDelegate d = SetText;
                AppendTextDelegate d2 = SetTextBox;
                int i = 0;
                // Invoke blocks until the UI thread has applied the text, so status lines appear
                // in the order they are sent.
                this.Dispatcher.Invoke(d, new object[] { statusLabel, (testEcu.GetDeviceName() + " début du test") });
                this.Dispatcher.Invoke(d2, new object[] { statusTextBox, (testEcu.GetDeviceName() + " en cours du test...") });
                // Opens the link to the ECU whose addressing testEcu.SaveState() copied.
                AppState.InitDiagMode(AppState.EcuAddress, AppState.TesterAddress);


                this.Dispatcher.Invoke(d, new object[] { statusLabel, (testEcu.GetDeviceName() + " en cours d'envoi de messages...") });
                this.Dispatcher.Invoke(d2, new object[] { statusTextBox, (testEcu.GetDeviceName() + " en cours d'envoi de messages...") });
                bool Is_reponse;
                Reply t;

          
                // Each attempt clears the interface, sends Open and waits 500 ms for a frame. The
                // loop stops at the first matching reply or after the fifth attempt; a match on
                // the third try, for example, means three sends.
                i = 0;
                do
                {
                    AppState.ResetInterface();
                    i = i + 1;
                    AppState.AppendLog("------Demande d'ouverture de diagnostic nbr d'essais : " + i.ToString() + " : " + AppState.this_test.Open, true);

                    AppState.SendCommand(AppState.this_test.Open);
                    AppState.ReadResponseFrame(out t, 500);
                    // Contains, so the reply passes if the expected text appears anywhere in the
                    // frame text.
                    Is_reponse = (t.text.Contains(AppState.this_test.Open_answer));
                    AppState.AppendLog("Résultat de la lecture de la réponse " + Is_reponse.ToString() + " : " + t.text, true);
                }
                while ((Is_reponse == false) & (i < 5));

                //Relance si type de fonction mauvaise session ou crc
                if (!Is_reponse & (String.Compare(AppState.this_test.Open, "1080") == 0 | String.Compare(AppState.this_test.Open, "1081") == 0))
                {
                    string txenv2="";
                    string txenvattendu="";
                    // Swaps to the other value: an Open of '1080' that got no match leads to
                    // sending '1081' and expecting '108150' in the reply, and the reverse for
                    // '1081'.
                    switch(AppState.this_test.Open)
                    {
                        case "1080":
                            txenv2 = "1081";
                            txenvattendu = "108150";
                            break;
                        case "1081":
                            txenv2 = "1080";
                            txenvattendu = "108051";
                            break;

                    }
                       
                       
                    // Up to three attempts with 1000 ms reads, twice the wait of the first loop;
                    // Trim removes surrounding whitespace before sending.
                    i = 0;
                    do
                    {

                        AppState.ResetInterface();
                        i = i + 1;
                        AppState.AppendLog("—-Demande d'ouverture de diagnostic 2 nbr d'essais : " + i.ToString() + " : " + txenv2, true);
                        AppState.SendCommand(txenv2.Trim());
                        AppState.ReadResponseFrame(out t, 1000);
                        Is_reponse = (t.text.Contains(txenvattendu));
                        AppState.AppendLog("Résultat de la lecture de la réponse " + Is_reponse.ToString() + " : " + t.text, true);

                    } while (!Is_reponse & (i < 3));
                }


      
            
                // Releases the interface to keep-alive ticks; this line is not reached when an
                // exception jumps to the catch.
                isBusy = false;
            }
            catch (Exception ex)
            {
                // Any exception ends the sequence here: the error dialog, Fermeture_conn and
                // navigation back to Selection_ECU all start from this worker thread.
                this.Erreur_gestion_ecu(ex.ToString());
                
            }
        }

        /// <summary>
        /// Logs the full exception text and shows a modal error dialog. It then closes the session
        /// before leaving, so the unit still receives Message2 and Close after a failure.
        /// </summary>
        private void Erreur_gestion_ecu(string a)
        {
            AppState.AppendLog("Erreur dans l'init de la gestion de l'ecu :", false);
            AppState.AppendLog(a, false);
            
            

            // MessageBox.Show blocks this thread until the operator acknowledges, so the closing
            // frames and navigation wait for that.
            MessageBox.Show("Erreur grave dans la gestion de l'ecu. Veuillez débrancher, rebrancher le dispositif puis recommencer.\nSi le problème persiste, contactez le service informatique Contoso.", "Attention", MessageBoxButton.OK, MessageBoxImage.Hand);
            Fermeture_conn();
            // Called from the workers and the keep-alive timer: the page is built and shown on the UI
            // thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                Selection_ECU test2 = new Selection_ECU(true);
                NavigationService.Navigate(test2);
            }));
          

        }

        /// <summary>
        /// Completion handler of Worker_init, running on the UI thread: switches the animation to
        /// the gray image, starts the keep-alive timer and enables the start button. It also runs
        /// when init_test caught an exception, since that catch keeps the worker from reporting a
        /// failure.
        /// </summary>
        private void Test_Generic_Init_Test(object sender, RunWorkerCompletedEventArgs e)
        {
            string image = "pack://application:,,,/IMAGES/Testeur-300x300 -gray.gif";

            try
            {
                isBusy = true;
                var image1 = new BitmapImage();

                image1.BeginInit();
                image1.UriSource = new Uri(image);
                image1.EndInit();
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(spinnerImage, image1);
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(spinnerImageSecondary, image1);
                
            }
            catch { };

            

           
            isBusy = false;
            // From here, a tick every 3 s sends Tester_present whenever no worker holds isBusy.
            TesterPresentTimer.Enabled = true;
            startButton.IsEnabled = true;
            statusTextBox.AppendText("---Initiation terminée. En attente d'une action.");
            statusTextBox.ScrollToEnd();
            
            Is_OK = true;
            AppState.AppendLog("#################fin de l'init de la gestion de l'ecu ######################", false);
        
        
        }

       
      

        /// <summary>
        /// Sends Tester_present once and waits up to 1000 ms for a reply. The match is only logged,
        /// so an unanswered keep-alive does not stop the test. A tick that finds isBusy set sends
        /// nothing and leaves it to the next interval.
        /// </summary>
        public void OnTesterPresentTick(object source, System.Timers.ElapsedEventArgs e)
        {
            lock (busyLock)
            {
                if (isBusy == false)
                {
                    try
                    {
                
                        this.isBusy = true; //initialise le verou
                        AppState.ResetInterface();
                        AppState.AppendLog("Envoi tester présent :" + AppState.this_test.Tester_present, true);
                        AppState.SendCommand(AppState.this_test.Tester_present);
                        bool Is_reponse = false;
                        Reply t2;
                        AppState.ReadResponseFrame(out t2, 1000);
                        Is_reponse = (t2.text.Contains(AppState.this_test.Tester_present_answer));
                        AppState.AppendLog("Résultat de la lecture de la réponse " + Is_reponse.ToString() + " : " + t2.text, true);
                        this.isBusy = false; // libère le verou 
                    }
                    catch (Exception ex)
                    {
                        Erreur_gestion_ecu(ex.ToString());
                    }
                }
            }
            return;
         
        }


        /// <summary>
        /// Ends the session with the unit: stops and disposes the keep-alive timer, then sends
        /// Message2 up to five times with 500 ms reads. Next it sends Close up to five times with
        /// 1000 ms reads and closes AppState.Device. Any exception ends the sequence silently,
        /// which also skips Device.Close.
        /// </summary>
        private void Fermeture_conn()
        {
            try
            {
                // These checks only log and do not wait for the workers. A worker that was never
                // created throws here, and the empty catch lets the close sequence continue.
                if (Worker_fin_test.IsBusy == true)
                {
                    AppState.AppendLog("Fin du test déjà lancé. Impossible d'envoyer le Close", false);
                }
                if (Worker_fonction_test.IsBusy == true)
                {
                    AppState.AppendLog("Lecture des données en cours, attendre la fin de la lecture pour sauvegarger", false);
                }
                
            }
            catch { }

            try
            {
                SetLabelTextDelegate d = SetText;
                AppendTextDelegate d2 = SetTextBox;
                int i = 0;

                // Stopped first, so no keep-alive frame is sent between the closing frames.
                TesterPresentTimer.Enabled = false;
                TesterPresentTimer.Dispose();

                i=0;
                bool Is_reponse;
                
                Reply t;
                do
                {
                    AppState.ResetInterface();
                    i = i + 1;
                    AppState.AppendLog("Envoi demande nbr d'essais : " + i.ToString() + " : " + AppState.this_test.Message2, true);
                    AppState.SendCommand(AppState.this_test.Message2);
                    AppState.ReadResponseFrame(out t, 500);

                    Is_reponse = (t.text.Contains(AppState.this_test.Message2_answer));
                    AppState.AppendLog("Résultat de la lecture de la réponse " + Is_reponse + " : " + t.text, true);
                } while ((Is_reponse == false) & (i < 5));

                this.Dispatcher.Invoke(d, new object[] { statusLabel, (testEcu.GetDeviceName() + " Test terminé") });
                this.Dispatcher.Invoke(d2, new object[] { statusTextBox, (testEcu.GetDeviceName() + " Fin du test. Attente reception signal vert...") });
            
                i=0;

                // Unlike the Message2 loop, no ResetInterface precedes each Close attempt.
                do
                {
                    //Attente de reception de fin de test
                    i = i + 1;
                    AppState.AppendLog("Envoi demande de sortie de com nbr d'essais : " + i.ToString() + " : " + AppState.this_test.Close, true);
                    AppState.SendCommand(AppState.this_test.Close);
                    AppState.ReadResponseFrame(out t, 1000);
                    Is_reponse = (t.text.Contains(AppState.this_test.Close_answer));
                    AppState.AppendLog("Résultat de la lecture de la réponse " + Is_reponse + " : " + t.text, true);
                } while ((Is_reponse == false) & (i < 5));
                AppState.Device.Close();

            }
            catch { }
        
        }

        //Touche de retour pour recommencer le test
        private void Retour_Click(object sender, RoutedEventArgs e)
        {
   
            // Raising the stop flag first lets message_ON leave its send and hold-on loops. The
            // loop below then waits at most 10 × 500 ms = 5 s for it, and a worker never created
            // just throws into the empty catch.
            this.Is_arret_demande = true;
            int n = 0;

            try
            { 
                while (Worker_fonction_test.IsBusy & n < 10)
                {
                    n++;
                    AppState.AppendLog("controle du worker arrétét de lecture auto ecule inprogress.Try number: " + n + " Envoyer de close tempo 500ms", false);
                    System.Threading.Thread.Sleep(500);    
                }
 
            }
            catch { }

            // Closes the session before navigating, so Selection_ECU is reached with the device
            // already closed.
            Fermeture_conn();
            Selection_ECU test = new Selection_ECU(true);
            NavigationService.Navigate(test);
        }


        //Vert ou rouge pour messaging
        private void Message_OK_ou_NOK(object sender, RoutedEventArgs e)
        {
            // Is_OK alternates the handler: while it is true, the activation branch runs and sets
            // it to false, so the next click takes the deactivation branch. Only a new load
            // (Page_Loaded and Test_Generic_Init_Test) sets it back to true.
            if (Is_OK) // cool envoi de messagerie
            {

                // Any answer other than Yes returns with the buttons, flags and worker left as
                // they were.
                if (MessageBox.Show(("Voulez-vous activer la signalisation?"), "Attention", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) != MessageBoxResult.Yes)
                {
                    return;
                }
                AppState.AppendLog("Choix OUI OK", false);
                stopButton.IsEnabled = false;
                startButton.IsEnabled = false;
                
                string image = "pack://application:,,,/IMAGES/Testeur-300x300 -.gif";

                try
                {
                    var image1 = new BitmapImage();

                    image1.BeginInit();
                    image1.UriSource = new Uri(image);
                    image1.EndInit();
                    WpfAnimatedGif.ImageBehavior.SetAnimatedSource(spinnerImage, image1);
                    WpfAnimatedGif.ImageBehavior.SetAnimatedSource(spinnerImageSecondary, image1);//couleur jaune
            
                }
                catch { };

  

                statusTextBox.AppendText("--Demande de signalisation réussie--");
                statusTextBox.ScrollToEnd();
                AppState.AppendLog("OK: Fin controle graphique dans jaune GEC chargé ", false);

                //Affichage consigne 2

                string[] words2 = AppState.this_test.Action_result.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                consigneTextBox.Clear();
                foreach (string a in words2)
                {
                    consigneTextBox.AppendText(a + Environment.NewLine);
                }
                
                // Cleared before the worker starts, so a stop request left from an earlier path
                // does not end the send loop after its first attempt.
                Is_arret_demande = false;
                // A new BackgroundWorker for each activation; Retour_Click, Fermeture_conn and the
                // deactivation branch read IsBusy on this instance.
                Worker_fonction_test = new System.ComponentModel.BackgroundWorker();
                Worker_fonction_test.DoWork += new System.ComponentModel.DoWorkEventHandler(message_ON);
                Worker_fonction_test.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(message_ON_termine);
                Worker_fonction_test.RunWorkerAsync();

                // Set as soon as the worker starts, before any reply is known; the reply's outcome
                // shows only in the texts and animation chosen by message_ON_termine.
                System.Uri uriValide = new System.Uri("pack://application:,,,/IMAGES/valide.png");
                BitmapImage imageValide = new BitmapImage();
                imageValide.BeginInit();
                imageValide.UriSource = uriValide;
                imageValide.EndInit();
                resultImage.Source = imageValide;
                // Switches the next click to the deactivation branch.
                Is_OK = false;
                startButton.IsEnabled = true;

            }
            else //pas ok pour la messagerie
            {

                AppState.AppendLog("Choix NON OK", false); 
                
                // Tells a running message_ON to leave its loops, which check the flag after each
                // attempt and after each hold-on exchange.
                Is_arret_demande = true;
                Is_OK = false;

                startButton.IsEnabled = false; //Empêche d'activer l'action de test auto avant la fin du thread test antérieur
                stopButton.IsEnabled = false;

                
                string image = "pack://application:,,,/IMAGES/Testeur-300x300 -.gif";

                try
                {
                    var image1 = new BitmapImage();

                    image1.BeginInit();
                    image1.UriSource = new Uri(image);
                    image1.EndInit();
                    WpfAnimatedGif.ImageBehavior.SetAnimatedSource(spinnerImage, image1);
                    WpfAnimatedGif.ImageBehavior.SetAnimatedSource(spinnerImageSecondary, image1);//couleur jaune
            
                }
                catch { };

                statusTextBox.AppendText("--Demande enregistrée mais signalisation toujours présente dans l'outil de diagnostic. Déclenchement action sécurité en cours...");
                statusTextBox.ScrollToEnd();
                AppState.AppendLog("NOK: Retrait signalisation  ", false);

                //terminer thread controle auto ecu + attend la fin pour lancer thread controle message off
                int i = 0;
                try
                {
                    // Waits at most 21 × 500 ms = 10.5 s for message_ON, on the UI thread; i
                    // reaches 21 only when the worker was busy at every check.
                    while (Worker_fonction_test.IsBusy & i < 21)
                    {
                        i = i + 1;
                        AppState.AppendLog("Attente thread lecture auto ecu inprogress.Try number: " + i + " tempo 500ms", false);
                        System.Threading.Thread.Sleep(500);
                    }
                }
                catch { }
                if (i >= 21)
                {
                    statusTextBox.AppendText("Erreur communication diagnostic. Tentative de rétablissement");
                    statusTextBox.ScrollToEnd();
                    AppState.AppendLog("NOK: tentative de rétablir la com avec l'ecu en envoyant un close", false);
                    try
                    {
                        Worker_fonction_test.Dispose();
                        AppState.AppendLog("_________ le bouton est toujours disponible sur le bouton malheureux", false);
                    }
                    catch
                    {
                        AppState.AppendLog("Worker abandonné", false);
                    }
                }

                // message_OFF starts whether or not message_ON has ended.
                Worker_fin_test = new System.ComponentModel.BackgroundWorker();
                Worker_fin_test.DoWork += new System.ComponentModel.DoWorkEventHandler(message_OFF);
                Worker_fin_test.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(message_OFF_termine);
                Worker_fin_test.RunWorkerAsync();
            
            }

        }
        #endregion ////////////////Fin de gestion des événements

        #region /////////////////////////////////////////////////Worker et ses fonctions///////////////////////////////////////////////////////////////
        /// <summary>
        /// Runs on a worker thread and sends Message_ON. Whether the reply contained
        /// Message_ON_answer is kept in Is_test_OK for message_ON_termine.
        /// </summary>
        private void message_ON(object sender, DoWorkEventArgs e)
        {
            AppState.AppendLog("Tache thread initiale controle auto des sorties débutée", false);
       
            try
            {
                lock (busyLock) this.isBusy = true; //initialise le verou
            
                int i = 0;
                bool Is_reponse;
                Reply t;
                SetLabelTextDelegate d = SetText;
                AppendTextDelegate d2 = SetTextBox;

                this.Dispatcher.Invoke(d, new object[] { statusLabel, ("Activation de la signalisation ...") });
                this.Dispatcher.Invoke(d2, new object[] { statusTextBox, ("Demande de signalisation...") });
          
                // Up to five attempts with 500 ms reads, each preceded by ResetInterface, ending
                // early on a matching reply or a stop request.
                i = 0;
                //Execution message on
                do
                {
                    AppState.ResetInterface();
                    i = i + 1;
                    AppState.AppendLog("Envoi demande nbr d'essais : " + i + " : " + AppState.this_test.Message, true);
                    AppState.SendCommand(AppState.this_test.Message);
                    AppState.ReadResponseFrame(out t, 500);

                    Is_reponse = (t.text.Contains(AppState.this_test.Message_answer));
                    AppState.AppendLog("Résultat de la lecture de la réponse " + Is_reponse + " : " + t.text, true);
                } while ((Is_reponse == false) & (i < 5) & (Is_arret_demande == false));
                // Read by message_ON_termine on the UI thread after this worker completes.
                Is_test_OK = Is_reponse;

                //Première demande hold on
                i = 0;
                // With IsHoldOn, HoldOnMessage is resent with 250 ms reads for as long as each
                // reply contains HoldOnMessage_answer and no stop is requested. There is no
                // attempt limit, so isBusy stays set and keep-alive ticks skip for that whole
                // time. Is_test_OK is already fixed, so hold-on replies do not change it.
                if (AppState.this_test.IsHoldOn)
                {
                    do
                    {
                        AppState.AppendLog("Envoi demande d'hold on " + i + " : " + AppState.this_test.HoldOnMessage, true);
                        AppState.SendCommand(AppState.this_test.HoldOnMessage);
                        AppState.ReadResponseFrame(out t, 250);
                        AppState.AppendLog("Résultat " + t.text, true);
                        Is_reponse = (t.text.Contains(AppState.this_test.HoldOnMessage_answer));
                    } while (Is_reponse & (Is_arret_demande == false));
                }
                
            


                // Released before Is_arret_demande is examined and reset below.
                this.isBusy = false;  //libére le verou

                if (Is_arret_demande)
                {
                    AppState.AppendLog("_______ mot passe valide : fin de la tache d'énvoi signalisation. Lancer une requete pour savoir si c'est vert", false);

                }
                else
                {
                    AppState.AppendLog("________ tache activation signalisation failed: attente 9s autorisation acces ", false);

                }
                // Clears the stop request so message_OFF, started after this worker ends, is not
                // cut short by the request that ended this one.
                Is_arret_demande = false;
            }
            catch (Exception ex)
            {
                Erreur_gestion_ecu(ex.ToString());
            
            }

        }

        /// <summary>
        /// Runs on a worker thread and sends Message_OFF with 1000 ms reads. The match against
        /// Message_OFF_answer goes to Is_test_OK for message_OFF_termine.
        /// </summary>
        private void message_OFF(object sender, DoWorkEventArgs e)
        {
            AppState.AppendLog("Tache thread init controle auto des sorties débutée", false);
            int i = 0;
            bool Is_reponse;
            Reply t;
            SetLabelTextDelegate d = SetText;
            AppendTextDelegate d2 = SetTextBox;

            try
            {
                lock (busyLock) this.isBusy = true; //initialise le verou
                this.Dispatcher.Invoke(d, new object[] { statusLabel, ("Activation de la désactivation de la signalisation ...") });
                this.Dispatcher.Invoke(d2, new object[] { statusTextBox, ("Demande de signalisation...") });

                //execution message off
                i = 0;
                // Up to five attempts with 1000 ms reads; the loop also ends after any attempt
                // during which Is_arret_demande is true, and message_ON is what clears that flag
                // as it finishes.
                do
                {
                    AppState.ResetInterface();
                    i = i + 1;
          
                    AppState.AppendLog("Envoi demande nbr d'essais : " + i + " : " + AppState.this_test.Message2, true);
                    AppState.SendCommand(AppState.this_test.Message2);
                    AppState.ReadResponseFrame(out t, 1000);

                    Is_reponse = (t.text.Contains(AppState.this_test.Message2_answer));
                    AppState.AppendLog("Résultat de la lecture de la réponse " + Is_reponse + " : " + t.text, true);
                } while ((Is_reponse == false) & (i < 5) & (Is_arret_demande == false));
                Is_test_OK = Is_reponse;

                this.isBusy = false; //libére le verou
            }
            catch (Exception ex)
            {
                Erreur_gestion_ecu(ex.ToString());
            }

        }

        //valider la signalsation
        private void message_ON_termine(object sender, RunWorkerCompletedEventArgs e)
        {
            SetLabelTextDelegate d = SetText;
            AppendTextDelegate d2 = SetTextBox;
            string image_source;
            // Runs on the UI thread after message_ON returns, including after an exception caught
            // inside it; in that case Is_test_OK keeps whatever value it had before.
            if (Is_test_OK)
            {
                this.Dispatcher.Invoke(d, new object[] { statusLabel, ("Signalisation active") });
                this.Dispatcher.Invoke(d2, new object[] { statusTextBox, ("Fin de la signalisation") });
                image_source = "pack://application:,,,/IMAGES/Testeur-300x300 -ok.gif";
            }
            else
            {
                this.Dispatcher.Invoke(d, new object[] { statusLabel, ("Signalisation non active mais en attente de validation autorisation switchback") });
                this.Dispatcher.Invoke(d2, new object[] { statusTextBox, ("Fin de la signalisation mais en attente pour continuer") });
                image_source = "pack://application:,,,/IMAGES/Testeur-300x300 -hold.gif";

            }

            try
            {
                var image1 = new BitmapImage();

                image1.BeginInit();
                image1.UriSource = new Uri(image_source);
                image1.EndInit();
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(spinnerImage, image1);
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(spinnerImageSecondary, image1);
                   
            }
            catch { };

            // Stays disabled after activation; message_OFF_termine is what enables it.
            stopButton.IsEnabled = false;

        }

        //valider le message de sortie
        private void message_OFF_termine(object sender, RunWorkerCompletedEventArgs e)
        {
            SetLabelTextDelegate d = SetText;
            AppendTextDelegate d2 = SetTextBox;
            string image_source;
            // True only when a Message2 reply contained Message2_answer within the five attempts;
            // otherwise the hold animation and failure texts are shown.
            if (Is_test_OK)
            {
                this.Dispatcher.Invoke(d, new object[] { statusLabel, ("Signalisation désactivée") });
                this.Dispatcher.Invoke(d2, new object[] { statusTextBox, ("--Fin de la désactivation de la signalisation") });
                image_source = "pack://application:,,,/IMAGES/Testeur-300x300 -ok.gif";
            }
            else
            {
                this.Dispatcher.Invoke(d, new object[] { statusLabel, ("Signalisation perdurée.Envoyer skype et consigne apportent apparemment pas suivie") });
                this.Dispatcher.Invoke(d2, new object[] { statusTextBox, ("--Fin de la désactivation mais échec validation.") });
                image_source = "pack://application:,,,/IMAGES/Testeur-300x300 -hold.gif";
            }
            try
            {
                var image1 = new BitmapImage();

                image1.BeginInit();
                image1.UriSource = new Uri(image_source);
                image1.EndInit();
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(spinnerImage, image1);
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(spinnerImageSecondary, image1);
            }
            catch { };
            // Leaves only the stop button usable; the start button stays off until
            // Test_Generic_Init_Test runs again on a new load.
            stopButton.IsEnabled = true;
            startButton.IsEnabled = false;
        }

        #endregion /////////////////////////////////////////Fin Worker//////////////////////////////////////

        #region /////////////////////////////////////gestion des threads pour les éléments externes à wpf///////////////////////////////
        
        /// <summary>
        /// Target of SetLabelTextDelegate. ctrl has to be a Label; otherwise the cast gives null,
        /// the assignment throws and only a log line is written.
        /// </summary>
        private void SetText(Control ctrl, string text)
        {
            try
            {
               (ctrl as Label).Content = text;
            }
            catch {
                AppState.AppendLog("•Erreur affichage[!]", false);
                return;
            }
        
        }

        /// <summary>
        /// Appends without adding a separator, so successive messages run together unless they
        /// carry their own line breaks, then scrolls to the last line.
        /// </summary>
        private void SetTextBox(TextBox ctrl, string text)
        {
             try
            {
                ctrl.Text += text;
                ctrl.ScrollToLine(ctrl.LineCount - 1);
            }
            catch
            {
                    AppState.AppendLog("•Erreur affichage[!]", false);
                return;
            }
        }
        #endregion ////////////////////////////////////////////////fin thread/////////////////////////////////////////////////////
    }
}
