/// <summary>
/// Programme lié au type d'analyse et prix du véhicule choisi (Selection_Vehicule).
/// </summary>
public sealed class UserSelection
{
    public string data_program;
    public int data_price_step2;
}
