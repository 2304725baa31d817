using EcuCommunication;

namespace TELDETRO
{
    /// <summary>
    /// Textes et arguments des calibrations lancées par Page_redirection.
    /// </summary>
    public static class LanguageStrings
    {
        public static string ErrorCaption = "Erreur";
        public static string CameraUnavailable = "La calibration caméra n'est pas disponible avec cette interface.";
        public static string CameraLaunchFailed = "Impossible de lancer la calibration caméra (COM_Visualisation.exe).";
        public static string ReleasingInterface = "Libération de l'interface avant la calibration";
        public static string InterfaceReleased = "Interface libérée, lancement de la calibration";
        public static string RadarLaunching = "Lancement de la calibration radar";
        public static string RadarLaunchFailed = "Impossible de lancer la calibration radar (ADAS_init_loading.exe).";

        /// <summary>
        /// Les trois arguments du moniteur CAN (COM_Visualisation.exe) après le port : débit du port
        /// (le groupe trouvé par UsbEtape4), protocole 6 (CAN 11 bits à 500 kbit/s) et interface
        /// dans la numérotation du moniteur, qui n'a pas BTM_Bluetooth : celle-ci y passe comme
        /// MPM_COM_Bluetooth, et les suivantes y ont un rang de moins.
        /// </summary>
        public static string CameraArguments
        {
            get
            {
                int monitorInterface = (int)AppState.SelectedInterface;
                if (AppState.SelectedInterface == Interface.BTM_Bluetooth)
                    monitorInterface = (int)Interface.MPM_COM_Bluetooth;
                else if (AppState.SelectedInterface > Interface.BTM_Bluetooth)
                    monitorInterface--;
                return AppState.BaudRate + " 6 " + monitorInterface;
            }
        }

        /// <summary>
        /// Arguments de ADAS_init_loading.exe après le port : débit et protocole comme pour le
        /// moniteur, puis le type d'interface (un des textes ci-dessous, collé derrière).
        /// </summary>
        public static string RadarArguments
        {
            get { return AppState.BaudRate + " 6 "; }
        }

        public static string RadarElmUsb = "ELM_USB";
        public static string RadarElmBluetooth = "ELM_BLUETOOTH";
        public static string RadarStnUsb = "STN_USB";
        public static string RadarStnBluetooth = "STN_BLUETOOTH";
        public static string RadarOtherInterface = "AUTRE";
        public static string RadarGodiagJ2534 = "GODIAG_J2534";
    }
}
