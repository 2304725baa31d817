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
        if (ReferenceEquals(resourceMan, null))
        {
            resourceMan = new ResourceManager(k.gi(618837788), typeof(AppResources).Assembly);
        }

        return resourceMan;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo p_Culture)
    {
        resourceCulture = p_Culture;
    }

    internal static Bitmap GetImage()
    {
        return (Bitmap)GetResourceManager().GetObject(k.gi(618837875), resourceCulture);
    }

    private static ResourceManager	resourceMan;
    private static CultureInfo	resourceCulture;
}
