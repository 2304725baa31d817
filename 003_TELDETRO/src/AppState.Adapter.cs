using System;
using EcuCommunication;
using Microsoft.Win32;
using TELDETRO;

/// <summary>
/// Couche interface de AppState : l'adaptateur choisi, son port et les échanges de trames.
/// </summary>
public static partial class AppState
{
    #region Interface
    /// <summary>
    /// Lecteur de l'adaptateur série ELM/STN : ouvert par UsbEtape4 (SwitchGroupIso sur le port
    /// AdapterPort au débit du groupe essayé), libéré par Close avant le lancement des programmes de
    /// calibration.
    /// </summary>
    public static SerialCanReader Device = new SerialCanReader();

    /// <summary>
    /// Adaptateur choisi dans ChoixTechno ou détecté par UsbEtape4.
    /// </summary>
    public static Interface SelectedInterface;

    /// <summary>
    /// Nom du port COM de l'adaptateur (dernier port apparu, UsbEtape1).
    /// </summary>
    public static string AdapterPort = string.Empty;

    /// <summary>
    /// Page à ouvrir quand l'assistant d'interface se termine (UsbEtape4).
    /// </summary>
    public static object PendingPage;

    /// <summary>
    /// Vrai quand le menu doit passer par ChoixTechno avant d'ouvrir sa page.
    /// </summary>
    public static bool MustConnectInterface = true;

    /// <summary>
    /// Appareil J2534 ouvert par OpenInterface pour GODIAG_J2534.
    /// </summary>
    public static uint DeviceId;

    /// <summary>
    /// Canal J2534 ouvert sur DeviceId pour GODIAG_J2534.
    /// </summary>
    public static uint ChannelId;

    /// <summary>
    /// Vrai quand l'adaptateur CAN (USBCAN_2A ou GODIAG_J2534) est ouvert; les requêtes y passent
    /// alors trame par trame : en-tête d'émission (ATSH), identifiant des réponses (ATCRA), données
    /// en ISO 15765 à 500 kbit/s.
    /// </summary>
    private static bool isCanOpen;
    private static uint canTxId = 0x7DFu;
    private static uint canRxId;
    private static string canAnswer;

    /// <summary>
    /// Ouvre l'interface choisie si elle ne l'est pas déjà; vrai quand elle est ouverte.
    /// </summary>
    public static bool OpenInterface()
    {
        switch (SelectedInterface)
        {
            case Interface.USBCAN_2A:
                if (!isCanOpen)
                    isCanOpen = ControlCanNative.Start(0x00, 0x1C);
                return isCanOpen;
            case Interface.GODIAG_J2534:
                if (!isCanOpen && WrapperGodiagJ2534.OpenDevice(out DeviceId) == 0u
                    && WrapperGodiagJ2534.ConnectChannel(DeviceId, 5u, 0u, 500000u, out ChannelId) == 0u)
                {
                    // Un filtre de passage au masque nul laisse entrer toutes les trames.
                    WrapperGodiagJ2534.PASSTHRU_MSG all = new WrapperGodiagJ2534.PASSTHRU_MSG(4128);
                    all.ProtocolID = 5u;
                    all.DataSize = 4u;
                    uint filterId;
                    isCanOpen = WrapperGodiagJ2534.StartMessageFilter(ChannelId, 1u, all, all, all, out filterId) == 0u;
                }
                return isCanOpen;
            default:
                if (Device.Port == null || !Device.Port.IsOpen)
                    Device.Open(AdapterPort, BaudRate);
                return true;
        }
    }

    /// <summary>
    /// Vide les tampons d'émission et de réception avant une requête.
    /// </summary>
    public static void ResetInterface()
    {
        canAnswer = null;
        switch (SelectedInterface)
        {
            case Interface.USBCAN_2A:
                ControlCanNative.Clear();
                break;
            case Interface.GODIAG_J2534:
                WrapperGodiagJ2534.ClearRxBuffer(ChannelId);
                break;
            default:
                Device.Flush();
                break;
        }
    }

