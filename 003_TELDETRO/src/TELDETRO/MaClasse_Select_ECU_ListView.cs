/*
 * Pairs a display name with a bitmap image for one list entry.
 */
using System.Windows.Media.Imaging;

namespace TELDETRO
{
    class MaClasse_Select_ECU_ListView
    {
        public string Name { get; set; }
        public BitmapImage Img { get; set; }
    }
}
