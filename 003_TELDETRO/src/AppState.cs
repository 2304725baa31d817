using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using TELDETRO;

/// <summary>
/// Etat du programme et services partagés par les pages. Chaque valeur a un seul membre: les
/// pages qui la nommaient autrement lisent ce membre.
/// </summary>
public static partial class AppState
{
    #region Base de données
    /// <summary>
    /// La seule connexion SQLite du programme, créée par Page_Accueil puis fermée et rouverte par
    /// chaque page.
    /// </summary>
    public static SQLiteConnection DbConnection;
    public static SQLiteCommand DbCommand;
    public static SQLiteDataReader DbReader;

    /// <summary>
    /// Fichier de la base ouvert par le programme; SelectDatabase le fabrique à partir du script
    /// livré avec le programme quand il manque.
    /// </summary>
    public static string SelectedDatabasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TELDETRO", "TELDETRO.db");

    /// <summary>
    /// Script du schéma et des données d'exemple, copié à côté de l'exécutable.
    /// </summary>
    public static string DatabaseScriptPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TELDETRO.sql");

    /// <summary>
    /// Sélectionne et vérifie la base. 0 : la base est là et saine; 1 : le fichier n'est pas une
    /// base lisible; 2 : le contrôle d'intégrité échoue; 3 : la base manque et le script n'a pas
    /// pu la fabriquer.
    /// </summary>
    public static int SelectDatabase()
    {
        if (!File.Exists(SelectedDatabasePath))
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SelectedDatabasePath));
                string script = File.ReadAllText(DatabaseScriptPath);
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + SelectedDatabasePath))
                {
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(script, connection))
                        command.ExecuteNonQuery();
                }
            }
            catch (Exception excep_script)
            {
                AppendLog(excep_script.ToString(), true);
                SQLiteConnection.ClearAllPools();
                try { File.Delete(SelectedDatabasePath); } catch { }
                return 3;
            }
        }
        try
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + SelectedDatabasePath + ";FailIfMissing=True"))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand("PRAGMA integrity_check", connection))
                {
                    if (Convert.ToString(command.ExecuteScalar()) != "ok")
                        return 2;
                }
            }
        }
        catch (Exception excep_db)
        {
            AppendLog(excep_db.ToString(), true);
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Valeur entière de la colonne nommée, sur la ligne courante de DbReader.
    /// </summary>
    public static int ReadIntField(string column)
    {
        return Convert.ToInt32(DbReader[column]);
    }

    /// <summary>
    /// Texte de la colonne nommée, sur la ligne courante de DbReader.
    /// </summary>
    public static string ReadStringField(string column)
    {
        return Convert.ToString(DbReader[column]);
    }

    /// <summary>
    /// Vrai quand la requête de test de Page_Accueil a réussi.
    /// </summary>
    public static bool IsDatabaseOk;
    #endregion

    #region Journal
    /// <summary>
    /// Journal des étapes (lignes false), envoyé au démarrage suivant par Page_Accueil.
    /// </summary>
    public static string JournalPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TELDETRO", "journal.log");

    /// <summary>
    /// Rapport détaillé (lignes true : trames, erreurs), envoyé au démarrage suivant par
    /// Page_Accueil.
    /// </summary>
    public static string ErrorReportPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TELDETRO", "rapport.log");

    /// <summary>
    /// Ajoute une ligne datée au journal, ou au rapport quand detail est vrai. Une écriture
    /// impossible (fichier en cours de lecture) est abandonnée.
    /// </summary>
    public static void AppendLog(string text, bool detail)
    {
        try
        {
            string file = detail ? ErrorReportPath : JournalPath;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
        }
        catch
        {
        }
    }
    #endregion

    #region Programme
    /// <summary>
    /// Vrai tant que le programme doit redémarrer en sortant; chaque sortie voulue le remet à
    /// faux avant de quitter.
    /// </summary>
    public static bool IsRetryEnabled = true;

    /// <summary>
    /// Dossier de l'exécutable.
    /// </summary>
    public static string AppFolder;

    /// <summary>
    /// Version de la base annoncée par le serveur de mise à jour.
    /// </summary>
    public static Version CurrentVersion;
    #endregion

    #region Véhicule
    /// <summary>
    /// Type d'analyse (Page_Accueil) et véhicule choisi (Selection_Vehicule, Selection_Vehicle_Step2).
    /// </summary>
    public static VehicleSelection Vehicle = new VehicleSelection();

    /// <summary>
    /// Programme et prix choisis (Selection_Vehicule).
    /// </summary>
    public static UserSelection UserChoice = new UserSelection();

    /// <summary>
    /// Calculateurs du modèle choisi, remplis par Selection_Vehicle_Step2.
    /// </summary>
    public static List<ECU> CarModelEcu = new List<ECU>();
    #endregion
}
