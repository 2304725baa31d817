/*
 * Lists the vehicle models for the program chosen earlier, read from the DetailPromo table in
 * SQLite, shows that program's visual, and preselects the model last confirmed on this page.
 * Choosing a model runs a one-row query by model name, fills the shared vehicle and price fields,
 * shows the vehicle photo and enables Next from the row's Affichage_Pro flag. Next saves the model
 * name under the current user's registry and moves to the next step. The connection, command and
 * reader live in AppState and are shared by all handlers, so each step closes the previous reader
 * before running the command again.
 */
namespace TELDETRO;

using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Data.SQLite;
using Microsoft.Win32;
using System.Collections;

public sealed partial class Selection_Vehicule : Page
{
    /// <summary>
    /// Full path made of the current working directory plus a relative file name, so images resolve
    /// against the working directory rather than the executable folder; first set for the program
    /// visual, then for each selected vehicle photo.
    /// </summary>
    public string ImagePath;
    public string ImageFileName;

    public Selection_Vehicule()
    {
        InitializeComponent();

        // Réinitialisation de la connexion à la base de données
        try { AppState.DbReader.Close(); } catch { }
        try { AppState.DbConnection.Close(); } catch { }
        // Closes any reader or connection left open by a previous page, then reopens the
        // connection; errors are ignored so an object that is already closed does not stop the
        // page.
        try { AppState.DbConnection.Open(); } catch { }

        // Préparation de la requête SQL
        AppState.DbCommand = new SQLiteCommand();
        // The program name chooses both the Promo_ID and the validity column used to filter the
        // rows.
        if (AppState.UserChoice.data_program == "MelnoRo Full")
        {
            AppState.DbCommand.CommandText =
                "SELECT * FROM DetailPromo WHERE Promo_ID = 4 AND Validite_Vehicule_F2 = 1 ORDER BY ModeleVehicule";
        }
        else if (AppState.UserChoice.data_program == "MelnoRo eSolutions")
        {
            AppState.DbCommand.CommandText =
                "SELECT * FROM DetailPromo WHERE Promo_ID = 5 AND Validite_Vehicule_F2S = 1 ORDER BY ModeleVehicule";
        }
        else if (AppState.UserChoice.data_program == "MelnoRo Green Living")
        {
            AppState.DbCommand.CommandText =
                "SELECT * FROM DetailPromo WHERE Promo_ID = 6 AND Validite_Vehicule_F2GL = 1 ORDER BY ModeleVehicule";
        }
        else if (AppState.UserChoice.data_program == "MelnoRo Business")
        {
            AppState.DbCommand.CommandText =
                "SELECT * FROM DetailPromo WHERE Promo_ID = 7 AND Validite_Vehicule_F2B = 1 ORDER BY ModeleVehicule";
        }
        AppState.DbCommand.Connection = AppState.DbConnection;
        AppState.DbReader = AppState.DbCommand.ExecuteReader();

        // Nettoyage de l'interface
        VehicleList.Items.Clear();
        AppState.Vehicle.Alias = string.Empty;
        AppState.UserChoice.data_price_step2 = 0;
        // Next stays disabled, with no alias and a zero price, until a selection fills them from
        // the database.
        NextButton.IsEnabled = false;

        // Définition du visuel de promo
        if (AppState.UserChoice.data_program == "MelnoRo Full")
            ImageFileName = @"Ressources_12_50\Image02.gif";
        else if (AppState.UserChoice.data_program == "MelnoRo eSolutions")
            ImageFileName = @"Ressources_12_50\Image03.gif";
        else if (AppState.UserChoice.data_program == "MelnoRo Green Living")
            ImageFileName = @"Ressources_12_50\Image04.gif";
        else if (AppState.UserChoice.data_program == "MelnoRo Business")
            ImageFileName = @"Ressources_12_50\Image05.gif";

        // For example, a working directory of C:\App gives C:\App\Ressources_12_50\Image02.gif.
        ImagePath = Directory.GetCurrentDirectory() + @"\" + ImageFileName;
        try
        {
            // A missing file or a bad URI throws, and the exception is swallowed so the page opens
            // without the visual.
            BitmapImage bitmap = new BitmapImage(new Uri(ImagePath));
            VehicleImage.Source = bitmap;
        }
        catch { }
        TypeLabel.Content = AppState.UserChoice.data_program;

        // Chargement des véhicules
        ArrayList array = new ArrayList();

        // Sécurisation de la fermeture avant relecture
        try { AppState.DbReader.Close(); } catch { }
        AppState.DbReader = AppState.DbCommand.ExecuteReader();

        while (AppState.DbReader.Read())
        {
            // Rows already pass the SQL validity filter; only those whose Affichage_Pro is also
            // true are listed.
            if (AppState.DbReader.GetBoolean(AppState.DbReader.GetOrdinal("Affichage_Pro")))
            {
                array.Add(AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ModeleVehicule")));
            }
        }

        // Sorting the array and then filling the list in that order keeps array indices equal to
        // list indices, which the preselection loop below depends on.
        array.Sort();
        foreach (string currentValue in array)
        {
            VehicleList.Items.Add(currentValue);
        }

        AppState.DbReader.Close();

        // Positionnement à la dernière sélection enregistrée
        string recommencer = ReadLastVehicle();
        bool verif = false;
        int compteur = -1;

        // Linear search that stops at the first match or at the last index; for example, with
        // three models and the saved name equal to the second, compteur goes 0 (false), then 1
        // (true), and index 1 is selected. If the saved name is absent, verif stays false and
        // nothing is selected.
        if (array.Count > 0)
        {
            do
            {
                compteur++;
                verif = object.Equals(recommencer, array[compteur].ToString());
            }
            while (verif == false & compteur < array.Count - 1);
        }

        if (verif == true)
        {
            VehicleList.SelectedIndex = compteur;
            VehicleList.ScrollIntoView(VehicleList.SelectedItem);
        }
    }

    void VehicleList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The shared reader must be closed before the shared command is executed again.
        try { AppState.DbReader.Close(); } catch { }
        try
        {
            // SelectedItem is null when the selection is cleared; the exception is swallowed and
            // Vehicle.Alias keeps its previous value.
            AppState.Vehicle.Alias = VehicleList.SelectedItem.ToString();
            StatusLabel.Content = "LA " + AppState.UserChoice.data_program + " : " + VehicleList.SelectedItem.ToString();
        }
        catch { }

        // Récupération des détails du véhicule
        string sql = AppState.DbCommand.CommandText;
        if (AppState.UserChoice.data_program == "MelnoRo Full")
            sql = "SELECT * FROM DetailPromo WHERE Promo_ID = 4 AND ModeleVehicule = @modele LIMIT 1";
        else if (AppState.UserChoice.data_program == "MelnoRo eSolutions")
            sql = "SELECT * FROM DetailPromo WHERE Promo_ID = 5 AND ModeleVehicule = @modele LIMIT 1";
        else if (AppState.UserChoice.data_program == "MelnoRo Green Living")
            sql = "SELECT * FROM DetailPromo WHERE Promo_ID = 6 AND ModeleVehicule = @modele LIMIT 1";
        else if (AppState.UserChoice.data_program == "MelnoRo Business")
            sql = "SELECT * FROM DetailPromo WHERE Promo_ID = 7 AND ModeleVehicule = @modele LIMIT 1";

        // This overwrites the shared list query on the command, so the list cannot be reloaded
        // from DbCommand without rebuilding it.
        AppState.DbCommand.CommandText = sql;
        AppState.DbCommand.Parameters.Clear();
        // The model name is passed as a parameter, and LIMIT 1 keeps only the first matching row
        // for that program.
        AppState.DbCommand.Parameters.AddWithValue("@modele", AppState.Vehicle.Alias);
        AppState.DbReader = AppState.DbCommand.ExecuteReader();

        AppState.DbReader.Read();
        AppState.Vehicle.ImageFile = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Photo"));
        AppState.Vehicle.FuelAlias = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Carburant"));
        // PrixHT is kept as an integer price for the following step.
        AppState.UserChoice.data_price_step2 = AppState.DbReader.GetInt32(AppState.DbReader.GetOrdinal("PrixHT"));
        NextButton.IsEnabled = AppState.DbReader.GetBoolean(AppState.DbReader.GetOrdinal("Affichage_Pro"));

        string price;
        // If PrixPostIt is null or not text, the label is left empty instead of throwing.
        try { price = AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("PrixPostIt")); }
        catch { price = string.Empty; }
        DescriptionLabel.Content = price;

