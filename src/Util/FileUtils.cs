/*
 * Static wrappers over System.IO that check for, read and write whole text files.
 */
using System.IO;
using UnityEngine;

namespace Util
{
    static internal class FileUtils
    {
        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public static string ReadFileContent(string path)
        {
            return File.ReadAllText(path);
        }

        public static void WriteFileContent(string path, string content)
        {
            // This constructor creates the file or overwrites an existing one, writing UTF-8.
            StreamWriter streamWriter = new StreamWriter(path);
            streamWriter.Write(content);
            streamWriter.Close();
        }
    }
}
