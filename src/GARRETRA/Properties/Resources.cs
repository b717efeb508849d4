using System.Drawing;
using System.IO;
using System.Reflection;

namespace GARRETRA.Properties
{
    /// <summary>
    /// The program's embedded files: the activation certificate (public part only), the PKCS#12
    /// that signs envelope files, and the art. The art is missing from the sources, so every
    /// bitmap is the same blank placeholder and AppIcon is a blank icon.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The manifest name is the default namespace plus the file name. A name that is not
        /// embedded gives a null stream, so ReadAll, Blank and AppIcon then throw.
        /// </summary>
        private static Stream Open(string name)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("GARRETRA.Properties." + name);
        }

        private static byte[] ReadAll(string name)
        {
            using (Stream stream = Open(name))
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        private static Bitmap Blank()
        {
            using (Stream stream = Open("Blank.png"))
                return new Bitmap(stream);
        }

        /// <summary>DER certificate whose public key checks activation signatures.</summary>
        public static byte[] GetFirstBinary() => ReadAll("Activation.der");

        /// <summary>PKCS#12 that signs and checks envelope files.</summary>
        public static byte[] GetSecondBinary() => ReadAll("Envelope.p12");

        /// <summary>
        /// Every call builds a new Bitmap from the same resource, so the caller owns each one and
        /// must dispose it.
        /// </summary>
        public static Bitmap GetFirstBitmap() => Blank();
        public static Bitmap GetSecondBitmap() => Blank();
        public static Bitmap GetThirdBitmap() => Blank();
        public static Bitmap GetFourthBitmap() => Blank();
        public static Bitmap GetFifthBitmap() => Blank();
        public static Bitmap GetSixthBitmap() => Blank();
        public static Bitmap GetSeventhBitmap() => Blank();
        public static Bitmap GetEighthBitmap() => Blank();
        public static Bitmap GetNinthBitmap() => Blank();
        public static Bitmap GetTenthBitmap() => Blank();

        /// <summary>
        /// Each get opens the resource again and returns a new Icon, so repeated reads do not share
        /// one object.
        /// </summary>
        public static Icon AppIcon
        {
            get
            {
                using (Stream stream = Open("AppIcon.ico"))
                    return new Icon(stream);
            }
        }
    }
}
