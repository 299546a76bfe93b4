/*
 * Thin wrappers over File that check whether a path exists and read a whole file into memory.
 */
using System.IO;

namespace CalabashTools
{
    public class FileIO
    {
        public static bool ExistFile(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// The file's bytes.
        /// </summary>
        public static byte[] Read(string path)
        {
            return File.ReadAllBytes(path);
        }
    }
}
