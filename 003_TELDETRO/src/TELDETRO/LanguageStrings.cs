using EcuCommunication;

namespace TELDETRO
{
    /// <summary>
    /// Textes et arguments des calibrations lancées par Page_redirection.
    /// </summary>
    public static class LanguageStrings
    {
        public static string ALL_error = "Erreur";
        public static string Camera_MESSAGE = "La calibration caméra n'est pas disponible avec cette interface.";
        public static string camera_ADAS_camera = "Impossible de lancer la calibration caméra (COM_Visualisation.exe).";
        public static string camera_ramping_up = "Libération de l'interface avant la calibration";
        public static string camera_starting = "Interface libérée, lancement de la calibration";
        public static string radar_infinite_loop = "Lancement de la calibration radar";
        public static string radar_UDP = "Impossible de lancer la calibration radar (ADAS_init_loading.exe).";

        /// <summary>
        /// Les trois arguments du moniteur CAN (COM_Visualisation.exe) après le port : débit du port
        /// (le groupe trouvé par UsbEtape4), protocole 6 (CAN 11 bits à 500 kbit/s) et interface
        /// dans la numérotation du moniteur, qui n'a pas BTM_Bluetooth : celle-ci y passe comme
        /// MPM_COM_Bluetooth, et les suivantes y ont un rang de moins.
        /// </summary>
        public static string camera_天
        {
            get
            {
                int monitorInterface = (int)AppState.SelectedInterface;
                if (AppState.SelectedInterface == Interface.BTM_Bluetooth)
                    monitorInterface = (int)Interface.MPM_COM_Bluetooth;
                else if (AppState.SelectedInterface > Interface.BTM_Bluetooth)
                    monitorInterface--;
                return AppState.DefaultBaudRate + " 6 " + monitorInterface;
            }
        }

        /// <summary>
        /// Arguments de ADAS_init_loading.exe après le port : débit et protocole comme pour le
        /// moniteur, puis le type d'interface (un des textes ci-dessous, collé derrière).
        /// </summary>
        public static string radar_及
        {
            get { return AppState.DefaultBaudRate + " 6 "; }
        }

        public static string radar = "ELM_USB";
        public static string radar_WIFI = "ELM_BLUETOOTH";
        public static string radar_axn_MSCAN = "STN_USB";
        public static string radar_axn_MSCAN_WIFI = "STN_BLUETOOTH";
        public static string radar_infinite_state = "AUTRE";
        public static string radar_视 = "GODIAG_J2534";
    }
}
