using System.IO;

namespace OutdoorPlus.Properties
{
    /// <summary>
    /// The plug-in's embedded images (Resources/*.png). The art is missing: both are blank placeholders.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] simulationsettings => Read("simulationsettings.png");
        internal static byte[] timingparameters => Read("timingparameters.png");

        private static byte[] Read(string file)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("OutdoorPlus.Resources." + file))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
