// Stand-in for the maker's common library Zenvitor.CommUtilities (not available): Utils, only the members the program calls.
using System;
using System.IO;
using System.Text;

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

        public static string MD5(string text, int len)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")))
                    sb.Append(b.ToString("x2"));
                return sb.ToString().Substring(0, Math.Min(len, sb.Length));
            }
        }
    }
}

