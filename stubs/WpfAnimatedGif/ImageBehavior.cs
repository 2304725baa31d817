// Stand-in for the WpfAnimatedGif package (not served): the one call the pages make.
// It shows the image unanimated (the first frame of a GIF).
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static void SetAnimatedSource(Image obj, ImageSource value)
        {
            obj.Source = value;
        }
    }
}
