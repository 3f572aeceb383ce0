// Stand-in for the maker's common library Zenvitor.CommUtilities (not available): Utils, only the members the program calls.
using System.IO;

namespace Zenvitor.CommUtilities
{
    public static class Utils
    {
        public static void CreateDirectory(string path, string x = "")
        {
            try
            {
                if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                    Directory.CreateDirectory(path);
            }
            catch { }
        }
    }
}

