/// <summary>
/// Une réponse lue sur l'interface : le texte de la trame et son instant en millisecondes depuis
/// l'ouverture ou la dernière purge du port (SerialCanReader). Les pages qui la nommaient k,
/// CANResponse, myDiag_cmd, EcuResponse ou Class_SerialPort_fct_return lisent ce type.
/// </summary>
public struct Reply
{
    public string text;
    public uint offset;

    public Reply(string text, uint offset)
    {
        this.text = text;
        this.offset = offset;
    }
}