    /// <summary>
    /// Envoie une requête (texte de la base, ou commande AT) à l'interface.
    /// </summary>
    public static void SendCommand(string command)
    {
        if (SelectedInterface != Interface.USBCAN_2A && SelectedInterface != Interface.GODIAG_J2534)
        {
            Device.WriteLine(command);
            return;
        }
        string text = command.Replace(" ", string.Empty).ToUpperInvariant();
        if (text.StartsWith("AT") || text.StartsWith("ST"))
        {
            // Les adaptateurs CAN n'ont que les deux réglages d'adresse; les autres commandes de
            // l'ELM sont sans objet et répondent OK comme lui.
            if (text.StartsWith("ATSH"))
                canTxId = Convert.ToUInt32(text.Substring(4), 16);
            else if (text.StartsWith("ATCRA"))
                canRxId = text.Length > 5 ? Convert.ToUInt32(text.Substring(5), 16) : 0u;
            canAnswer = "OK";
            return;
        }
        byte[] data = new byte[text.Length / 2];
        for (int i = 0; i < data.Length; i++)
            data[i] = (byte)ParseHexByte(text.Substring(2 * i, 2));
        byte[] frame = new byte[8];
        if (data.Length < 8)
        {
            frame[0] = (byte)data.Length;
            Array.Copy(data, 0, frame, 1, data.Length);
            SendCanFrame(canTxId, frame);
            return;
        }
        // Requête longue : première trame, attente du contrôle de flux, trames consécutives.
        frame[0] = (byte)(0x10 | (data.Length >> 8));
        frame[1] = (byte)data.Length;
        Array.Copy(data, 0, frame, 2, 6);
        SendCanFrame(canTxId, frame);
        uint id;
        byte[] flow;
        DateTime limit = DateTime.Now.AddMilliseconds(1000);
        while (DateTime.Now <= limit)
        {
            if (ReceiveCanFrame(out id, out flow, 100) && IsAnswerId(id) && flow.Length > 0 && (flow[0] & 0xF0) == 0x30)
                break;
        }
        int sent = 6;
        for (int index = 1; sent < data.Length; index++)
        {
            frame = new byte[8];
            frame[0] = (byte)(0x20 | (index & 0x0F));
            int count = Math.Min(7, data.Length - sent);
            Array.Copy(data, sent, frame, 1, count);
            sent += count;
            SendCanFrame(canTxId, frame);
        }
    }

    /// <summary>
    /// Lit une réponse; 0 quand une trame est arrivée avant timeout millisecondes, 7 sinon.
    /// </summary>
    public static uint ReadResponseFrame(out Reply response, uint timeout)
    {
        if (SelectedInterface != Interface.USBCAN_2A && SelectedInterface != Interface.GODIAG_J2534)
            return Device.ReadByInterface(out response, timeout, SelectedInterface);
        response = new Reply(string.Empty, 0u);
        if (canAnswer != null)
        {
            response.text = canAnswer;
            canAnswer = null;
            return 0u;
        }
        DateTime start = DateTime.Now;
        string text = string.Empty;
        int total = -1;
        int received = 0;
        while ((DateTime.Now - start).TotalMilliseconds <= timeout)
        {
            uint id;
            byte[] data;
            if (!ReceiveCanFrame(out id, out data, 100) || !IsAnswerId(id) || data.Length == 0)
                continue;
            int first = 1;
            int count;
            switch (data[0] & 0xF0)
            {
                case 0x00:
                    total = data[0] & 0x0F;
                    count = total;
                    break;
                case 0x10:
                    total = ((data[0] & 0x0F) << 8) | data[1];
                    first = 2;
                    count = 6;
                    byte[] flow = new byte[8];
                    flow[0] = 0x30;
                    SendCanFrame(canTxId, flow);
                    break;
                case 0x20:
                    if (total < 0)
                        continue;
                    count = Math.Min(7, total - received);
                    break;
                default:
                    continue;
            }
            for (int i = first; i < first + count && i < data.Length; i++)
                text += data[i].ToString("X2") + " ";
            received += count;
            if (received >= total)
            {
                response.text = text.Trim();
                response.offset = (uint)(DateTime.Now - start).TotalMilliseconds;
                return 0u;
            }
        }
        response.text = text.Trim();
        return 7u;
    }

    /// <summary>
    /// Réponse attendue : l'identifiant réglé par ATCRA, sinon celui de l'en-tête plus 8, ou 7E8 à
    /// 7EF pour la demande fonctionnelle 7DF.
    /// </summary>
    private static bool IsAnswerId(uint id)
    {
        if (canRxId != 0u)
            return id == canRxId;
        if (canTxId == 0x7DFu)
            return id >= 0x7E8u && id <= 0x7EFu;
        return id == canTxId + 8u;
    }

