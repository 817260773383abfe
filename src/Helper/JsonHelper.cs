/*
 * Reads and writes whole text files as UTF-8; writing replaces any existing content, and
 * Encoding.UTF8 adds a byte-order mark.
 */
using System.IO;
using System.Text;

namespace HandyTool.Helper
{
    public static class JsonHelper
    {
        public static string ReadFile(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }

        public static void WriteFile(string path, string content)
        {
            File.WriteAllText(path, content, Encoding.UTF8);
        }
    }
}
