using System;
using System.IO;
using System.Threading;

namespace FileSystem
{
    public static class FileUtils
    {
        private const int RETRY_PERIOD_MS = 100;

        /// <summary>
        /// Deletes the file, retrying for up to timeout while it is locked. True when the file is
        /// gone (also when it did not exist); false instead of throwing.
        /// </summary>
        public static bool FileDeleteSafe(string path, TimeSpan timeout)
        {
            DateTime deadline = DateTime.UtcNow + timeout;
            while (true)
            {
                try
                {
                    if (File.Exists(path))
                        File.Delete(path);
                    return true;
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    if (DateTime.UtcNow >= deadline)
                        return false;
                    Thread.Sleep(RETRY_PERIOD_MS);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>True when an existing file cannot be opened exclusively (e.g. open in Excel).</summary>
        public static bool FileIsBeingUsed(FileInfo file)
        {
            if (!file.Exists)
                return false;
            try
            {
                using (file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
        }

        /// <summary>The file length in bytes; 0 for a missing file. Does not throw.</summary>
        public static long FileSize(string path)
        {
            try
            {
                FileInfo info = new FileInfo(path);
                return info.Exists ? info.Length : 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// True when the whole file is text that can travel verbatim as an XML value (see
        /// Utils.Arrays.IsTextArrayAndValidXmlValue), so every packet cut from it also is.
        /// </summary>
        public static bool IsTextfile(string path)
        {
            try
            {
                return Utils.Arrays.IsTextArrayAndValidXmlValue(File.ReadAllBytes(path));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Opens an existing file, or returns null on failure.</summary>
        public static FileStream TryOpenFile(string path, FileAccess access, FileShare share)
        {
            try
            {
                return new FileStream(path, FileMode.Open, access, share);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Opens an existing file, retrying for up to timeout while it is locked or not there
        /// yet. Throws the last error when the timeout passes.
        /// </summary>
        public static FileStream WaitAndOpenFile(string path, FileAccess access, FileShare share, TimeSpan timeout)
        {
            DateTime deadline = DateTime.UtcNow + timeout;
            while (true)
            {
                try
                {
                    return new FileStream(path, FileMode.Open, access, share);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    if (DateTime.UtcNow >= deadline)
                        throw;
                    Thread.Sleep(RETRY_PERIOD_MS);
                }
            }
        }
    }
}
