using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Autodesk.Revit.UI;

namespace PlateDraw_Pxml
{
    public partial class Util
    {
        public UIApplication application;
        public Autodesk.Revit.DB.View view;

        /// <summary>
        /// The add-in's folder: MainApplication.applicationFolder once the add-in has started,
        /// else the folder of this assembly.
        /// </summary>
        static string getAddinFolder()
        {
            if (MainApplication.applicationFolder != null) return MainApplication.applicationFolder;
            return Path.GetDirectoryName(typeof(Util).Assembly.Location);
        }

        /// <summary>
        /// Reads key in section of the settings file file + ".ini" in the add-in's folder. Section
        /// and key ignore case; a missing file, section or key gives defaultValue.
        /// </summary>
        public static string GetProfileString(string file, string section, string key, string defaultValue)
        {
            if (file.endsWithI(".ini")) file = file.Substring(0, file.Length - 4);
            string path = Path.Combine(getAddinFolder(), file + ".ini");
            if (!File.Exists(path)) return defaultValue;
            bool inSection = false;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("["))
                {
                    int end = line.IndexOf(']');
                    inSection = end > 0 && line.Substring(1, end - 1).Trim().equalI(section);
                    continue;
                }
                if (!inSection || line.StartsWith(";")) continue;
                int pos = line.IndexOf('=');
                if (pos > 0 && line.Substring(0, pos).Trim().equalI(key))
                    return line.Substring(pos + 1).Trim();
            }
            return defaultValue;
        }

        public static int GetProfileInteger(string file, string section, string key, int defaultValue)
        {
            string value = GetProfileString(file, section, key, null);
            return value == null ? defaultValue : value.ToInt32();
        }

        public static double GetProfileDouble(string file, string section, string key, double defaultValue)
        {
            string value = GetProfileString(file, section, key, null);
            return value == null ? defaultValue : value.ToDouble();
        }

        /// <summary>
        /// The add-in's folder, level folders up, with subFolder appended, ending in a path separator.
        /// </summary>
        public static string GetProgDir(string subFolder, int level)
        {
            string folder = getAddinFolder();
            for (int i = 0; i < level; i++) folder = Path.GetDirectoryName(folder);
            folder = Path.Combine(folder, subFolder);
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString())) folder += Path.DirectorySeparatorChar;
            return folder;
        }

        /// <summary>
        /// Encrypts src into dst (which may be src): a 4-byte header holds key (little endian), then
        /// every byte of the file is xor-ed with the key stream of cryptStream.
        /// </summary>
        public static void EncryptFile(string src, string dst, uint key)
        {
            byte[] data = File.ReadAllBytes(src);
            byte[] result = new byte[data.Length + 4];
            BitConverter.GetBytes(key).CopyTo(result, 0);
            cryptStream(data, 0, result, 4, data.Length, key);
            File.WriteAllBytes(dst, result);
        }

        /// <summary>Decrypts a file written by EncryptFile into dst (which may be src).</summary>
        public static void DecryptFile(string src, string dst)
        {
            byte[] data = File.ReadAllBytes(src);
            uint key = BitConverter.ToUInt32(data, 0);
            byte[] result = new byte[data.Length - 4];
            cryptStream(data, 4, result, 0, result.Length, key);
            File.WriteAllBytes(dst, result);
        }

        /// <summary>
        /// Key stream: state = state * 1664525 + 1013904223 (starting from key), each byte xor-ed with
        /// the top byte of the new state.
        /// </summary>
        static void cryptStream(byte[] src, int srcOffset, byte[] dst, int dstOffset, int length, uint key)
        {
            uint state = key;
            for (int i = 0; i < length; i++)
            {
                state = unchecked(state * 1664525u + 1013904223u);
                dst[dstOffset + i] = (byte)(src[srcOffset + i] ^ (byte)(state >> 24));
            }
        }

        public static byte[] Maak_MK_Bin(string mk, string pg)
        {
            return Common.getEnviromentBin(pg, mk);
        }

        /// <summary>Stops in an attached debugger; does nothing else.</summary>
        public static void breakPoint(string message)
        {
            if (Debugger.IsAttached) Debugger.Break();
        }

        public static void breakPoint(Exception e)
        {
            if (Debugger.IsAttached) Debugger.Break();
        }

        public static List<string> splitString(string text, string separators)
        {
            return new List<string>(text.Split(separators.ToCharArray()));
        }
    }
}
