/*
 * Shows the faults carried in the text after '?' in the page's navigation source as lines of
 * lb_defauts, and goes back on bt_retour.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELDETRO
{
    /// <summary>
    /// Défauts non confirmés passés dans la requête de l'adresse : "Id§Kind§" par défaut
    /// (dtc_dirassist) ou "Title;Prefix&amp;" (dtc_Bsi).
    /// </summary>
    public sealed partial class dtc_offsession : Page
    {
        public dtc_offsession()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Cleared first so that a repeated load does not add lines after earlier ones.
            lb_defauts.Items.Clear();
            string source = NavigationService.CurrentSource == null ? string.Empty : NavigationService.CurrentSource.OriginalString;
            int start = source.IndexOf('?');
            string query = start < 0 ? string.Empty : Uri.UnescapeDataString(source.Substring(start + 1));
            // Any § selects the paired format. For "P1§A§P2§B§" the split gives five fields, and
            // the i + 1 bound stops before the trailing empty one, so two lines are shown.
            if (query.Contains("§"))
            {
                string[] fields = query.Split('§');
                for (int i = 0; i + 1 < fields.Length; i += 2)
                    lb_defauts.Items.Add(fields[i] + " [" + fields[i + 1] + "]");
                return;
            }
            // Empty entries are dropped. For "X;Y;Z" the list shows "X (Y)" and ignores Z, while
            // an entry without ';' is shown unchanged.
            foreach (string entry in query.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = entry.Split(';');
                lb_defauts.Items.Add(fields.Length > 1 ? fields[0] + " (" + fields[1] + ")" : fields[0]);
            }
        }

        private void bt_retour_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }
    }
}
