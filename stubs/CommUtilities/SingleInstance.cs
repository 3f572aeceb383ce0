// Stand-in for the maker's single-instance guard (Zenvitor.CommUtilities): a file lock in the user's data folder, which, unlike a named Mutex under Mono, other processes see.
using System;
using System.IO;

namespace Zenvitor.CommUtilities
{
    public static class SingleInstance
    {
        static FileStream lockFile;

        public static string LockFilePath { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenvitor", "WatermarkRemover", "instance.lock");

        public static bool CreateMutex()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LockFilePath));
                lockFile = new FileStream(LockFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                lockFile.Lock(0, 1);
                return true;
            }
            catch (IOException)
            {
                lockFile?.Dispose();
                lockFile = null;
                return false;
            }
        }

        public static void ReleaseMutex()
        {
            lockFile?.Dispose();
            lockFile = null;
        }
    }
}
