/*
 * Home page of a WPF navigation app. The user picks one of four CAN analysis modes with four
 * buttons that share a yellow and a white brush, and the choice is kept in AppState.Vehicle.name.
 * On load, the page runs the update check before restoring the last saved mode from a per-user
 * registry key. Validating saves the mode to that key and starts a BackgroundWorker that opens the
 * SQLite database with a query chosen by mode; its completion handler then navigates to vehicle
 * selection or to an error page. A separate version thread compares the running version with
 * remote XML data, may download and launch an installer, and posts each line of two local files
 * before emptying them.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Xml;
using System.Data.SQLite;
using Microsoft.Win32;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour Page_Accueil.xaml
    /// </summary>
    public sealed partial class Page_Accueil : Page
    {
        delegate bool BoolPredicate(bool p0);
        /// <summary>
        /// Matches SetStatusText. Worker and download code wrap SetStatusText in this delegate so
        /// Dispatcher.Invoke can change a label on the UI thread.
        /// </summary>
        delegate void SetControlTextHandler(System.Windows.Controls.Control p0, string p1);
        /// <summary>
        /// Highlight for the chosen mode button. Every selection path paints one button with this
        /// brush and the other three with brush_unselected, so at most one button is yellow at a
        /// time.
        /// </summary>
        SolidColorBrush brush_selected = new SolidColorBrush(Colors.Yellow);
        SolidColorBrush brush_unselected = new SolidColorBrush(Colors.White);
        /// <summary>
        /// Created anew on each validation click in BT_GENERIQUE. It runs the database check off
        /// the UI thread.
        /// </summary>
        BackgroundWorker myBackgroundWorker;
        /// <summary>
        /// Null until the first version check. It is kept so CheckVersion can refuse to start a
        /// second check while the previous thread is still alive.
        /// </summary>
        Thread thread_update = null;
        /// <summary>
        /// Starts with all four buttons white and replaces AppState.Vehicle with a fresh
        /// VehicleSelection. A mode from an earlier visit is therefore dropped until CheckRegistry
        /// restores it from the registry on Loaded.
        /// </summary>
        public Page_Accueil()
        {
            InitializeComponent();
            // Init items
            can2MscanButton.Background = brush_unselected;
            can2FullBusButton.Background = brush_unselected;
            hsCanButton.Background = brush_unselected;
            gatewayButton.Background = brush_unselected;
            // Init Variables globales
            AppState.Vehicle = new VehicleSelection();
            // Appends the executing assembly's four-part version to the localized prefix, e.g.
            // prefix followed by 1.2.0.0.
            versionLabel.Content = LocRM.GetString("LocTran_Accueil_Version") 
                + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        
        /// <summary>
        /// Sélection de l'analyse Can2 MSCAN 
        /// </summary>
        private void BT_CAN2_MSCAN(object sender, RoutedEventArgs e)
        {
            // All four selection handlers follow the same steps: set the status text, highlight
            // only their own button, enable validateButton, and store the mode name. BT_GENERIQUE
            // writes that name to the registry, and the worker and CheckRegistry switch on it.
            statusLabel.Content = LocRM.GetString("LocTran_Accueil_Option_2");
            can2MscanButton.Background = brush_selected;
            can2FullBusButton.Background = brush_unselected;
            hsCanButton.Background = brush_unselected;
            gatewayButton.Background = brush_unselected;
            // Activation du boutton Generique
            validateButton.IsEnabled = true;
            // The stored name comes from the same resource as the status text. The worker and
            // CheckRegistry compare it with fixed strings, so the resource text decides which
            // query case is taken.
            AppState.Vehicle.name = LocRM.GetString("LocTran_Accueil_Option_2");
        }

        /// <summary>
        /// Sélection de l'analyse Can2 FULL Bus 
        /// </summary>
        private void BT_CAN2_FB(object sender, RoutedEventArgs e)
        {
            statusLabel.Content = LocRM.GetString("LocTran_Accueil_Option_1");
            can2MscanButton.Background = brush_unselected;
            can2FullBusButton.Background = brush_selected;
            hsCanButton.Background = brush_unselected;
            gatewayButton.Background = brush_unselected;
            // Activation du boutton Generique_FB
            validateButton.IsEnabled = true;
            AppState.Vehicle.name = LocRM.GetString("LocTran_Accueil_Option_1");
        }

        /// <summary>
        /// Sélection de l'analyse High Speed CAN 
        /// </summary>
        private void BT_HS_CAN(object sender, RoutedEventArgs e)
        {
            statusLabel.Content = LocRM.GetString("LocTran_Accueil_Option_3");
            can2MscanButton.Background = brush_unselected;
            can2FullBusButton.Background = brush_unselected;
            hsCanButton.Background = brush_selected;
            gatewayButton.Background = brush_unselected;
            // Activation du boutton Generique
            validateButton.IsEnabled = true;
            // The HS CAN and Gateway handlers store a fixed string that appears as a case in both
            // the worker switch and the CheckRegistry switch.
            AppState.Vehicle.name = "HS Can Toutes Vitesses";
        }


        private void BT_GATEWAY(object sender, RoutedEventArgs e)
        {
            statusLabel.Content = LocRM.GetString("LocTran_Accueil_Option_4");
            can2MscanButton.Background = brush_unselected;
            can2FullBusButton.Background = brush_unselected;
            hsCanButton.Background = brush_unselected;
            gatewayButton.Background = brush_selected;
            // Activation du boutton Generique
            validateButton.IsEnabled = true;
            AppState.Vehicle.name = "Gateway";
        }



        private void BT_GENERIQUE(object sender, RoutedEventArgs e)
        {
            // Disabling the button first stops a second click from starting another worker while
            // one is running. It is not re-enabled here because the completion handler navigates
            // away in both outcomes.
            validateButton.IsEnabled = false;
            // Ecriture du type d'analyse dans la base de registre générale au niveau utilisateur
            RegistryKey currentUserKey = Registry.CurrentUser;
            // OpenSubKey with writable set to true returns null when the key does not exist yet,
            // as on a first launch. That is why the key is created and then reopened below.
            RegistryKey subKeyMoteurACE = currentUserKey.OpenSubKey(LocRM.GetString("LocTran_Accueil_Subkey_Path"), true);
            if (subKeyMoteurACE == null)
                // 1ere demarrage , pas d'analyse precedente => ajout Cle
            {
                currentUserKey.CreateSubKey(LocRM.GetString("LocTran_Accueil_Subkey_Path"));
                subKeyMoteurACE = currentUserKey.OpenSubKey(LocRM.GetString("LocTran_Accueil_Subkey_Path"), true);
            }
            // Persists the chosen mode so CheckRegistry can preselect it on the next start.
            subKeyMoteurACE.SetValue(LocRM.GetString("LocTran_Accueil_Value_HS_CAN"), AppState.Vehicle.name);
            progressLabel.Content = LocRM.GetString("LocTran_Demarrage_Logiciel_PSAFULLANALYSE");
            AppState.AppendLog(LocRM.GetString("LocTran_Demarrage_Logiciel_PSAFULLANALYSE") + AppState.Vehicle.name, false);
            // DoWork runs on a thread pool thread. RunWorkerCompleted is raised back on the UI
            // thread because RunWorkerAsync is called from it, so the completion handler can use
            // NavigationService directly.
            myBackgroundWorker = new BackgroundWorker();
            //s'abonne a l'evenement DoWork 
            myBackgroundWorker.DoWork += new DoWorkEventHandler(myBackgroundWorker_DoWork);
            //s'abonne a l'evenement RunWorkerCompleted 
            myBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(myBackgroundWorker_RunWorkerCompleted);
            // Démarre le Backgroundworker 
            myBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// The order matters. CheckUpdate may block on a modal update dialog and may start the
        /// version thread before CheckRegistry restores the saved mode and re-enables
        /// validateButton.
        /// </summary>
        private void Page_Accueil_Loaded(object sender, RoutedEventArgs e)
        {
            // Verification des mise a jour
            CheckUpdate(); 
            // Charge les pré_requis et teste la connexion avec la base
            CheckRegistry();
        }

        /// <summary>
        /// Runs on the worker thread, so the progress label changes only through Dispatcher.Invoke.
        /// The outcome reaches the completion handler only through AppState.IsDatabaseOk, not
        /// through e.Result.
        /// </summary>
        private void myBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Créer un délégué pour mettre a jour l'affichage
            SetControlTextHandler setStatusText = new SetControlTextHandler(SetStatusText);
            // Mise a jour de l'affichage (Labels ...)
            progressLabel.Dispatcher.Invoke(setStatusText, new object[] { progressLabel, LocRM.GetString("LocTran_Checkversion_Manque_Fichiers4") });
            // Any exception raised while building the connection, choosing the query, opening the
            // database or executing the command is logged with its stack trace. It also sets
            // IsDatabaseOk to false, which sends the user to the error page.
            try
            {
                // Assigne le chemin et le nom de la DB
                string chemindb = LocRM.GetString("LocTran_Fulldiag_Data_Source") + AppState.SelectedDatabasePath + LocRM.GetString("LocTran_Fulldiag_DB_Name");
                // Sauvegarde sous la variable globale du chemin du programme principal
                AppState.AppFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                // Connexion a la base
                AppState.DbConnection = new SQLiteConnection(chemindb);
                AppState.DbCommand = new SQLiteCommand();
                // Each case picks a query resource and a data_program label for
                // AppState.UserChoice. A name that matches no case leaves CommandText unassigned.
                switch (AppState.Vehicle.name)
                {
                    case "Can2 WELRATIX MSCAN":
                        AppState.DbCommand.CommandText = LocRM.GetString("LocTran_Requete_DB_WELRATIX_Can2_MSCAN");
                        AppState.UserChoice.data_program = "MelnoRo eSolutions";
                        break;
                    case "Can2 WELRATIX Fullbus":
                        AppState.DbCommand.CommandText = LocRM.GetString("LocTran_Requete_DB_WELRATIX_Can2_Fullbus");
                        AppState.UserChoice.data_program = "MelnoRo Full";
                        break;
                    case "HS Can Toutes Vitesses":
                        AppState.DbCommand.CommandText = LocRM.GetString("LocTran_Requete_DB_HS_Can_Toutes_Vitesses");
                        AppState.UserChoice.data_program = "MelnoRo Green Living";
                        break;
                    case "Gateway":
                        AppState.DbCommand.CommandText = LocRM.GetString("LocTran_Requete_DB_Gateway");
                        AppState.UserChoice.data_program = "MelnoRo Business";
                        break;
                }
                AppState.DbCommand.Connection = AppState.DbConnection;
                // Fonction permettant la connexion et la lecture de la DB
                AppState.DbConnection.Open();
                // The reader is opened only to prove that the query runs against the database, and
                // no rows are read. IsDatabaseOk is set before the closes below, so an exception
                // from Close still ends with IsDatabaseOk false in the catch.
                AppState.DbReader = AppState.DbCommand.ExecuteReader();
                AppState.IsDatabaseOk = true;
                AppState.DbReader.Close();
                AppState.DbConnection.Close();
            }
            catch (Exception excep_db)
            {
                AppState.AppendLog(excep_db.ToString(), true);
                AppState.IsDatabaseOk = false;
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends. Both branches replace this page through its
        /// NavigationService: Selection_Vehicule when the database check passed, ErreurMoteurAce
        /// otherwise.
        /// </summary>
        private void myBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Test Crash DB
            if (AppState.IsDatabaseOk == true)
            {
                AppState.AppendLog(LocRM.GetString("LocTran_MAJ_DB_Ok"), true);
                AppState.AppendLog(LocRM.GetString("LocTran_Accueil_Redirection_Vehic"), false);
                Selection_Vehicule sv = new Selection_Vehicule();
                this.NavigationService.Navigate(sv);
            }
            else
            {
                AppState.AppendLog(LocRM.GetString("LocTran_MAJ_DB_Ok"), true);
                AppState.AppendLog(LocRM.GetString("LocTran_Accueil_Erreur_Moteur_ACE"), false);
                ErreurMoteurAce ea = new ErreurMoteurAce();
                this.NavigationService.Navigate(ea);
            }
        }

        /// <summary>
        /// The cast requires the caller to be a Label. Every Dispatcher.Invoke call in this class
        /// passes progressLabel.
        /// </summary>
        private void SetStatusText(System.Windows.Controls.Control caller, string text)
        {
            ((System.Windows.Controls.Label)caller).Content = text;
        }

        /// <summary>
        /// Vérification de la derniere analyse dans la base de registre
        /// </summary>
        void CheckRegistry()
        {
            // L'utilisateur peut avoir supprimer les catégories de base de regisytre, il faut utiliser un try catach pour ne pas faire crasher l'appli
            // utilisation de la base de regisytre Générale = CurrentUser
            string Res = string.Empty;
            RegistryKey currentUserKey = Registry.CurrentUser;
            try
            {
                // A missing key makes OpenSubKey return null, so GetValue throws and the catch
                // leaves Res empty. A missing value is null, which Convert.ToString also turns
                // into an empty string. In both cases no button is preselected.
                Res = System.Convert.ToString(currentUserKey.OpenSubKey(LocRM.GetString("LocTran_Accueil_Subkey_Path"), true).GetValue(LocRM.GetString("LocTran_Accueil_Value_HS_CAN")));

            }
            catch { Res = string.Empty; }

            // Mirrors the four click handlers. A saved name equal to one case restores its
            // highlight, status text, enabled validate button and Vehicle.name. Any other value
            // changes nothing.
            switch (Res)
            {
                case "Can2 WELRATIX MSCAN":
                    statusLabel.Content = LocRM.GetString("LocTran_Accueil_Option_2");
                    can2MscanButton.Background = brush_selected;
                    can2FullBusButton.Background = brush_unselected;
                    hsCanButton.Background = brush_unselected;
                    gatewayButton.Background = brush_unselected;
                    // Activation du boutton Generique
                    validateButton.IsEnabled = true;
                    AppState.Vehicle.name = LocRM.GetString("LocTran_Accueil_Option_2");
                    break;
                case "Can2 WELRATIX Fullbus":
                    statusLabel.Content = LocRM.GetString("LocTran_Accueil_Option_1");
                    can2MscanButton.Background = brush_unselected;
                    can2FullBusButton.Background = brush_selected;
                    hsCanButton.Background = brush_unselected;
                    gatewayButton.Background = brush_unselected;
                    // Activation du boutton Generique
                    validateButton.IsEnabled = true;
                    AppState.Vehicle.name = LocRM.GetString("LocTran_Accueil_Option_1");
                    break;
                case "HS Can Toutes Vitesses":
                    statusLabel.Content = LocRM.GetString("LocTran_Accueil_Option_3");
                    can2MscanButton.Background = brush_unselected;
                    can2FullBusButton.Background = brush_unselected;
                    hsCanButton.Background = brush_selected;
                    gatewayButton.Background = brush_unselected;
                    // Activation du boutton Generique
                    validateButton.IsEnabled = true;
                    AppState.Vehicle.name = "HS Can Toutes Vitesses";
                    break;
                case "Gateway":
                    statusLabel.Content = LocRM.GetString("LocTran_Accueil_Option_4");
                    can2MscanButton.Background = brush_unselected;
                    can2FullBusButton.Background = brush_unselected;
                    hsCanButton.Background = brush_unselected;
                    gatewayButton.Background = brush_selected;
                    // Activation du boutton Generique
                    validateButton.IsEnabled = true;
                    AppState.Vehicle.name = "Gateway";
                    break;
            }
        }

        /// <summary>
        /// Deletes the installer left from the last update, then reads the update result value from
        /// the registry. "None" only logs, and "Update" logs and starts CheckVersion. Any other
        /// value, including a missing one, shows DialogUpdate and rereads the value after the
        /// dialog closes.
        /// </summary>
        void CheckUpdate()
        {
            // Suppression du fichier d'installation de la derniere mise a jour
            string installerPath = Path.GetTempPath() + LocRM.GetString("LocTran_MAJ_Install_Path");
            // File.Delete does not throw for a file that is absent. The empty catch therefore
            // covers other failures, such as an invalid path or a file still in use.
            try
            {
                File.Delete(installerPath);
            }
            catch
            {
            }
            // Lecture du resultat ( y a t il une mise a jour a faire )
            // Init Regsitre utilisateur
            RegistryKey currentUserKey = Registry.CurrentUser;
            string Res = string.Empty;
            try
            {
                // A missing key makes OpenSubKey return null, as in CheckRegistry. The empty catch
                // keeps Res empty, which leads to the default branch and the update dialog.
                Res = System.Convert.ToString(currentUserKey.OpenSubKey(LocRM.GetString("LocTran_Accueil_Subkey_Path"), true).GetValue(LocRM.GetString("LocTran_UPDATE_Value_Resultat")));
            }
            catch
            {
            }
            switch (Res)
            {
                case "None":
                    AppState.AppendLog(LocRM.GetString("LocTran_activate_Page_2_update_s11"), false);
                    return;
                case "Update":
                    AppState.AppendLog(LocRM.GetString("LocTran_activate_Page_2_update_s12"), false);
                    CheckVersion();
                    return;
                default:
                    AppState.AppendLog(LocRM.GetString("LocTran_Activate_Page_2_update_s14"), false);
                    // Lancement de la fenetre de mise a jour
                    DialogUpdate dialogUpdate = new DialogUpdate();
                    // ShowDialog blocks here until the dialog closes, so the second read below
                    // sees the registry as it stands after the dialog.
                    dialogUpdate.ShowDialog();
                    break;
            }

            // Verification du resultat
            try
            {
                // The second switch also knows "NoUpdate" and "UpdateAsk". Both "Update" and
                // "UpdateAsk" start CheckVersion, and an exception from a missing key is
                // swallowed.
                Res = System.Convert.ToString(currentUserKey.OpenSubKey(LocRM.GetString("LocTran_Accueil_Subkey_Path"), true).GetValue(LocRM.GetString("LocTran_UPDATE_Value_Resultat")));
                switch (Res)
                {
                    case "None":
                        AppState.AppendLog(LocRM.GetString("LocTran_activate_Page_2_update_s11"), false);
                        break;
                    case "NoUpdate":
                        AppState.AppendLog(LocRM.GetString("LocTran_Activate_Page_2_update_s3"), false);
                        break;
                    case "Update":
                        AppState.AppendLog(LocRM.GetString("LocTran_activate_Page_2_update_s12"), false);
                        CheckVersion();
                        break;
                    case "UpdateAsk":
                        AppState.AppendLog(LocRM.GetString("LocTran_Activate_Page_2_update_s4"), false);
                        CheckVersion();
                        break;
                    default:
                        AppState.AppendLog(LocRM.GetString("LocTran_Activate_Page_2_update_s5"), false);
                        break;
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Runs on the UI thread. It sets the progress label, then starts CheckVersionAvailable on
        /// a new thread unless the previous one is still alive, so this method never runs two
        /// checks at once.
        /// </summary>
        void CheckVersion()
        {
            // Init label info
            progressLabel.Content = LocRM.GetString("LocTran_Accueil_Version_eC");
            if (thread_update != null)
            {
                if (thread_update.IsAlive == true)
                {
                    return;
                }
            }
            // On exectute la fonction
            thread_update = new Thread(new System.Threading.ThreadStart(CheckVersionAvailable));
            // A new Thread is a foreground thread by default, so a running check keeps the process
            // alive until CheckVersionAvailable returns.
            thread_update.Start();
        }

        /// <summary>
        /// Runs on thread_update, in three steps: read the two remote XML documents, compare
        /// versions and maybe download, then upload two local files. Any exception in any step goes
        /// to the final catch, which only closes the open file reader. An error in an early step
        /// therefore also skips the uploads and the emptying of the files.
        /// </summary>
        private void CheckVersionAvailable()
        {
            // Assignation du delegué (Permet de mettre a jour l'affichage depuis un autre thread)
            SetControlTextHandler setStatusText = new SetControlTextHandler(SetStatusText);
            Version latestVersion = null;
            string path = string.Empty;
            StreamReader updatefile = null;
            try
            {
                // init du reader xml
                XmlTextReader reader = new XmlTextReader(LocRM.GetString("LocTran_Accueil_Site_2"));
                // With XmlResolver set to null, the reader does not fetch external resources, such
                // as a DTD that the document refers to.
                reader.XmlResolver = null;
                // Poision le reader sur le premier element
                reader.MoveToContent();
                // Init variable global
                string elementName = string.Empty;
                // Only a root element named by the UPDATE_PROGRAM resource is read. With any other
                // root, latestVersion stays null and path stays empty.
                if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == LocRM.GetString("LocTran_Accueil_XML_UPDATE_PROGRAM")))
                {
                    // Lecture des nodes 
                    while (reader.Read())
                    {
                        // Si le node est un element, on assigne a la variable global
                        if (reader.NodeType == XmlNodeType.Element)
                            elementName = reader.Name;
                        else
                        {
                            // Si le node est un text ou a valeur
                            if ((reader.NodeType == XmlNodeType.Text) && (reader.HasValue))
                            {
                                // Element Version , on consulte le numero de version disponible
                                if (elementName == LocRM.GetString("LocTran_Accueil_XML_VERSION"))
                                    latestVersion = new Version(reader.Value);
                                // Element url , on consulte le chemin de l'adresse du fichier MAJ
                                else if (elementName == LocRM.GetString("LocTran_Accueil_XML_URL"))
                                    path = reader.Value;
                            }
                        }
                    }
                }
                // The second document is parsed the same way, but only its version text is kept,
                // in AppState.CurrentVersion. That value is logged, and only latestVersion is
                // compared with the running version.
                reader = new XmlTextReader(LocRM.GetString("LocTran_Accueil_Site_1"));
                reader.XmlResolver = null;
                // Poision le reader sur le premier element
                reader.MoveToContent();
                // Init variable global
                elementName = string.Empty;
                if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == LocRM.GetString("LocTran_Accueil_XML_UPDATE_BASE")))
                {
                    // Lecture des nodes 
                    while (reader.Read())
                    {
                        // Si le node est un element, on assigne a la variable global
                        if (reader.NodeType == XmlNodeType.Element)
                            elementName = reader.Name;
                        else
                        {
                            // Si le node est un text ou a valeur
                            if ((reader.NodeType == XmlNodeType.Text) && (reader.HasValue))
                            {
                                // Element Version , on consulte le numero de version disponible
                                if (elementName == LocRM.GetString("LocTran_Accueil_XML_VERSION"))
                                    AppState.CurrentVersion = new Version(reader.Value);
                            }
                        }
                    }
                }
                //Comparaison de la version actuelle avec la dernière version présente sur le serveur
                Version runningVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                // Dispatcher.Invoke is required here because this method does not run on the UI
                // thread that owns progressLabel.
                progressLabel.Dispatcher.Invoke(setStatusText, new object[] { progressLabel, LocRM.GetString("LocTran_Accueil_CHECKVERSION_Label") });
                AppState.AppendLog(LocRM.GetString("LocTran_Accueil_CHECKVERSION_Label"), false);
                AppState.AppendLog(LocRM.GetString("LocTran_Accueil_CHECKVERSION_Label_2") + latestVersion.ToString(), false);
                AppState.AppendLog(LocRM.GetString("LocTran_Accueil_CHECKVERSION_Label_3") + AppState.CurrentVersion.ToString(), false);
                if (runningVersion.CompareTo(latestVersion) >= 0)
                {
                    progressLabel.Dispatcher.Invoke(setStatusText, new object[] { progressLabel, LocRM.GetString("LocTran_Accueil_CHECKVERSION_UPTODATE") });
                }
                else
                {
                    // MessageBox.Show is called on this worker thread. It blocks this thread, not
                    // the UI thread, until the user answers.
                    if (MessageBox.Show(LocRM.GetString("LocTran_Accueil_CHECKVERSION_NEWUPDATE"), LocRM.GetString("LocTran_Accueil_CHECKVERSION_NEWUPDATE_Appdata"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        WebClient client = new WebClient();
                        string fileName = Path.GetTempPath() + LocRM.GetString("LocTran_MAJ_Install_Path");
                        Uri Url = new Uri(path);
                        client.DownloadFileCompleted += new AsyncCompletedEventHandler(CheckVersionAvailableDownloadCompleted);
                        client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(CheckVersionAvailableDownload);
                        // DownloadFileAsync returns at once. The installer goes to the same temp
                        // path that CheckUpdate deletes on the next start, and progress and
                        // completion are reported by the two handlers below.
                        client.DownloadFileAsync(Url, fileName);
                    }
                }
                // Envoi des statistiques de lancement
                updatefile = new StreamReader(AppState.ErrorReportPath);
                string line;
                // Each line of the error report file is sent as its own POST: the URL ends with
                // the line, and the body is the line's ASCII bytes. A failed request throws to the
                // outer catch, which stops the remaining lines and keeps the file from being
                // emptied.
                while ((line = updatefile.ReadLine()) != null)
                {
                    HttpWebRequest request = WebRequest.Create(LocRM.GetString("LocTran_Stats_Start_Path") + line) as HttpWebRequest;
                    // Characters outside 7-bit ASCII become '?'. For example, "abc" gives 3 bytes,
                    // and that count is set as ContentLength before the request stream is opened.
                    byte[] bytes = System.Text.ASCIIEncoding.ASCII.GetBytes(line);
                    request.Method = LocRM.GetString("LocTran_Stats_POST");
                    request.ContentType = LocRM.GetString("LocTran_Stats_Content_Type");
                    request.ContentLength = bytes.Length;
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(bytes, 0, bytes.Length);
                    }
                    // Reading the response body to the end completes the exchange for this line.
                    // Each success appends the same OK entry to the log.
                    var responseStream = request.GetResponse().GetResponseStream();
                    var reader_stats = new StreamReader(responseStream);
                    string res = reader_stats.ReadToEnd();
                    AppState.AppendLog(LocRM.GetString("LocTran_Stats_Start_OK"), true);
                }
                updatefile.Close();
                // Reached only after every line was sent. Deleting the file and recreating it
                // empty keeps the same lines from being sent again on a later run.
                try
                {
                    File.Delete(AppState.ErrorReportPath);
                    File.CreateText(AppState.ErrorReportPath).Close();
                }
                catch
                {
                }
                // Envoi des logs
                updatefile = new StreamReader(AppState.JournalPath);
                // Same upload loop for the journal file, sent to the end-statistics address. The
                // journal is then emptied the same way, but only after all of its lines succeed.
                while ((line = updatefile.ReadLine()) != null)
                {
                    HttpWebRequest request = WebRequest.Create(LocRM.GetString("LocTran_Stats_Fin_Path") + line) as HttpWebRequest;
                    byte[] bytes = System.Text.ASCIIEncoding.ASCII.GetBytes(line);
                    request.Method = LocRM.GetString("LocTran_Stats_POST");
                    request.ContentType = LocRM.GetString("LocTran_Stats_Content_Type");
                    request.ContentLength = bytes.Length;
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(bytes, 0, bytes.Length);
                    }
                    var responseStream = request.GetResponse().GetResponseStream();
                    var reader_stats = new StreamReader(responseStream);
                    string res = reader_stats.ReadToEnd();
                    AppState.AppendLog(LocRM.GetString("LocTran_Stats_Start_OK"), true);
                }
                updatefile.Close();
                try
                {
                    File.Delete(AppState.JournalPath);
                    File.CreateText(AppState.JournalPath).Close();
                }
                catch
                {
                }
            }
            catch
            {
                // A failed upload still closes the file being read.
                if (updatefile != null)
                    updatefile.Close();
            }


        }

        /// <summary>
        /// A failed or cancelled download only shows an error box. On success, the installer is
        /// started, IsRetryEnabled is cleared and shutdown is queued. If starting the installer
        /// throws, the downloaded file is deleted and the same error box is shown.
        /// </summary>
        private void CheckVersionAvailableDownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            SetControlTextHandler setStatusText = new SetControlTextHandler(SetStatusText);
            if (e.Error != null || e.Cancelled)
            {
                MessageBox.Show(LocRM.GetString("LocTran_MAJ_Install_KO"), LocRM.GetString("LocTran_icp_Error_Init"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            AppState.AppendLog(LocRM.GetString("LocTran_MAJ_Install_OK"), false);
            // The label changes through Dispatcher.Invoke because this handler runs on the thread
            // WebClient raises its events on, which is not necessarily the UI thread.
            progressLabel.Dispatcher.Invoke(setStatusText, new object[] { progressLabel, LocRM.GetString("LocTran_Accueil_CHECKVERSION_INSTALL") });
            string installerPath = Path.GetTempPath() + LocRM.GetString("LocTran_MAJ_Install_Path");
            try
            {
                System.Diagnostics.Process.Start(installerPath);
                AppState.IsRetryEnabled = false;
                var app = System.Windows.Application.Current;
                // BeginInvoke with Background priority queues Shutdown behind higher-priority work
                // already waiting on the dispatcher. It runs only after the installer process has
                // been started.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    app.Shutdown();
                }));
            }
            catch (Exception)
            {
                try
                {
                    // Removes the downloaded installer so it is not left behind when it could not
                    // be started.
                    File.Delete(installerPath);
                }
                catch
                {
                }
                MessageBox.Show(LocRM.GetString("LocTran_MAJ_Install_KO"), LocRM.GetString("LocTran_icp_Error_Init"), MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Converts the received and total byte counts to double through their string form, then
        /// shows the truncated percentage. For example, 1536 of 4096 bytes gives 37.5, shown as
        /// "37%".
        /// </summary>
        void CheckVersionAvailableDownload(object sender, DownloadProgressChangedEventArgs e)
        {
            SetControlTextHandler setStatusText = new SetControlTextHandler(SetStatusText);
            double bytesIn = double.Parse(e.BytesReceived.ToString());
            double totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
            double percentage = bytesIn / totalBytes * 100;
            progressLabel.Dispatcher.Invoke(setStatusText, new object[] { progressLabel, LocRM.GetString("LocTran_Accueil_CHECKVERSION_telecharg") + Math.Truncate(percentage).ToString() + "%" });
        }

    }

}
