/// <summary>
/// Type d'analyse et véhicule choisis; Page_Accueil en crée un neuf à chaque passage.
/// </summary>
public sealed class VehicleSelection
{
    /// <summary>
    /// Type d'analyse (Page_Accueil).
    /// </summary>
    public string name;
    /// <summary>
    /// Carburant, qui est aussi le nom de la table des niveaux calculateurs (Selection_Vehicle_Step2).
    /// </summary>
    public string FuelAlias;
    /// <summary>
    /// Modèle (ModeleVehicule de DetailPromo, ShortDescrModel des tables véhicule).
    /// </summary>
    public string Alias;
    public string ImageFile;
    public string CarYear;
    public string CarModelGroup;
    public string CarModel;
}
