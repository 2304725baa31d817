namespace TELDETRO
{
    /// <summary>
    /// Textes du menu principal (Selection_ECU) : bandeaux du journal, question et titre avant la
    /// détection, nom du calculateur BSI dans AppState.Ecus, et les deux noms de calibration que
    /// Page_redirection compare (CameraCalibration : caméra, bouton "A"; RadarCalibration : radar,
    /// bouton "B").
    /// </summary>
    public static class Global
    {
        public static string CameraCalibration = "Validation_Calibration";
        public static string RadarCalibration = "Radar_Calibration";

        public static string CameraCalibrationSeparator = "====================";
        public static string CameraCalibrationTitle = "Calibration caméra";
        public static string RadarCalibrationSeparator = "====================";
        public static string RadarCalibrationTitle = "Calibration radar";
        public static string BsiReadingSeparator = "====================";
        public static string BsiReadingTitle = "Lecture du BSI";
        public static string DetectionSeparator = "====================";
        public static string DetectionTitle = "Détection du véhicule";

        public static string DetectionQuestion = "Les calculateurs du véhicule n'ont pas encore été détectés. Lancer la détection ?";
        public static string WarningCaption = "Attention";

        public static string BsiDeviceName = "BSI2010";
    }
}