        AppState.DbReader.Close();

        // Affichage image sélectionnée
        ImagePath = Directory.GetCurrentDirectory() + @"\" + AppState.Vehicle.ImageFile;
        try
        {
            BitmapImage bitmap = new BitmapImage(new Uri(ImagePath));
            VehicleImage.Source = bitmap;
        }
        catch { }

        try { AppState.DbReader.Close(); } catch { }
    }

    void NextButton_Click(object sender, RoutedEventArgs e)
    {
        RegistryKey key_registre = Microsoft.Win32.Registry.CurrentUser;
        // The key is opened with write access; if it does not exist, it is created and then
        // reopened, because the key returned by CreateSubKey is closed straight away.
        RegistryKey key_WELRATIX = key_registre.OpenSubKey(@"SOFTWARE\\WELRATIX", true);
        if (key_WELRATIX == null)
        {
            key_registre.CreateSubKey(@"SOFTWARE\\WELRATIX").Close();
            key_WELRATIX = key_registre.OpenSubKey(@"SOFTWARE\\WELRATIX", true);
        }
        // Stores the model name read back by ReadLastVehicle to preselect it next time.
        key_WELRATIX.SetValue(@"LastVehicleStep_2", AppState.Vehicle.Alias);
        key_WELRATIX.Close();
        // The shared connection is closed before leaving the page.
        try { AppState.DbConnection.Close(); } catch { }
        NavigationService.Navigate(new Selection_Vehicle_Step2());
    }

    private void Selection_Vehicule_Loaded(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// Returns the saved model name, or an empty string. A missing key makes the GetValue call
    /// throw, which is caught; a missing value gives null, which Convert.ToString turns into an
    /// empty string.
    /// </summary>
    String ReadLastVehicle()
    {
        String lastVehicle = String.Empty;
        RegistryKey key_registre = Microsoft.Win32.Registry.CurrentUser;
        try
        {
            using (RegistryKey key_WELRATIX = key_registre.OpenSubKey(@"SOFTWARE\\WELRATIX", true))
                lastVehicle = Convert.ToString(key_WELRATIX.GetValue("LastVehicleStep_2"));
        }
        catch
        {
            lastVehicle = String.Empty;//mettre une chaine vide pour compatibilité avec array
        }

        return lastVehicle;
    }
}
