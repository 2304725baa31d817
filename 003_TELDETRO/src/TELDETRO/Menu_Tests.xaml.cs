/*
 * Lists diagnostic tests read from the SELECT_TEST table, decides for each one whether it can run
 * on the current vehicle, and launches the selected test. Page_Loaded reopens the shared database
 * connection, can clear the navigation history, and starts a BackgroundWorker. The worker's DoWork
 * reads every row into ma_liste_tests_brute, checks each row against AppState.CarModelEcu, the ECU
 * protocol and the fuel type, then copies the enabled rows into ma_liste_tests_filtree and
 * ma_liste_tests. RunWorkerCompleted runs on the UI thread: it attaches an image to each item and
 * fills the ListView, or opens the error page if the worker failed. Selecting an item stores it in
 * the static AppState.this_test. The test button then reads that test's parameters from its own
 * table, asks for cable changes when needed, closes the connection and opens Test_Generic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using EcuCommunication;

namespace TELDETRO
{
    public partial class Menu_Tests
    {
        /// <summary>
        /// Set by the constructor and read only in Page_Loaded, where true clears the back stack
        /// before the list is built.
        /// </summary>
        private bool _purge_historique;

        #region Members
        /// <summary>
        /// Holds the row object being built in worker_DoWork. It is a field rather than a local, is
        /// reassigned for every row, and after the loop still points at the last row read.
        /// </summary>
        private MaClasse_Select_Menu_Actions_ListView data;
        /// <summary>
        /// Created again on each Page_Loaded. The checkbox handlers check its IsBusy flag so they
        /// do not replace lists that DoWork is still clearing and filling.
        /// </summary>
        private BackgroundWorker worker;
        /// <summary>
        /// The list the ListView shows. It is always replaced by a copy of the filtered or the raw
        /// list, never edited in place after DoWork.
        /// </summary>
        private List<MaClasse_Select_Menu_Actions_ListView> ma_liste_tests;
        /// <summary>
        /// Only the tests whose IsEnabled stayed true after the checks in DoWork. It shares item
        /// objects with the raw list.
        /// </summary>
        private List<MaClasse_Select_Menu_Actions_ListView> ma_liste_tests_filtree;
        /// <summary>
        /// Every row of SELECT_TEST, enabled or not. Disabled items carry the pending_reason that
        /// SelectionChanged shows to the user.
        /// </summary>
        private List<MaClasse_Select_Menu_Actions_ListView> ma_liste_tests_brute;
        #endregion

        /// <summary>
        /// Pass true when earlier pages should not be reachable with Retour. In that case Retour
        /// finds no back entry and builds a new Selection_ECU(true) instead.
        /// </summary>
        public Menu_Tests(bool purge_historique)
        {
            InitializeComponent();
            _purge_historique = purge_historique;
        }

        /// <summary>
        /// Runs whenever the page is loaded, and each run rebuilds the lists, clears the ListView
        /// and starts a fresh worker. The reader and connection are closed first, with any
        /// exception ignored, so that Open below starts from a closed connection whatever an
        /// earlier page left behind. Open itself is not guarded.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The shared reader is closed before its connection. An exception from either step
                // is swallowed, because only the Open that follows has to succeed.
                AppState.DbReader.Close();
            }
            catch { }

            try
            {
                AppState.DbConnection.Close();
            }
            catch { }

            AppState.DbConnection.Open();

            // Purging empties the back stack one entry at a time until RemoveBackEntry returns
            // null. After that, Retour opens a new Selection_ECU.
            if (_purge_historique)
            {
                for (JournalEntry entry = NavigationService.RemoveBackEntry(); entry != null; entry = NavigationService.RemoveBackEntry()) ;
            }

            // The lists are created here on the UI thread before the worker starts, so DoWork can
            // Clear and fill them without null checks.
            ma_liste_tests = new List<MaClasse_Select_Menu_Actions_ListView>();
            ma_liste_tests_brute = new List<MaClasse_Select_Menu_Actions_ListView>();
            ma_liste_tests_filtree = new List<MaClasse_Select_Menu_Actions_ListView>();


            // Cleared so that a second load does not add the items again on top of those added by
            // the previous RunWorkerCompleted.
            myListView_Menu.Items.Clear();

            AppState.AppendLog(Langue.getString("Myballoon8"), false);

            // DoWork runs on a thread-pool thread and touches only the lists and AppState.
            // RunWorkerCompleted is raised back on the UI thread, because RunWorkerAsync is called
            // from it, so only that handler touches the ListView.
            worker = new BackgroundWorker();
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            worker.RunWorkerAsync();
        }


        #region MyListView
        /// <summary>
        /// Also fires when the ListView is cleared or when code sets SelectedIndex, not only on a
        /// click. If nothing is selected, the cast yields null, reading Designation throws, and the
        /// catch resets the status label and disables the run button. Example: Items.Clear in
        /// Configure_Affichage passes through that catch before index 0 is selected again.
        /// </summary>
        private void myListView_Menu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                AppState.this_test = new MaClasse_Select_Menu_Actions_ListView();
                AppState.this_test = (MaClasse_Select_Menu_Actions_ListView)myListView_Menu.SelectedItem;

                monStatusLabel.Content = Langue.getString("Select_Test") + AppState.this_test.Designation;

                // Disabled tests can be selected when the unfiltered list is shown. Selecting one
                // shows the pending_reason written by DoWork and keeps the run button off, so
                // button_Test_Click cannot start it.
                if (!AppState.this_test.IsEnabled)
                {
                    button_Test.IsEnabled = false;

                    MessageBox.Show(Langue.getString("Not_Available_Start") + AppState.this_test.pending_reason + Langue.getString("Not_Available"), Langue.getString("Not_Available_Caption"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    AppState.AppendLog(AppState.this_test.Action_Name + " : Pending (" + AppState.this_test.pending_reason, false);
                }
                else
                {
                    button_Test.IsEnabled = true;
                }
            }
            catch
            {
                monStatusLabel.Content = Langue.getString("No_Test_Selected");
                button_Test.IsEnabled = false;
            }
        }
        #endregion

        #region Navigation
        /// <summary>
        /// The connection is closed before leaving, and Page_Loaded of this page or of a later one
        /// opens it again. GoBack throws when the back stack is empty, which sends control to the
        /// catch.
        /// </summary>
        private void button_Retour_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AppState.DbConnection.Close();
            }
            catch { }


            // With the history purged on load there is no back entry: a new Selection_ECU opens.
            try
            {
                NavigationService.GoBack();
            }
            catch
            {
                Selection_ECU selection_ECU = new Selection_ECU(true);
                NavigationService.Navigate(selection_ECU);
            }
        }
        #endregion

        #region SizeChanged
        /// <summary>
        /// Sizes the three columns in proportion to the window width on an 800-unit basis. At 800
        /// they get 100, 100 and 550; at 1200 they get 150, 150 and 825. Together they always take
        /// 750/800 of the width.
        /// </summary>
        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double width = this.WindowWidth;

            Colone1.Width = width * 100 / 800;
            Colone2.Width = width * 100 / 800;
            Colone3.Width = width * 550 / 800;
        }
        #endregion

        #region Background Worker
        /// <summary>
        /// Reads every row first, then runs the checks in a fixed order: ECU known, ECU started,
        /// ODX alias, protocol command present, fuel type. The first check that fails sets
        /// IsEnabled false and a pending_reason, and later checks are skipped. Any exception ends
        /// the method in the catch, leaving the lists as far as they were filled.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The lists are cleared again here, so a rerun starts empty even if the previous run
            // stopped halfway.
            ma_liste_tests.Clear();
            ma_liste_tests_brute.Clear();
            ma_liste_tests_filtree.Clear();

            try
            {
                // A new command object replaces the shared AppState.DbCommand. button_Test_Click
                // does the same, so no parameters from one query carry over to the next.
                AppState.DbCommand = new System.Data.SQLite.SQLiteCommand();

                //On extrait les tests depuis la base de donnée
                AppState.DbCommand.Connection = AppState.DbConnection;
                AppState.DbCommand.CommandText = "SELECT Id,Designation,ECU,CarbType,Table_Name,CAN,Uds,Kwp FROM SELECT_TEST";
                // The reader is kept in AppState, where Page_Loaded and button_Test_Click close it
                // before their own queries.
                AppState.DbReader = AppState.DbCommand.ExecuteReader();

                //On rempli la liste des tests issue de la base de donnée
                while (AppState.DbReader.Read())
                {
                    // Each row gets its own object, so the items added to the raw list stay
                    // distinct even though they all pass through the same field.
                    this.data = new MaClasse_Select_Menu_Actions_ListView();

                    this.data.IsEnabled = true; //On part du principe qu'il est disponible

                    this.data.ID = AppState.ReadIntField("Id");
                    this.data.Designation = AppState.ReadStringField("Designation");
                    this.data.Calculateur = AppState.ReadStringField("ECU");
                    this.data.Carburant = AppState.ReadStringField("CarbType");
                    this.data.Table_Name = AppState.ReadStringField("Table_Name");
                    // "NAME" is the marker for "no command". Action_Name is replaced by the UDS or
                    // CAN command name only when the test is enabled.
                    this.data.Action_Name = "NAME"; //Définition temporaire
                    this.data.Action_Name_Can = AppState.ReadStringField("CAN");
                    this.data.Action_Name_Uds = AppState.ReadStringField("Uds");
                    this.data.Action_Name_Kwp = AppState.ReadStringField("Kwp");

                    // Every row goes into the raw list whatever its later status. The filtering
                    // happens only after the loop, on a copy.
                    ma_liste_tests_brute.Add(this.data);
                }

                // Closed before the checks, because the loop below uses only the in-memory list
                // and AppState, not the database.
                AppState.DbReader.Close();

                //On déclare l'IHM connectée pour autoriser l'activation conditionnelle
                AppState.IsDatabaseOk = true;

                //On récupère les ECU sur le réseau
                foreach (MaClasse_Select_Menu_Actions_ListView test in ma_liste_tests_brute)
                {
                    // Lookup here uses Get_ECU() (the position) only. An ECU known only by another of its names
                    // counts as unknown.
                    ECU ecu_trouve = AppState.CarModelEcu.Find(e2 => e2.Get_ECU() == test.Calculateur);


                    // The branches are exclusive and ordered, so each later check assumes the
                    // earlier ones passed. Example: an ECU that is found but not started gets the
                    // Unresponsive reason and is never checked for its ODX file or protocol.
                    if (ecu_trouve == null)
                    {
                        test.IsEnabled = false;
                        test.pending_reason = Langue.getString("Unknow") + test.Calculateur + ")";
                        AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Szab1") + test.Calculateur + ")", false);
                    }
                    else if (!ecu_trouve.Get_Started())
                    {
                        test.IsEnabled = false;
                        test.pending_reason = Langue.getString("Unresponsive") + test.Calculateur + Langue.getString("Unresponsive_End");
                        AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Myngly120") + test.Calculateur + Langue.getString("Szab2"), false);
                    }
                    else if (!ecu_trouve.getActiveEcuFichierOdx().Contains(AppState.Vehicle.Alias))
                    {
                        // Contains is a substring test: the active ODX file name passes when the
                        // vehicle alias appears anywhere in it, and fails otherwise.
                        test.IsEnabled = false;
                        test.pending_reason = Langue.getString("Unknow_Project") + test.Calculateur + Langue.getString("Unknow_Project_End");
                        AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Myngly120") + test.Calculateur + Langue.getString("Szab3"), false);
                    }
                    else
                    {                   
                        // Decides which command column governs the test. UDS ECUs use the Uds
                        // column, and every other ECU uses the CAN column.
                        if(ecu_trouve.Is_Uds())
                        {
                            // Any command text containing NAME counts as absent, because Contains
                            // matches a substring, not only the exact marker written by default.
                            if (test.Action_Name_Uds.Contains("NAME")) //Si pas de fonctionnel Uds
                            {
                                test.IsEnabled = false;
                                test.pending_reason = Langue.getString("TestGeneric_Not_Apply_to") + test.Calculateur + Langue.getString("TestGeneric_Uds_End");
                                AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Myngly120") + test.Calculateur + Langue.getString("Szab4"), false);
                            }
                            else
                            {
                                // Petrol and Diesel tests need the vehicle's car_type to contain
                                // the same word. Any other Carburant value, including an empty one
                                // or a different letter case, reaches default, and the test
                                // applies to every fuel.
                                switch (test.Carburant)
                                {
                                    case "Petrol":
                                        {
                                            if (AppState.Fuel.car_type.Contains("Petrol"))
                                            {
                                                test.IsEnabled = true;

                                                AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Stefazesf1") + test.Calculateur + Langue.getString("Myngly12"), false);

                                                // Action_Name is replaced only on the enabled paths,
                                                // so disabled tests keep "NAME". button_Test_Click
                                                // later uses Action_Name as the titre value in its
                                                // query.
                                                test.Action_Name = test.Action_Name_Uds;
                                            }
                                            else
                                            {
                                                test.IsEnabled = false;
                                                test.pending_reason = Langue.getString("Test_Not_Applicable_Diesel_Vehicle");

                                                AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Myngly170"), false);
                                            }
                                            break;
                                        }
                                    case "Diesel":
                                        {
                                            if (AppState.Fuel.car_type.Contains("Diesel"))
                                            {
                                                test.IsEnabled = true;

                                                AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Stefazesf1") + test.Calculateur + Langue.getString("Myngly13"), false);

                                                test.Action_Name = test.Action_Name_Uds;
                                            }
                                            else
                                            {
                                                test.IsEnabled = false;
                                                test.pending_reason = Langue.getString("Test_Not_Applicable_Petrol_Vehicle");

                                                AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Myngly180"), false);
                                            }
                                            break;
                                        }
                                    default:
                                        {
                                            test.IsEnabled = true;

                                            AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Stefazesf1") + test.Calculateur + Langue.getString("Mandatoire"), false);

                                            test.Action_Name = test.Action_Name_Uds;
                                            break;
                                        }
                                }
                            }
                        }
                        else
                        {
                            // Mirrors the UDS branch, but uses the CAN column and the CAN log
                            // keys.
                            if (test.Action_Name_Can.Contains("NAME")) //Si pas de commande Can
                            {
                                test.IsEnabled = false;
                                test.pending_reason = Langue.getString("TestGeneric_Not_Apply_to") + test.Calculateur + Langue.getString("TestGeneric_Can_End");
                                AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Myngly120") + test.Calculateur + Langue.getString("Szab5"), false);
                            }
                            else
                            {
                                switch (test.Carburant)
                                {
                                    case "Petrol":
                                        {
                                            if (AppState.Fuel.car_type.Contains("Petrol"))
                                            {
                                                test.IsEnabled = true;

                                                AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Stefazesf1") + test.Calculateur + Langue.getString("PetrolCan"), false);

                                                test.Action_Name = test.Action_Name_Can;
                                            }
                                            else
                                            {
                                                test.IsEnabled = false;
                                                test.pending_reason = Langue.getString("Test_Not_Applicable_Diesel_Vehicle");

                                                AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Myngly170"), false);
                                            }
                                            break;
                                        }
                                    case "Diesel":
                                        {
                                            if (AppState.Fuel.car_type.Contains("Diesel"))
                                            {
                                                test.IsEnabled = true;

                                                AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Stefazesf1") + test.Calculateur + Langue.getString("Myngly13"), false);

                                                test.Action_Name = test.Action_Name_Can;
                                            }
                                            else
                                            {
                                                test.IsEnabled = false;
                                                test.pending_reason = Langue.getString("Test_Not_Applicable_Petrol_Vehicle");

                                                AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Myngly180"), false);
                                            }
                                            break;
                                        }
                                    default:
                                        {
                                            test.IsEnabled = true;

                                            AppState.AppendLog(Langue.getString("Global1") + test.Designation + Langue.getString("Stefazesf1") + test.Calculateur + Langue.getString("CanMandatoire"), false);

                                            test.Action_Name = test.Action_Name_Can;
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }

                // The filtered list is a copy of the raw list with disabled items removed. The
                // copy holds the same objects, so the Img set later on an item shows in both
                // lists. ma_liste_tests starts as a copy of the filtered list, so the first
                // display shows enabled tests only.
                ma_liste_tests_filtree = new List<MaClasse_Select_Menu_Actions_ListView>(ma_liste_tests_brute);
                ma_liste_tests_filtree.RemoveAll(e2 => e2.IsEnabled == false);
                ma_liste_tests = new List<MaClasse_Select_Menu_Actions_ListView>(ma_liste_tests_filtree);
            }
            catch
            {
                //On déclare l'IHM hors connexion
                AppState.AppendLog(Langue.getString("Cnx_Lost"), false);
                // Set on any exception in the method, including one from the ECU lookup or from a
                // field read. RunWorkerCompleted then opens the error page.
                AppState.IsDatabaseOk = false;
            }
        }


        /// <summary>
        /// Failure is detected through AppState.IsDatabaseOk, set by DoWork, rather than through
        /// e.Error, since DoWork catches its own exceptions. On success each item of ma_liste_tests
        /// gets an image and is added to the ListView in list order.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // path_Image is reassigned on every pass by the switch, whose default covers any unlisted
            // ECU.
            string path_Image = string.Empty;

            // IsDatabaseOk is false only if the worker hit an exception, and the lists may then
            // be partly filled.
            if(! AppState.IsDatabaseOk)
            {
                ErreurMoteurAce tacheerreurmoteur = new ErreurMoteurAce();
                NavigationService.Navigate(tacheerreurmoteur);
                return;
            }


            //Affectation des images
            foreach (MaClasse_Select_Menu_Actions_ListView monItem in ma_liste_tests)
            {
                // Maps the ECU name to an image under Images in the process's current directory.
                // Example: "NAC" gives <current dir>\Images\test_nac.png. BCM_FRONT and BCM_REAR
                // share test_bcm.png.
                switch (monItem.Calculateur)
                {
                    case "6H_MMI":
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\test_mpm.png";
                            break;
                        }
                    case "RT6":
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\test_rt6.png";
                            break;
                        }
                    case "NAC":
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\test_nac.png";
                            break;
                        }
                    case "BSI":
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\test_bsi.png";
                            break;
                        }
                    case "HFM":
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\test_hfm.png";
                            break;
                        }
                    case "BCM_FRONT":
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\test_bcm.png";
                            break;
                        }
                    case "BCM_REAR":
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\test_bcm.png";
                            break;
                        }
                    default:
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\unknown.png";
                            break;
                        }
                }

                // A BitmapImage's UriSource must be set between BeginInit and EndInit, and the
                // image is built at EndInit. The absolute path built above lets the Uri
                // constructor accept it.
                monItem.Img = new BitmapImage();
                monItem.Img.BeginInit();
                monItem.Img.UriSource = new Uri(path_Image);
                monItem.Img.EndInit();

                //On ajoute le test à la liste des Run
                myListView_Menu.Items.Add(monItem);
            }

            // Setting the index raises SelectionChanged, so AppState.this_test, the status label
            // and the run button follow the first entry without a click.
            myListView_Menu.SelectedIndex = 0;
            myListView_Menu.ScrollIntoView(myListView_Menu.SelectedItem);
        }


        /// <summary>
        /// Does the same image assignment and ListView fill as RunWorkerCompleted, but clears the
        /// ListView first. The checkbox handlers call it after replacing ma_liste_tests, and it
        /// reassigns Img on items that already have one.
        /// </summary>
        private void Configure_Affichage()
        {
            //On affecte les images et on rempli le ListView graphique
            string path_Image = string.Empty;

            myListView_Menu.Items.Clear();

            //Affectation des images
            foreach (MaClasse_Select_Menu_Actions_ListView monItem in ma_liste_tests)
            {
                switch (monItem.Calculateur)
                {
                    case "6H_MMI":
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\test_mpm.png";
                            break;
                        }
                    case "RT6":
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\test_rt6.png";
                            break;
                        }
                    case "NAC":
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\test_nac.png";
                            break;
                        }
                    case "BSI":
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\test_bsi.png";
                            break;
                        }
                    case "HFM":
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\test_hfm.png";
                            break;
                        }
                    case "BCM_FRONT":
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\test_bcm.png";
                            break;
                        }
                    case "BCM_REAR":
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\test_bcm.png";
                            break;
                        }
                    default:
                        {
                            path_Image = Directory.GetCurrentDirectory() + "\\Images\\unknown.png";
                            break;
                        }
                }

                monItem.Img = new BitmapImage();
                monItem.Img.BeginInit();
                monItem.Img.UriSource = new Uri(path_Image);
                monItem.Img.EndInit();

                //On ajoute le test à la liste des Run
                myListView_Menu.Items.Add(monItem);
            }

            myListView_Menu.SelectedIndex = 0;
            myListView_Menu.ScrollIntoView(myListView_Menu.SelectedItem);
        }
        #endregion


        /// <summary>
        /// Order of steps: find the selected test's ECU, read the test parameters from the test's
        /// own table, ask for any cable or wakeup change, close the connection, then navigate. A
        /// failed query stops at the error page before any dialog is shown.
        /// </summary>
        private void button_Test_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AppState.DbReader.Close();
            }
            catch { }


            #region Set Default parameters of the Vehicle
            // The ECU is matched by any of its names via getEcuNames(), not only by Get_ECU() as in
            // worker_DoWork. If no ECU matches, ecu_trouve is null and the next line throws outside
            // any try.
            ECU ecu_trouve = AppState.CarModelEcu.Find(ecu2 => ecu2.getEcuNames().Contains(AppState.this_test.Calculateur));
            AppState.v_canal_dialogue = ecu_trouve.getActiveEcuFichierOdx();
            #endregion


            Test_Generic generic;
            //On configure le Run
            try
            {
                //Lecture des paramètres spécifiques du tests
                AppState.DbCommand = new System.Data.SQLite.SQLiteCommand();

                // The table name comes from the SELECT_TEST row and is concatenated into the SQL,
                // because SQL parameters cannot stand for table names; only the title is bound.
                // Example: Table_Name T and Action_Name X give SELECT * FROM T WHERE T.titre =
                // @titre; with @titre set to X.
                AppState.DbCommand.CommandText = "SELECT * FROM " + AppState.this_test.Table_Name + " WHERE " + AppState.this_test.Table_Name + ".titre = @titre;";
                AppState.DbCommand.Parameters.AddWithValue("@titre", AppState.this_test.Action_Name);
                // The logged text still holds the @titre placeholder, not the title value.
                AppState.AppendLog(AppState.DbCommand.CommandText, false);
                AppState.DbCommand.Connection = AppState.DbConnection;
                AppState.DbReader = AppState.DbCommand.ExecuteReader();
                // Read() is called without checking its result. If no row matches the title, the
                // ReadStringField calls below throw, and the outer catch sends the user to the
                // error page.
                AppState.DbReader.Read();

                // These twelve columns are read without a local fallback, so any exception from
                // them leaves through the outer catch to the error page.
                AppState.this_test.Open = AppState.ReadStringField("Open");
                AppState.this_test.Open_answer = AppState.ReadStringField("Open_answer");
                AppState.this_test.Close = AppState.ReadStringField("Close");
                AppState.this_test.Close_answer = AppState.ReadStringField("Close_answer");
                AppState.this_test.Tester_present = AppState.ReadStringField("Tester_present");
                AppState.this_test.Tester_present_answer = AppState.ReadStringField("Tester_present_answer");
                AppState.this_test.Message = AppState.ReadStringField("Message_ON");
                AppState.this_test.Message_answer = AppState.ReadStringField("Message_ON_answer");
                AppState.this_test.Message2 = AppState.ReadStringField("Message_OFF");
                AppState.this_test.Message2_answer = AppState.ReadStringField("Message_OFF_answer");
                AppState.this_test.Consigne = AppState.ReadStringField("Consigne");
                AppState.this_test.Action_result = AppState.ReadStringField("Action_result");

                // The optional columns each have their own try. GetOrdinal throws when a column is
                // missing from the table, and GetString throws on a NULL value. The fallback
                // "NAME" is the same no-command marker that DoWork uses.
                try
                {
                    AppState.this_test.Init_session = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Init_session"));
                    AppState.this_test.Init_session_answer = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Init_session_answer"));
                }
                catch
                {
                    AppState.this_test.Init_session = "NAME";
                    AppState.this_test.Init_session_answer = "NAME";
                }

                // The three HoldOn fields share one try, so one failure resets all three. Example:
                // if HoldOn_Message_IsActive reads true but HoldOn_Message is missing, IsHoldOn
                // ends up false.
                try
                {
                    AppState.this_test.IsHoldOn = AppState.DbReader.GetBoolean(AppState.DbReader.GetOrdinal("HoldOn_Message_IsActive"));
                    AppState.this_test.HoldOnMessage = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("HoldOn_Message"));
                    AppState.this_test.HoldOnMessage_answer = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("HoldOn_Message_answer"));
                }
                catch
                {
                    AppState.this_test.IsHoldOn = false;
                    AppState.this_test.HoldOnMessage = "NAME";
                    AppState.this_test.HoldOnMessage_answer = "NAME";
                }

                try
                {
                    AppState.this_test.Consigne_after = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Consigne_after"));
                }
                catch
                {
                    AppState.this_test.Consigne_after = string.Empty;
                }

                try
                {
                    // -1 is the value left when the column is missing or cannot be read as a
                    // 16-bit integer.
                    AppState.this_test.Tempo = AppState.DbReader.GetInt16(AppState.DbReader.GetOrdinal("Tempo"));
                }
                catch
                {
                    AppState.this_test.Tempo = -1;
                }

                try
                {
                    AppState.this_test.Tempo_after = AppState.DbReader.GetInt16(AppState.DbReader.GetOrdinal("Tempo_after"));
                }
                catch
                {
                    AppState.this_test.Tempo_after = -1;
                }


                AppState.DbReader.Close();
            }
            catch (Exception ex)
            {
                // The full exception text goes to the log before the page switches to the error
                // page, and the method returns before any cable dialog.
                AppState.AppendLog("(!) Request failed", false);
                AppState.AppendLog(ex.ToString(), true);

                ErreurMoteurAce tacheerreurmoteur = new ErreurMoteurAce();
                NavigationService.Navigate(tacheerreurmoteur);
                return;
            }

            //On désalimente puis on alimente le véhicule afin d'être sur que le PC et le véhicule soient synchronisés
            if (AppState.SelectedInterface != Interface.MPM_COM_Usb && AppState.SelectedInterface != Interface.MPM_COM_Bluetooth && AppState.SelectedInterface !=Interface.BTM_Bluetooth)
            {
                //On vérifie si on doit faire l'alimentation UDS ou CAN
                switch (ecu_trouve.getActiveEcuFichierOdx())
                {
                    // No cable prompt is shown for the MPM USB, MPM Bluetooth and BTM Bluetooth
                    // interfaces. For the others, the ECU's active ODX file decides which state
                    // test_canal must reach; a dialog appears only when the current state differs,
                    // and test_canal is updated once it closes. Example: CAN_ODX while test_canal
                    // is UDS shows the Set_Off_CAN dialog and then records CAN.
                    case "UDS_CAN_1a2_195698_PH2G_CMP2G":
                        {
                            if (AppState.test_canal == CableState.CAN)
                            {
                                //On alimente en UDS
                                DialogCable dlg = new DialogCable(Langue.getString("Set_On_CAN"), Langue.getString("UDS_Cable_Connection"), Langue.getString("Press_to_Run"), false);
                                // ShowDialog blocks until the dialog closes. Its result is not
                                // read, so the state is switched however the dialog was closed.
                                dlg.ShowDialog();

                                AppState.test_canal = CableState.UDS;
                                AppState.AppendLog(Langue.getString("Vehicle_Connect_as_UDS"), true);
                            }
                            break;
                        }
                    case "CAN_ODX":
                        {
                            if (AppState.test_canal == CableState.UDS)
                            {
                                //On alimente en CAN
                                DialogCable dlg = new DialogCable(Langue.getString("Set_Off_CAN"), Langue.getString("CAN_Cable_Disconnection"), Langue.getString("Press_to_Run"), false);
                                dlg.ShowDialog();

                                AppState.test_canal = CableState.CAN;
                                AppState.AppendLog(Langue.getString("Vehicle_Connect_as_CAN"), true);
                            }
                            break;
                        }
                    default:
                        {
                            // For ODX files not listed above, the STN_Bluetooth_16bits interface
                            // needs UDS and every other interface needs CAN.
                            if (AppState.SelectedInterface == Interface.STN_Bluetooth_16bits)
                            {
                                if (AppState.test_canal == CableState.CAN)
                                {
                                    //On alimente en UDS
                                    DialogCable dlg = new DialogCable(Langue.getString("Set_On_CAN"), Langue.getString("UDS_Cable_Connection"), Langue.getString("Press_to_Run"), false);
                                    dlg.ShowDialog();

                                    AppState.test_canal = CableState.UDS;
                                    AppState.AppendLog(Langue.getString("Vehicle_Connect_as_UDS"), true);
                                }
                            }
                            else
                            {
                                if (AppState.test_canal == CableState.UDS)
                                {
                                    //On alimente en CAN
                                    DialogCable dlg = new DialogCable(Langue.getString("Set_Off_CAN"), Langue.getString("CAN_Cable_Disconnection"), Langue.getString("Press_to_Run"), false);
                                    dlg.ShowDialog();

                                    AppState.test_canal = CableState.CAN;
                                    AppState.AppendLog(Langue.getString("Vehicle_Connect_as_CAN"), true);
                                }
                            }
                            break;
                        }
                }

            }


            //Activation de la couche supérieure TP
            if ((AppState.Minimode_wakeup == true) || ((AppState.v_canal_dialogue.Contains("3E") == true) && (AppState.v_canal_reponse.Contains("3E") == true)))
            {
                // Shown when Minimode_wakeup is set, or when both v_canal_dialogue, just taken
                // from the ECU's ODX name, and v_canal_reponse contain the substring 3E.
                DialogCable dlg = new DialogCable(Langue.getString("Set_Off_Wakeup"), Langue.getString("Vehicle_Disconnection"), Langue.getString("Press_to_Run"), false);
                dlg.ShowDialog();

                AppState.AppendLog(Langue.getString("Req_If_Tp"), false);
            }

            //On ferme la connexion avant de quitter la page de test
            try
            {
                // Closed before navigating away. Page_Loaded opens it again when this page is
                // shown next.
                AppState.DbConnection.Close();
            }
            catch { }

            // Everything the run needs was stored above on AppState.this_test and
            // AppState.v_canal_dialogue. The new page receives only false.
            generic = new Test_Generic(false);
            NavigationService.Navigate(generic);
        }

        #region Checkbox CallBack
        private void Checkbox_filter_Checked(object sender, RoutedEventArgs e)
        {
            // The filter switches between the two lists built by the worker. While the worker is
            // still filling them nothing is switched: its completion shows the filtered list.
            if (worker.IsBusy)
                return;
            try
            {
                // A fresh copy is shown, so later replacement of ma_liste_tests never changes the
                // stored filtered list; the items themselves are shared.
                ma_liste_tests = new List<MaClasse_Select_Menu_Actions_ListView>(ma_liste_tests_filtree);
                Configure_Affichage();
            }
            catch { }
        }

        /// <summary>
        /// Shows the full raw list, including disabled tests. Those stay selectable, and selecting
        /// one triggers the warning in SelectionChanged.
        /// </summary>
        private void Checkbox_filter_Unchecked(object sender, RoutedEventArgs e)
        {
            if (worker.IsBusy)
                return;
            try
            {
                ma_liste_tests = new List<MaClasse_Select_Menu_Actions_ListView>(ma_liste_tests_brute);
                Configure_Affichage();
            }
            catch { }
        }
        #endregion

    }
}
