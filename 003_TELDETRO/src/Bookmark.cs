/// <summary>
/// Une réponse lue sur l'interface : le texte de la trame et son instant en millisecondes depuis
/// l'ouverture ou la dernière purge du port (SerialCanReader). Les pages qui la nommaient k,
/// CANResponse, myDiag_cmd, EcuResponse ou Class_SerialPort_fct_return lisent ce type.
/// </summary>
public struct Bookmark
{
    public string title;
    public uint offset;

    public Bookmark(string title, uint offset)
    {
        this.title = title;
        this.offset = offset;
    }
}
