namespace TELDETRO
{
    /// <summary>
    /// Télécodage d'un injecteur : la page d'action, avec le numéro de l'injecteur (1 à 4) et son
    /// code saisis ajoutés à la requête de l'action (Message + numéro + octets du code). Le type
    /// vient de Menu_Actions : 0 automatique, 1 nouveau, 2 Conti 15, 3 Conti 21, 4 Siemens.
    /// </summary>
    public class TelecodageInjecteur : Action_Generic
    {
        private static readonly string[] types = { "automatique", "nouveau", "Conti 15", "Conti 21", "Siemens" };

        public TelecodageInjecteur(bool purge_historique, int type) : base(purge_historique)
        {
            AppState.AppendLog("Télécodage injecteur " + types[type], false);
            codeLabel.Content = "Injecteur " + types[type] + " :";
            for (int i = 1; i <= 4; i++)
            {
                cylinderComboBox.Items.Add(i);
            }
            cylinderComboBox.SelectedIndex = 0;
            cylinderComboBox.Visibility = System.Windows.Visibility.Visible;
            codePanel.Visibility = System.Windows.Visibility.Visible;
        }

        protected override string Requete()
        {
            int injecteur = (int)cylinderComboBox.SelectedItem;
            AppState.AppendLog("Code injecteur " + injecteur + " saisi : " + codeTextBox.Text, true);
            return AppState.action.Message + " " + injecteur.ToString("X2") + " " + ActionSequence.CodeBytes(codeTextBox.Text);
        }
    }
}
