using System;
using EcuCommunication;

/// <summary>
/// Couche interface de AppState : l'adaptateur choisi, son port et les échanges de trames.
/// </summary>
public static partial class AppState
{
    #region Interface
    /// <summary>
    /// Lecteur de l'adaptateur série ELM/STN : ouvert par UsbEtape4 (Open sur le port TempFolder au
    /// débit du groupe essayé), libéré par Close avant le lancement des programmes de calibration.
    /// </summary>
    public static SerialCanReader Device = new SerialCanReader();

    /// <summary>
    /// Adaptateur choisi dans ChoixTechno ou détecté par UsbEtape4.
    /// </summary>
    public static Interface SelectedInterface;

    /// <summary>
    /// Nom du port COM de l'adaptateur (dernier port apparu, UsbEtape1).
    /// </summary>
    public static string TempFolder = string.Empty;

    /// <summary>
    /// Page à ouvrir quand l'assistant d'interface se termine (UsbEtape4).
    /// </summary>
    public static object LastResult;

    /// <summary>
    /// Vrai quand le menu doit passer par ChoixTechno avant d'ouvrir sa page.
    /// </summary>
    public static bool IsAutoDetect = true;

    /// <summary>
    /// Appareil J2534 ouvert par OpenInterface pour GODIAG_J2534.
    /// </summary>
    public static uint DeviceId;

    /// <summary>
    /// Ouvre l'interface choisie si elle ne l'est pas déjà.
    /// </summary>
    public static void OpenInterface()
    {
        if (Device.Port == null || !Device.Port.IsOpen)
            Device.Open(TempFolder, DefaultBaudRate);
    }

    /// <summary>
    /// Vide les tampons d'émission et de réception avant une requête.
    /// </summary>
    public static void ResetInterface()
    {
        Device.Flush();
    }

    /// <summary>
    /// Envoie une requête (texte de la base) à l'interface.
    /// </summary>
    public static void SendCommand(string command)
    {
        Device.WriteLine(command);
    }

    /// <summary>
    /// Lit une réponse; 0 quand une trame est arrivée avant timeout millisecondes.
    /// </summary>
    public static uint ReadResponseFrame(out Bookmark response, uint timeout)
    {
        return Device.ReadResponse(out response, timeout);
    }

    /// <summary>
    /// Valeur d'un octet écrit en deux chiffres hexadécimaux.
    /// </summary>
    public static int ParseHexByte(string text)
    {
        return Convert.ToInt32(text, 16);
    }
    #endregion

    #region Détection (UsbEtape4)
    /// <summary>
    /// Groupes essayés par UsbEtape4, dans l'ordre; chacun est le débit du port de l'adaptateur.
    /// </summary>
    public static int[] BaudRates = { 38400, 115200, 230400, 500000 };

    /// <summary>
    /// Groupe en cours d'essai, puis celui qui a répondu.
    /// </summary>
    public static int DefaultBaudRate = 38400;

    public static Bookmark[] Responses;
    public static uint MessageCount;
    public static uint LastError;
    public static uint ShortTimeoutMs = 1000u;
    #endregion
}
