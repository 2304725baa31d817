using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace TELDETRO
{
    /// <summary>
    /// Fichier de correspondance des codes défaut que la base ne connaît pas, passés par dtc_Ecu
    /// dans la requête de l'adresse ("Code&amp;;Etat&amp;&amp;;" par code). Le fichier, à côté de la
    /// base, reçoit une ligne "Code;Etat;" par code, la description restant à remplir.
    /// </summary>
    public sealed partial class Devtools_corres : Page
    {
        private List<string> lines = new List<string>();

        public Devtools_corres()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            lines.Clear();
            lb_codes.Items.Clear();
            string source = NavigationService.CurrentSource == null ? string.Empty : NavigationService.CurrentSource.OriginalString;
            int start = source.IndexOf('?');
            string query = start < 0 ? string.Empty : Uri.UnescapeDataString(source.Substring(start + 1));
            foreach (string entry in query.Split(new string[] { "&&;" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = entry.Split(new string[] { "&;" }, StringSplitOptions.None);
                string state = fields.Length > 1 ? fields[1] : string.Empty;
                lines.Add(fields[0] + ";" + state + ";");
                lb_codes.Items.Add(fields[0] + " (" + state + ")");
            }
            bt_creer.IsEnabled = lines.Count > 0;
        }

        private void bt_creer_Click(object sender, RoutedEventArgs e)
        {
            string file = Path.Combine(Path.GetDirectoryName(AppState.SelectedDatabasePath), "DTC_correspondance.csv");
            try
            {
                File.AppendAllLines(file, lines);
                lb_fichier.Content = file;
                AppState.AppendLog("DTC_correspondance : " + lines.Count.ToString() + " => " + file, false);
            }
            catch (Exception excep_file)
            {
                lb_fichier.Content = excep_file.Message;
                AppState.AppendLog(excep_file.ToString(), true);
            }
        }

        private void bt_retour_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }
    }
}
