/*
 * Reads and writes typed values in one INI file through the Windows private-profile API. Each Get
 * overload reads the raw string through InnerIni.GetINI and then parses it, returning the caller's
 * default when the file is missing, the value is empty or parsing fails. Each Write overload turns
 * the value to text with ToString and stores it through InnerIni.WriteINI. Numbers use the current
 * culture both ways, so they round-trip only under the same culture.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Zenvitor.WatermarkRemover
{
    internal class Ini
    {
        /// <summary>
        /// Wraps the two kernel32 profile calls and turns any exception into an empty string or -1.
        /// </summary>
        private class InnerIni
        {
            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            static extern int GetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            static extern int WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpString, string lpFileName);

            /// <summary>
            /// Returns "" without calling the API when the file does not exist, so defaultValue
            /// is only used when the file exists but lacks the key.
            /// </summary>
            public static string GetINI(string section, string key, string defaultValue, string fileName)
            {
                if (File.Exists(fileName))
                {
                    try
                    {
                        StringBuilder buffer = null;
                        int returnSize = 0;
                        // The loop doubles before the first read, so the first buffer holds 2048
                        // characters.
                        int bufferSize = 1024;
                        do
                        {
                            bufferSize *= 2;
                            buffer = new StringBuilder(bufferSize);
                            returnSize = GetPrivateProfileString(section, key, defaultValue, buffer, buffer.Capacity, fileName);
                        } while (returnSize >= buffer.Capacity - 1);
                        return buffer.ToString();
                    }
                    catch { }
                }
                return "";
            }

            /// <summary>
            /// Returns the API's result widened to long, or -1 if the call throws.
            /// </summary>
            public static long WriteINI(string section, string key, string value, string fileName)
            {
                try
                {
                    return WritePrivateProfileString(section, key, value, fileName);
                }
                catch { }
                return -1;
            }
        }

        public string IniFilePath { get; private set; }

        public Ini(string iniFilePath)
        {
            IniFilePath = iniFilePath;
        }

        /// <summary>
        /// The value is trimmed, so a key holding only spaces yields the default.
        /// </summary>
        public string Get(string section, string keyName, string defaultValue)
        {
            string value = InnerIni.GetINI(section, keyName, defaultValue, IniFilePath).Trim();
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }
            return defaultValue;
        }

        public int Get(string section, string keyName, int defaultValue)
        {
            int value = 0;
            // int.TryParse allows surrounding spaces, so no Trim is needed; "abc" or a number too
            // large for int falls back to the default.
            if (int.TryParse(InnerIni.GetINI(section, keyName, defaultValue.ToString(), IniFilePath), out value))
            {
                return value;
            }
            return defaultValue;
        }

        public float Get(string section, string keyName, float defaultValue)
        {
            float value = 0f;
            if (float.TryParse(InnerIni.GetINI(section, keyName, defaultValue.ToString(), IniFilePath), out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Only "true" in any letter case gives true; any other non-empty text such as "yes" or "1"
        /// gives false.
        /// </summary>
        public bool Get(string section, string keyName, bool defaultValue)
        {
            string value = InnerIni.GetINI(section, keyName, defaultValue.ToString(), IniFilePath).ToLower().Trim();
            if (!string.IsNullOrEmpty(value))
            {
                return (value == "true");
            }
            return defaultValue;
        }

        public Color Get(string section, string keyName, Color defaultValue)
        {
            // An empty lpDefault makes a missing key come back as "", so the default is returned
            // without parsing.
            string colorText = InnerIni.GetINI(section, keyName, "", IniFilePath).Trim();
            if (string.IsNullOrEmpty(colorText)) return defaultValue;

            int colorValue = 0;
            // Colors are stored as a signed ARGB integer, so opaque red is written as -65536 and
            // read back through Color.FromArgb.
            if (int.TryParse(colorText, out colorValue))
            {
                return Color.FromArgb(colorValue);
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// The Write overloads ignore WriteINI's result, so a failed write is silent.
        /// </summary>
        public void Write(string section, string keyName, string strValue)
        {
            InnerIni.WriteINI(section, keyName, strValue, IniFilePath);
        }

        public void Write(string section, string keyName, bool boolValue)
        {
            InnerIni.WriteINI(section, keyName, boolValue.ToString(), IniFilePath);
        }

        public void Write(string section, string keyName, int intValue)
        {
            InnerIni.WriteINI(section, keyName, intValue.ToString(), IniFilePath);
        }

        public void Write(string section, string keyName, float floatValue)
        {
            InnerIni.WriteINI(section, keyName, floatValue.ToString(), IniFilePath);
        }

        public void Write(string section, string keyName, Color colValue)
        {
            // ToArgb keeps the alpha channel, which the Color Get overload restores.
            InnerIni.WriteINI(section, keyName, colValue.ToArgb().ToString(), IniFilePath);
        }
    }
}
