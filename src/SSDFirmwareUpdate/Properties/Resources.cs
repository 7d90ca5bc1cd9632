/*
 * Exposes embedded resources as properties that read the whole stream again on each access, so
 * every call returns a fresh array or string.
 */
using System.IO;
using System.Text;

namespace SSDFirmwareUpdate.Properties
{
    /// <summary>
    /// The files under Resources/, embedded in the executable under their own names.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] grldr_mbr => Read("grldr.mbr");

        internal static byte[] grldr => Read("grldr");

        internal static byte[] iso => Read("realssd.iso");

        internal static string menu_lst => Encoding.UTF8.GetString(Read("menu.lst"));

        private static byte[] Read(string name)
        {
            // GetManifestResourceStream returns null for a name that is not embedded, and CopyTo
            // would then throw NullReferenceException.
            using (Stream resource = typeof(Resources).Assembly.GetManifestResourceStream(name))
            using (MemoryStream bytes = new MemoryStream())
            {
                resource.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}
