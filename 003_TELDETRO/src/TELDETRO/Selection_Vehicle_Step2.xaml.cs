/*
 * Second step of vehicle selection. The constructor uses the shared AppState connection, command
 * and reader to read the model's year range and its versions from the SQLite database. It fills
 * the year and group lists, then restores the last choice saved under the current user's registry
 * key. Picking a group refills the version list, and picking a version copies year, group and
 * version into AppState.Vehicle and enables confirm. Confirm runs a background worker that saves
 * the choice and builds AppState.CarModelEcu; on completion the choice is added to an XML file
 * when absent and the page navigates to Selection_ECU.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour Selection_Vehicle_Step2.xaml
    /// </summary>
    public sealed partial class Selection_Vehicle_Step2 : Page
    {
        /// <summary>
        /// Created anew on every confirm click; DoWork runs vehicleWorker_DoWork off the UI thread and
        /// RunWorkerCompleted returns to the page's dispatcher.
        /// </summary>
        BackgroundWorker vehicleWorker;

        #region Global Vars
        /// <summary>
        /// Version descriptions sorted by their MarketGroup value in the constructor;
        /// GroupList_SelectionChanged copies one of these four lists into ModelList.
        /// </summary>
        List<string> WELRATIX_Versions = new List<string> { };
        List<string> WELRATIXSports_Versions = new List<string> { };
        List<string> DS_Versions = new List<string> { };
        List<string> DSSports_Versions = new List<string> { };

        /// <summary>
        /// Full path of the vehicle picture, built in the constructor from the working directory
        /// and AppState.Vehicle.ImageFile.
        /// </summary>
        public String ImagePath;
        public String VehicleName;
        /// <summary>
        /// Inclusive bounds of YearList, read from the AnneeDebut and AnneeFin columns of the first
        /// matching Model row and then adjusted in the constructor.
        /// </summary>
        private int StartYear;
        private int EndYear;
        #endregion
        #region Initialization
        public Selection_Vehicle_Step2()
        {
            InitializeComponent();

            // insertion texte information dialogue box start infos
            HeaderLabel.Content = AppState.Vehicle.FuelAlias + " " + AppState.Vehicle.Alias;

            // reinit manuellement des variables listes
            WELRATIX_Versions.Clear();
            WELRATIXSports_Versions.Clear();
            DS_Versions.Clear();
            DSSports_Versions.Clear();

            // determine l'image a afficher par rapport a la marque et au modele
            ImagePath = Directory.GetCurrentDirectory() + "\\DATA\\" + AppState.Vehicle.ImageFile;
            // A missing or unreadable image leaves VehicleImage without a source, since any
            // exception from loading it is ignored.
            try
            {
                BitmapImage logo = new BitmapImage(new Uri(ImagePath));
                VehicleImage.Source = logo;
            }
            catch { }

            // preparation le requetage SQL pour les vehicules
            try
            { AppState.DbReader.Close(); }
            catch { }
            // Errors from closing a reader or connection left from earlier use are ignored, so a
            // failed close does not stop the page before Open below.
            try
            { AppState.DbConnection.Close(); }
            catch { }
            AppState.DbConnection.Open();

            // selection dans la liste en fonction du carburant
            switch (AppState.Vehicle.FuelAlias)
            {
                // The fuel alias chooses the FuelCode filter; an alias matching none of the four
                // cases leaves CommandText holding whatever query it had before.
                case "Diesel": AppState.DbCommand.CommandText = "SELECT AnneeDebut, AnneeFin FROM Model WHERE ShortDescrModel = @alias AND FuelCode = 'D'"; break;
                case "Sans Plomb": AppState.DbCommand.CommandText = "SELECT AnneeDebut, AnneeFin FROM Model WHERE ShortDescrModel = @alias AND FuelCode = 'E'"; break;
                case "Essence - GPL": AppState.DbCommand.CommandText = "SELECT AnneeDebut, AnneeFin FROM Model WHERE ShortDescrModel = @alias AND FuelCode = 'X'"; break;
                case "Electrique": AppState.DbCommand.CommandText = "SELECT AnneeDebut, AnneeFin FROM Model WHERE ShortDescrModel = @alias AND FuelCode = 'E'"; break;
            }
            // Parameters are cleared before and after each execution so the shared command carries
            // no leftover @alias into the next query that uses it.
            AppState.DbCommand.Parameters.Clear();
            // A null alias is sent as an empty string, so only rows with an empty ShortDescrModel
            // can match.
            AppState.DbCommand.Parameters.AddWithValue("@alias", AppState.Vehicle.Alias ?? string.Empty);
            AppState.DbReader = AppState.DbCommand.ExecuteReader();
            AppState.DbCommand.Parameters.Clear();
            // Only the first matching row is read, and the result of Read is not checked, so with
            // no matching row the GetInt32 calls below have no current row to read.
            AppState.DbReader.Read();
            StartYear = AppState.DbReader.GetInt32(0);
            EndYear = AppState.DbReader.GetInt32(1);
            AppState.DbReader.Close();

            // si aucun an de fin dans la base les fixe a la meme valeur que l'année en cours
            if (EndYear == 0) EndYear = Math.Max(DateTime.Now.Year, StartYear);

            // verifie si debut < fin pour ne pas ajouter de 1900 a aujourdhui
            StartYear = Math.Min(StartYear, EndYear);
            // After the Min above, this Max leaves EndYear as it is; for example a start of 2015
            // and an end of 2010 become 2010 and 2010, so YearList then holds one year.
            EndYear = Math.Max(StartYear, EndYear);

            // ajoute les version a la liste selon les années
            for (int loop = StartYear; loop <= EndYear; loop++) YearList.Items.Add(loop.ToString());

            // charge les differentes versions des véhicule
            AppState.DbCommand.CommandText = "SELECT MarketGroup,ShortDescrVarVersion FROM Version WHERE ShortDescrModel = @alias";
            // Same shared command as the year query, now listing every version row of the model
            // with its market group.
            AppState.DbCommand.Parameters.Clear();
            AppState.DbCommand.Parameters.AddWithValue("@alias", AppState.Vehicle.Alias ?? string.Empty);
            AppState.DbReader = AppState.DbCommand.ExecuteReader();
            AppState.DbCommand.Parameters.Clear();
            // Each row goes to one list by an exact, case-sensitive match on MarketGroup; rows
            // whose group matches none of the four cases are dropped.
            while (AppState.DbReader.Read())
            {
                switch (AppState.DbReader.GetString(0))
                {
                    case "WELRATIX": WELRATIX_Versions.Add(AppState.DbReader.GetString(1)); break;
                    case "WELRATIX Sport": WELRATIXSports_Versions.Add(AppState.DbReader.GetString(1)); break;
                    case "DS": DS_Versions.Add(AppState.DbReader.GetString(1)); break;
                    case "DS Sport": DSSports_Versions.Add(AppState.DbReader.GetString(1)); break;
                }
            }
            // A group label is shown only when its list has entries, in this fixed order;
            // GroupList_SelectionChanged maps these exact label strings back to the lists.
            if (WELRATIX_Versions.Count > 0) GroupList.Items.Add("WELRATIX - Gamme Citadine");
            if (WELRATIXSports_Versions.Count > 0) GroupList.Items.Add("WELRATIX Sport - Gamme Citadine");
            if (DS_Versions.Count > 0) GroupList.Items.Add("WELRATIX - Gamme DS");
            if (DSSports_Versions.Count > 0) GroupList.Items.Add("WELRATIX Sport - Gamme DS");

            // Runs after YearList and GroupList are filled, because it searches their items by
            // text.
            LoadLastSelection();
        }
        void Selection_Vehicle_Step2_Loaded(object sender, RoutedEventArgs e) { }
        #endregion
        #region loading_Section
        /// <summary>
        /// Reads the saved Year, Model and Version values and selects the matching entries in the
        /// three lists by a linear search on item text.
        /// </summary>
        private void LoadLastSelection()
        {
            // diderrement load last user selection from register

            string selectedYear, selectedModel, selectedVersion;
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
            try
            {
                // OpenSubKey returns null when the key does not exist, so GetValue then throws and
                // the catch sets all three strings to empty; a missing value becomes an empty
                // string through Convert.ToString.
                Microsoft.Win32.RegistryKey SelectionVehicle = key.OpenSubKey("Software\\Garage Suite#WELRATIX", true);
                selectedYear = Convert.ToString(SelectionVehicle.GetValue("Year"));
                selectedModel = Convert.ToString(SelectionVehicle.GetValue("Model"));
                selectedVersion = Convert.ToString(SelectionVehicle.GetValue("Version"));
                SelectionVehicle.Close();
            }
            catch { selectedVersion = string.Empty; selectedModel = string.Empty; selectedYear = string.Empty; }


            // YEAR
            bool result = false;
            // The search starts at -1 and increments before comparing, so it stops either at the
            // first match or at the last index; for items 2010, 2011, 2012 and a saved 2011 it
            // matches at index 1, and for a saved 1999 it stops at index 2 without a match.
            // YearList is never empty here since StartYear is at most EndYear.
            int idx = -1;
            do
            {
                idx++;
                result = String.Equals(selectedYear, YearList.Items[idx]);
            } while ((result == false) & (idx < YearList.Items.Count - 1));
            if (result == true)
            {
                // The comparison is by string value, since each item is a string added by the
                // constructor.
                YearList.SelectedIndex = idx;
                YearList.ScrollIntoView(YearList.SelectedItem);
            }
            else
            {
                // With no saved year or no match, the first and earliest year is selected.
                YearList.SelectedIndex = 0;
                YearList.ScrollIntoView(YearList.SelectedItem);
            }

            // MODELE
            result = false;
            // Same search on group labels; if no version belonged to any of the four groups,
            // GroupList is empty and Items[0] throws out of the constructor.
            idx = -1;
            do
            {
                idx++;
                result = String.Equals(selectedModel, GroupList.Items[idx]);
            } while ((result == false) & (idx < GroupList.Items.Count - 1));
            if (result == true)
            {
                // The version search below reads ModelList, whose items are only added by
                // GroupList_SelectionChanged for the selected group.
                GroupList.SelectedIndex = idx;
                GroupList.ScrollIntoView(GroupList.SelectedItem);
            }
            else
            {
                GroupList.SelectedIndex = 0;
                GroupList.ScrollIntoView(GroupList.SelectedItem);
            }

            //time for VERSIONE
            result = false;
            // Same search on version names among the items shown for the selected group.
            idx = -1;
            do
            {
                idx++;
                result = String.Equals(selectedVersion, ModelList.Items[idx]);
            } while ((result == false) & (idx < ModelList.Items.Count - 1));
            if (result == true)
            {
                // Without a match SelectedIndex is set to -1, leaving no version chosen and the
                // confirm button as it was.
                ModelList.SelectedIndex = idx;
                ModelList.ScrollIntoView(ModelList.SelectedItem);
            }
            else ModelList.SelectedIndex = -1;
        }
        #endregion

        #region Selection_Change_Event
        /// <summary>
        /// Rebuilding ModelList removes any version choice, so confirm is disabled and the summary
        /// reset until a version is picked again.
        /// </summary>
        void GroupList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ConfirmButton.IsEnabled = false;
            SummaryLabel.Content = "Sélectionner un véhicule...";
            ModelList.Items.Clear();
            // SelectedValue is null when no group is selected; the switch then matches no case and
            // ModelList stays empty.
            switch ((string)GroupList.SelectedValue)
            {
                case ("WELRATIX - Gamme Citadine"):
                    for (int loop = 0; loop < WELRATIX_Versions.Count; loop++)
                    {
                        ModelList.Items.Add(WELRATIX_Versions[loop]);
                    }
                    break;

                case ("WELRATIX Sport - Gamme Citadine"):
                    for (int loop = 0; loop < WELRATIXSports_Versions.Count; loop++)
                    {
                        ModelList.Items.Add(WELRATIXSports_Versions[loop]);
                    }
                    break;

                case ("WELRATIX - Gamme DS"):
                    for (int loop = 0; loop < DS_Versions.Count; loop++)
                    {
                        ModelList.Items.Add(DS_Versions[loop]);
                    }
                    break;

                case ("WELRATIX Sport - Gamme DS"):
                    for (int loop = 0; loop < DSSports_Versions.Count; loop++)
                    {
                        ModelList.Items.Add(DSSports_Versions[loop]);
                    }
                    break;
            }
        }
        void ModelList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A negative index comes from a cleared or emptied version list, so there is nothing
            // to confirm.
            if (ModelList.SelectedIndex < 0) { ConfirmButton.IsEnabled = false; return; }
            // These values are what vehicleWorker_DoWork and vehicleWorker_RunWorkerCompleted write to the registry and the
            // XML file.
            AppState.Vehicle.CarYear = (string)YearList.SelectedItem;
            // The year is only copied here, when a version is picked, so the year used on confirm
            // is the one selected at that moment.
            AppState.Vehicle.CarModelGroup = (string)GroupList.SelectedItem;
            AppState.Vehicle.CarModel = (string)ModelList.SelectedItem;
            // The summary joins alias, year, group label and version with " > ".
            SummaryLabel.Content = AppState.Vehicle.Alias + " > " + AppState.Vehicle.CarYear + " > " + AppState.Vehicle.CarModelGroup + " > " + AppState.Vehicle.CarModel;
            ConfirmButton.IsEnabled = true;
        }
        #endregion

        #region background worker
        /// <summary>
        /// Disabling the button keeps a second worker from starting during a run; only the error
        /// path of vehicleWorker_RunWorkerCompleted turns it back on.
        /// </summary>
        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            ConfirmButton.IsEnabled = false;

            // A new worker is made on each click, with both handlers attached before
            // RunWorkerAsync starts it.
            vehicleWorker = new BackgroundWorker();
            // what to do in the background thread
            vehicleWorker.DoWork += new DoWorkEventHandler(vehicleWorker_DoWork);
            // what to do when worker completes
            vehicleWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(vehicleWorker_RunWorkerCompleted);
            // launch execution
            vehicleWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread: controls are reached only through Dispatcher.Invoke, and any
        /// exception thrown here reaches vehicleWorker_RunWorkerCompleted as e.Error.
        /// </summary>
        private void vehicleWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            SetLabelTextHandler UpdateGUI = new SetLabelTextHandler(UpdateGUISync);
            // Invoke waits until UpdateGUISync has run on the UI thread, which opens StatusPopup
            // and sets the progress text.
            Dispatcher.Invoke(UpdateGUI, new Object[] { ProgressLabel, "Chargement des données véhicule..." });

            #region Write Register Data
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey SelectionVehicle = key.OpenSubKey("Software\\Garage Suite#WELRATIX", true);
            // When the key is missing it is created, the returned handle closed, and the key
            // reopened writable so SetValue below can write.
            if (SelectionVehicle == null)
            {
                key.CreateSubKey("Software\\Garage Suite#WELRATIX").Close();
                SelectionVehicle = key.OpenSubKey("Software\\Garage Suite#WELRATIX", true);
            }
            SelectionVehicle.SetValue("Year", AppState.Vehicle.CarYear);
            SelectionVehicle.SetValue("Model", AppState.Vehicle.CarModelGroup);
            SelectionVehicle.SetValue("Version", AppState.Vehicle.CarModel);
            SelectionVehicle.Close();
            #endregion

            // The folder and the five selection values are written to the log before the database
            // work starts.
            AppState.AppendLog(AppState.AppFolder, false);
            AppState.AppendLog("Variable Carburant : " + AppState.Vehicle.FuelAlias, false);
            AppState.AppendLog("Variable Alias : " + AppState.Vehicle.Alias, false);
            AppState.AppendLog("Variable Année : " + AppState.Vehicle.CarYear, false);
            AppState.AppendLog("Variable Gamme : " + AppState.Vehicle.CarModelGroup, false);
            AppState.AppendLog("Variable Version : " + AppState.Vehicle.CarModel, false);

            #region Request SQL
            // Cleared first so a confirm repeated after an error starts from an empty ECU list.
            AppState.CarModelEcu.Clear();
            try
            { AppState.DbReader.Close(); }
            catch { }
            // Only the column list of this query is used, through SchemaOnly below, so the WHERE
            // filter does not change which ECUs are found.
            switch (AppState.Vehicle.FuelAlias)
            {
                case "Diesel": AppState.DbCommand.CommandText = "SELECT * FROM ECUID optimize WHERE WELRATIXLevel LIKE '%D%'"; break;
                case "Sans Plomb": AppState.DbCommand.CommandText = "SELECT * FROM ECUID optimize WHERE WELRATIXLevel LIKE '%E%'"; break;
                case "Essence - GPL": AppState.DbCommand.CommandText = "SELECT * FROM ECUID optimize WHERE WELRATIXLevel LIKE '%X%'"; break;
                case "Electrique": AppState.DbCommand.CommandText = "SELECT * FROM ECUID optimize WHERE WELRATIXLevel LIKE '%E%'"; break;
            }
            // The using block disposes the reader at its end; AppState.DbReader still refers to
            // it, which the guarded Close calls in the loop below tolerate.
            using (AppState.DbReader = AppState.DbCommand.ExecuteReader(CommandBehavior.SchemaOnly)) // ColumnName does not exist as column so we have to fetch the Schema
            {
                DataTable schemaTable = AppState.DbReader.GetSchemaTable();
                DataColumn columnName = schemaTable.Columns["ColumnName"];

                foreach (DataRow row in schemaTable.Rows)
                {
                    // Each column whose name contains "Level" becomes one ECU in schema order,
                    // with the column name as its position; a column ABCLevel gives the position
                    // ABCLevel.
                    if (row[columnName].ToString().Contains("Level"))
                    {
                        ECU NewEcu = new ECU();
                        NewEcu.ECU_ECU_Position = row[columnName].ToString();
                        NewEcu.ECU_ECU_Position_OK = false;
                        AppState.CarModelEcu.Add(NewEcu);
                    }
                }
            }

            // The first ECU whose position contains "ECUGasoline" is marked OK and moved to the
            // end of the list; every other ECU keeps schema order and stays false.
            int idx = AppState.CarModelEcu.FindIndex(p => p.ECU_ECU_Position.Contains("ECUGasoline"));
            if (idx != -1)
            {
                ECU gasolineEcu = AppState.CarModelEcu[idx];
                gasolineEcu.ECU_ECU_Position_OK = true;
                AppState.CarModelEcu.RemoveAt(idx);
                AppState.CarModelEcu.Add(gasolineEcu);
            }

            // Absent ECUs are collected here and removed after the loop, since removing from
            // CarModelEcu while foreach walks it would throw InvalidOperationException.
            List<ECU> absentEcus = new List<ECU>();


            // requete sql.
            foreach (ECU ecu in AppState.CarModelEcu)
            {
                try
                { AppState.DbReader.Close(); }
                catch { }

                List<int> ProtocolListTemp = new List<int>();
                // The position without "Level" names a second column: ABCLevel gives ABC, and the
                // query returns ProtocolValue for rows where column ABCLevel equals column ABC.
                string protocolquery = ecu.ECU_ECU_Position.Replace("Level", string.Empty).Trim();
                AppState.DbCommand.CommandText = "SELECT ProtocolValue FROM ECUProtocol WHERE " + ecu.ECU_ECU_Position + "=" + protocolquery;
                AppState.DbReader = AppState.DbCommand.ExecuteReader();
                while (AppState.DbReader.Read()) ProtocolListTemp.Add(AppState.DbReader.GetInt16(0));

                try
                { AppState.DbReader.Close(); }
                catch { }
                // Only the first ECU row whose position column equals 1 is read, giving the
                // address and the name later used as a table name.
                AppState.DbCommand.CommandText = "SELECT ECUAddress, CP_ECU_Name FROM ECU WHERE " + ecu.ECU_ECU_Position + "= 1";
                AppState.DbReader = AppState.DbCommand.ExecuteReader();
                AppState.DbReader.Read();
                ecu.ECU_ECU_Address = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ECUAddress"));
                ecu.ECU_ECU_Name = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("CP_ECU_Name"));

                try
                { AppState.DbReader.Close(); }
                catch { }
                // The fuel alias is used as a table name, quoted since some hold a space or a dash,
                // so each alias must match a table in the database.
                AppState.DbCommand.CommandText = "SELECT * FROM \"" + AppState.Vehicle.FuelAlias + "\" WHERE ShortDescrModel = @alias";
                AppState.DbCommand.Parameters.Clear();
                AppState.DbCommand.Parameters.AddWithValue("@alias", AppState.Vehicle.Alias ?? string.Empty);
                AppState.DbReader = AppState.DbCommand.ExecuteReader();
                AppState.DbCommand.Parameters.Clear();
                AppState.DbReader.Read();
                // The level comes from the fuel table column named like the position; a level of 0
                // marks the ECU as absent for this model.
                ecu.CP_ECU_Level = AppState.DbReader.GetInt32(AppState.DbReader.GetOrdinal(ecu.ECU_ECU_Position));

                if (ecu.CP_ECU_Level == 0)
                {
                    absentEcus.Add(ecu);
                }
                else
                {
                    try
                    {
                        // Single throws when the level appears zero or several times among the
                        // protocol values; that case is logged and nothing is removed. Otherwise
                        // one copy is removed so it is not added twice below.
                        int matchedLevel = ProtocolListTemp.Where(index => index == ecu.CP_ECU_Level).Single();
                        ProtocolListTemp.Remove(matchedLevel);
                    }
                    catch (Exception err) // new in v2.7.9 trying to fix BOOM 
                    {
                        AppState.AppendLog("CP_ECU_Level From View =" + ecu.CP_ECU_Level.ToString(), false);
                        AppState.AppendLog(err.ToString(), false);
                    }
                    // The level goes first, then the remaining protocol values: with values 3, 5,
                    // 7 and level 5 the list becomes 5, 3, 7; with values 3, 7 it becomes 5, 3, 7
                    // after the logged exception.
                    ecu.ECU_ProtocolList.Add(ecu.CP_ECU_Level);
                    foreach (int index in ProtocolListTemp)
                    {
                        ecu.ECU_ProtocolList.Add(index);
                    }


                    try
                    { AppState.DbReader.Close(); }
                    catch { }
                    // Positions the reader on the ECU's own table row; the ReadIntField and
                    // ReadStringField calls read from that current row.
                    AppState.DbCommand.CommandText = "SELECT * FROM " + ecu.ECU_ECU_Name + " WHERE " + ecu.ECU_ECU_Position + " = " + ecu.CP_ECU_Level.ToString() + ";";
                    AppState.DbReader = AppState.DbCommand.ExecuteReader();
                    AppState.DbReader.Read();

                    ecu.GENECU_VersIPCAN = AppState.ReadIntField("VersIPCAN");
                    ecu.GENECU_VersIPCCAN = AppState.ReadIntField("VersIPCCAN");
                    ecu.GENECU_VersVP37SDir = AppState.ReadIntField("VersVP37SDir");
                    ecu.GENECU_VersMUX = AppState.ReadIntField("VersMUX");
                    ecu.GENECU_TypeIDM = AppState.ReadIntField("TypeIDM");
                    ecu.GENECU_TypeIDP = AppState.ReadIntField("TypeIDP");
                    ecu.GENECU_TypeIDF = AppState.ReadIntField("TypeIDF");
                    ecu.GENECU_VendorIDM = AppState.ReadIntField("VendorIDM");
                    ecu.GENECU_VendorIDP = AppState.ReadIntField("VendorIDP");
                    ecu.GENECU_VendorIDF = AppState.ReadIntField("VendorIDF");
                    // The two VP37 fields are read only when the ECU name is exactly "VP37".
                    if (ecu.ECU_ECU_Name == "VP37")
                    {
                        ecu.GENECU_VersVP37 = AppState.ReadIntField("VersVP37");
                        ecu.GENECU_TypeVP37 = AppState.ReadIntField("TypeVP37");
                    }
                    ecu.GENECU_Identification = AppState.ReadStringField("Identification");
                    ecu.GENECU_Faults = AppState.ReadStringField("Faults");
                    ecu.GENECU_Parameters = AppState.ReadStringField("Parameters");
                    ecu.GENECU_FichierOdx = AppState.ReadStringField("FichierOdx");

                    AppState.AppendLog("ECU : " + ecu.ECU_ECU_Position.Replace("Level", string.Empty) + " added to ECU Model", false);
                    // ECU_Protocol takes the first list entry, where the level was placed ahead of
                    // the other protocol values.
                    ecu.ECU_Protocol = ecu.ECU_ProtocolList[0];
                }
            }
            // Absent ECUs are logged and dropped, so CarModelEcu keeps only ECUs with a nonzero
            // level.
            if (absentEcus.Count > 0)
            {
                foreach (ECU ecu in absentEcus)
                {
                    AppState.CarModelEcu.Remove(ecu);
                    AppState.AppendLog("ECU : " + ecu.ECU_ECU_Position.Replace("Level", string.Empty) + " removed from ECU Model", false);
                }
            }
            #endregion
        }

        /// <summary>
        /// Appelé à la completion de l'action BGW asynchrone
        /// </summary>
        void vehicleWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed load keeps the page, so the vehicle can be confirmed again.
            if (e.Error != null)
            {
                // The error is logged, the popup closed and the message shown; the page and its
                // selections stay as they are.
                AppState.AppendLog(e.Error.ToString(), false);
                StatusPopup.IsOpen = false;
                MessageBox.Show(e.Error.Message);
                ConfirmButton.IsEnabled = true;
                return;
            }

            try
            {
                #region xml vehicle interface
                // The file lives under the roaming application data folder; CreateDirectory does
                // nothing when the folder already exists.
                string config = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SDP\\VehicleSelection.xml";
                Directory.CreateDirectory(Path.GetDirectoryName(config));
                // A new file gets only the XML declaration and an empty Vehicles root, so the
                // search below finds no Vehicle node.
                if (!File.Exists(config))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlNode xmlNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                    xmlDoc.AppendChild(xmlNode);

                    XmlNode rootNode = xmlDoc.CreateElement("Vehicles");
                    xmlDoc.AppendChild(rootNode);
                    xmlDoc.Save(config);
                    AppState.AppendLog("Start Vehicle Configurations Xml", false);
                }
                XmlDocument doc = new XmlDocument();
                // With no resolver, no external resources are fetched while loading the file.
                doc.XmlResolver = null;
                doc.Load(config);
                bool currentExists = false;
                foreach (XmlNode node in doc.SelectNodes("Vehicles/Vehicle"))
                {
                    XmlAttributeCollection attributeCollection = node.Attributes;

                    // Nodes with fewer than five attributes are skipped; a node with five or more
                    // but missing one of these names makes GetNamedItem return null and .Value
                    // throw, which the outer catch logs.
                    if (attributeCollection.Count >= 5)
                    {
                        string readX = attributeCollection.GetNamedItem("X").Value;
                        string readY = attributeCollection.GetNamedItem("Y").Value;
                        string readZ = attributeCollection.GetNamedItem("Z").Value;
                        string readModel = attributeCollection.GetNamedItem("Model").Value;
                        string readVersion = attributeCollection.GetNamedItem("Version").Value;

                        // All five values must match under string.Compare, which is case-sensitive
                        // and culture-aware; the loop breaks on the first match, so currentExists
                        // stays false when no node matches.
                        currentExists = (string.Compare(readX, AppState.Vehicle.FuelAlias) == 0) && (string.Compare(readY, AppState.Vehicle.Alias) == 0) && (string.Compare(readZ, AppState.Vehicle.CarYear) == 0) && (string.Compare(readModel, AppState.Vehicle.CarModelGroup) == 0) && (string.Compare(readVersion, AppState.Vehicle.CarModel) == 0);
                        if (currentExists == true)
                        {
                            AppState.AppendLog("Vehicle Recorded in XML", false);
                            break;
                        }
                    }
                }
                if (!currentExists)
                {
                    // The new Vehicle node holds the five selection values as attributes and one
                    // child per ECU, named by its position with the text "False".
                    XmlNode xmlRoot = doc.SelectSingleNode("Vehicles");
                    XmlNode xmlVehicleNode = doc.CreateElement("Vehicle");
                    XmlAttribute att = doc.CreateAttribute("X"); att.Value = AppState.Vehicle.FuelAlias; xmlVehicleNode.Attributes.Append(att);
                    att = doc.CreateAttribute("Y"); att.Value = AppState.Vehicle.Alias; xmlVehicleNode.Attributes.Append(att);
                    att = doc.CreateAttribute("Z"); att.Value = AppState.Vehicle.CarYear; xmlVehicleNode.Attributes.Append(att);
                    att = doc.CreateAttribute("Model"); att.Value = AppState.Vehicle.CarModelGroup; xmlVehicleNode.Attributes.Append(att);
                    att = doc.CreateAttribute("Version"); att.Value = AppState.Vehicle.CarModel; xmlVehicleNode.Attributes.Append(att);
                    xmlRoot.AppendChild(xmlVehicleNode);
                    foreach (ECU variable in AppState.CarModelEcu)
                    {
                        XmlNode xmlEcuNode = doc.CreateElement(variable.ECU_ECU_Position);
                        xmlEcuNode.AppendChild(doc.CreateTextNode(Convert.ToString(false)));
                        xmlVehicleNode.AppendChild(xmlEcuNode);
                    }
                    doc.Save(config);
                    AppState.AppendLog("Vehicle Configurations Saved", false);
                }
            }
            catch
            {
                // Any XML failure is only logged; the code below still closes the connection and
                // navigates on.
                AppState.AppendLog("Something is wrong with the VehicleSelection.xml file! Please restart the App.", false);
            }
            #endregion

            // The connection is closed only once the worker and the XML step are done, then the
            // ECU page is built with true and shown.
            AppState.DbConnection.Close();
            StatusPopup.IsOpen = false;
            Selection_ECU page_ECU = new Selection_ECU(true);
            NavigationService.Navigate(page_ECU);
        }
        #endregion


        /// <summary>
        /// Délégation d'écriture dans un Contrôle
        /// </summary>
        private delegate void SetLabelTextHandler(Control ctrl, string text);
        /// <summary>
        /// Changement du texte l'affichage en milieu d'écran lors du process
        /// </summary>
        private void UpdateGUISync(Control ctrl, string text)
        {
            // new in v2.7.9 try to catch error here
            try
            {
                // pour afficher le popup information
                StatusPopup.IsOpen = true;
                // changement text de info
                (ctrl as Label).Content = text;
            }
            catch (Exception err)
            {
                // A non-Label control gives null from the cast, so setting Content throws and is
                // logged here, with the popup already opened.
                AppState.AppendLog("Maybe A timeOut / System.EntryPointNotFoundException", false);
                AppState.AppendLog(err.ToString(), false);
            }
        }
    }
}