    private static bool SendCanFrame(uint id, byte[] data)
    {
        if (SelectedInterface == Interface.USBCAN_2A)
        {
            ControlCanNative.CanObject frame = new ControlCanNative.CanObject(0);
            frame.Id = id;
            frame.SendType = 1;
            frame.DataLength = 8;
            Array.Copy(data, frame.Data, 8);
            return ControlCanNative.Send(frame);
        }
        WrapperGodiagJ2534.PASSTHRU_MSG msg = new WrapperGodiagJ2534.PASSTHRU_MSG(4128);
        msg.ProtocolID = 5u;
        msg.DataSize = 12u;
        msg.Data[0] = (byte)(id >> 24);
        msg.Data[1] = (byte)(id >> 16);
        msg.Data[2] = (byte)(id >> 8);
        msg.Data[3] = (byte)id;
        Array.Copy(data, 0, msg.Data, 4, 8);
        uint count = 1u;
        return WrapperGodiagJ2534.WriteMessages(ChannelId, new WrapperGodiagJ2534.PASSTHRU_MSG[] { msg }, ref count, 100u) == 0u;
    }

    private static bool ReceiveCanFrame(out uint id, out byte[] data, int waitTime)
    {
        id = 0u;
        data = new byte[0];
        if (SelectedInterface == Interface.USBCAN_2A)
        {
            ControlCanNative.CanObject frame;
            if (!ControlCanNative.TryReceive(out frame, waitTime))
                return false;
            id = frame.Id;
            data = new byte[Math.Min((int)frame.DataLength, 8)];
            Array.Copy(frame.Data, data, data.Length);
            return true;
        }
        WrapperGodiagJ2534.PASSTHRU_MSG[] msgs;
        uint count = 1u;
        // Les trames émises reviennent en écho (RxStatus bit 0) et sont écartées.
        if (WrapperGodiagJ2534.ReadMessages(ChannelId, out msgs, ref count, (uint)waitTime) != 0u || count < 1u
            || msgs[0].DataSize < 4u || (msgs[0].RxStatus & 1u) != 0u)
            return false;
        id = (uint)(msgs[0].Data[0] << 24 | msgs[0].Data[1] << 16 | msgs[0].Data[2] << 8 | msgs[0].Data[3]);
        data = new byte[msgs[0].DataSize - 4u];
        Array.Copy(msgs[0].Data, 4, data, 0, data.Length);
        return true;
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
    public static int BaudRate = 38400;

    public static Reply[] Responses;
    public static uint MessageCount;
    public static uint LastError;
    public static uint ShortTimeoutMs = 1000u;

    /// <summary>
    /// Car Check trouvé par SaveDetectionResults : en USB ("92 76 16"), sur son port COM ("00 94")
    /// ou en USB COM ("92 16 16 26").
    /// </summary>
    public static bool IsSlowLink;
    public static bool IsKeepAlive;
    public static bool UseLongWait;

    /// <summary>
    /// Vrai quand un Car Check a répondu à la détection, ou quand Registration a écrit "YES" sous
    /// HKCU\Software\Bridelix\HKLM_Bridelix_MODE après une clé valide. Faux sinon : UsbEtape4
    /// ouvre alors Registration.
    /// </summary>
    public static bool IsLogging
    {
        get
        {
            if (IsSlowLink || UseLongWait)
                return true;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Bridelix"))
                    return key != null && Convert.ToString(key.GetValue("HKLM_Bridelix_MODE")) == "YES";
            }
            catch
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Ajoute au journal une ligne encadrée d'étoiles.
    /// </summary>
    public static void WriteBoxedLine(string text)
    {
        string border = new string('*', text.Length + 4);
        AppendLog(border + Environment.NewLine + "* " + text + " *" + Environment.NewLine + border, false);
    }
    #endregion

    #region Assistant de connexion
    /// <summary>
    /// Clé HKCU où l'adaptateur choisi est gardé par son nom (Interface_choisie), relue par
    /// ChoixTechno et Page_Choix_J2534_ELM.
    /// </summary>
    public static string InterfaceKeyPath = "Software\\ReproTeldeTro";

    /// <summary>
    /// Enregistre SelectedInterface par son nom; faux quand le registre refuse l'écriture.
    /// </summary>
    public static bool SaveInterfaceSetting()
    {
        try
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(InterfaceKeyPath))
                key.SetValue("Interface_choisie", SelectedInterface.ToString());
            return true;
        }
        catch (Exception excep_reg)
        {
            AppendLog(excep_reg.ToString(), true);
            return false;
        }
    }

    /// <summary>
    /// Ports série avant le branchement de l'adaptateur (UsbEtape0), puis après (UsbEtape1).
    /// </summary>
    public static string[] EarlierPortNames = new string[0];
    public static string[] CurrentPortNames = new string[0];

    /// <summary>
    /// Instant où UsbEtape1 a trouvé le port de l'adaptateur.
    /// </summary>
    public static long StartTicks;

    /// <summary>
    /// Etape du câble atteinte dans l'assistant (UsbEtape2, UsbEtape2MPMCOM).
    /// </summary>
    public static CableState WizardCableStep;
    #endregion
}
