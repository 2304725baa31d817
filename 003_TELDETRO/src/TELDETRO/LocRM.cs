using System.Resources;

namespace TELDETRO
{
    public sealed partial class Page_Accueil
    {
        /// <summary>
        /// Textes, adresses, clés de registre et requêtes de Page_Accueil (Resources/LocTran.resx).
        /// </summary>
        static readonly ResourceManager LocRM = new ResourceManager("TELDETRO.Resources.LocTran", typeof(Page_Accueil).Assembly);
    }
}
