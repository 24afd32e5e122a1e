using System.Drawing;
using System.IO;

namespace OutdoorPlus
{
    /// <summary>
    /// Turns an embedded image into a component's 24x24 icon.
    /// </summary>
    internal static class IconHelper
    {
        public static Bitmap FromResource(byte[] resource)
        {
            using (var stream = new MemoryStream(resource))
            using (var image = Image.FromStream(stream))
                return new Bitmap(image, 24, 24);
        }
    }
}
