namespace TELDETRO
{
    /// <summary>
    /// Textes du menu principal (Selection_ECU) : bandeaux du journal, question et titre avant la
    /// détection, nom du calculateur BSI dans AppState.Ecus, et les deux noms de calibration que
    /// Page_redirection compare (it_csp1 : caméra, bouton "A"; it_csp2 : radar, bouton "B").
    /// </summary>
    public static class Global
    {
        public static string it_csp1 = "Validation_Calibration";
        public static string it_csp2 = "Radar_Calibration";

        public static string msg_enter_diag = "====================";
        public static string wt_cl1 = "Calibration caméra";
        public static string wt_repo1 = "====================";
        public static string wt_srepo1 = "Calibration radar";
        public static string it_csp4 = "====================";
        public static string wt_csp4 = "Lecture du BSI";
        public static string wt_info_veh1 = "====================";
        public static string wt_info_veh2 = "Détection du véhicule";

        public static string cst_ABS_restart = "Les calculateurs du véhicule n'ont pas encore été détectés. Lancer la détection ?";
        public static string cst_warning = "Attention";

        public static string et171 = "BSI2010";
    }
}
