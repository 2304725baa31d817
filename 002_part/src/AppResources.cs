using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0"), DebuggerNonUserCode]
internal sealed class AppResources
{
    internal AppResources()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        bool	flag	= ReferenceEquals(resourceMan, null);
        if (flag)
        {
            ResourceManager	resourceManager	= new ResourceManager(k.gi(618837788), typeof(AppResources).Assembly);
            resourceMan = resourceManager;
        }

        ResourceManager	result	= resourceMan;
        return result;
    }

    internal static CultureInfo GetResourceCulture()
    {
        CultureInfo	result	= resourceCulture;
        return result;
    }

    internal static void SetResourceCulture(CultureInfo p_Culture)
    {
        resourceCulture = p_Culture;
    }

    internal static Bitmap GetImage()
    {
        object	@object	= GetResourceManager().GetObject(k.gi(618837875), resourceCulture);
        return (Bitmap)@object;
    }

    private static ResourceManager	resourceMan;
    private static CultureInfo	resourceCulture;
}
