/*
 * Deploys bundled tools into a temp folder under the user's temp path and reads the motherboard
 * product name through WMI. UnPackFilesToTemp first clears the folder with DeleteToolAndLibFile.
 * It then writes two embedded resources into the folder and calls UnCompressWinFlashZipToTemp,
 * which expands the written zip into the same folder. The other path fields name files inside that
 * folder. GetZipCompressSize reuses the folder for a scratch archive. Failures are logged through
 * AswmEntDebug and swallowed, not rethrown.
 */
using Ionic.Zip;
using Ionic.Zlib;
using System;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows;
using System.Diagnostics;
using System.Security.Principal;
using IxneVex.Properties;
using System.Threading;
using DbgLib;

namespace IxneVex.Model
{
    /// <summary>
    /// All members are static, and every path is built from strTempDirectory, so changing that
    /// field moves every file used here.
    /// </summary>
    internal class Common
    {
        #region Paths

        /// <summary>
        /// 暫存的資料夾位置
        /// </summary>
        public static string strTempDirectory = System.IO.Path.GetTempPath() + @"BRIVERIA\Software\IxneVex";

        /// <summary>
        /// zip工具放到暫存資料夾
        /// </summary>
        private static string strServerMBUpdater = strTempDirectory + @"\ServerMBUpdater.zip";
        /// <summary>
        /// Written straight from an embedded resource by UnPackFilesToTemp rather than extracted
        /// from the zip.
        /// </summary>
        public static string strChangeLogo = strTempDirectory + @"\ChangeLogo.exe";

        /// <summary>
        /// Win8Driver Path
        /// </summary>
        public static string strInstDrv = strTempDirectory + @"\InstDrv.exe";

        /// <summary>
        /// WinFlashExe Path
        /// </summary>
        public static string strWinFlashExe = strTempDirectory + @"\WinFlash.exe";

        public static string strServerMBUpdaterExe = strTempDirectory + @"\ServerMBUpdater.exe";

        public static string strAsIODll = strTempDirectory + @"\AsIO.dll";
        public static string strPEDll = strTempDirectory + @"\PEFile.dll";
        /// <summary>
        /// Scratch archive that each GetZipCompressSize call overwrites.
        /// </summary>
        public static string strTempZipLogo = strTempDirectory + @"\logo.zip";

        #endregion

        /// <summary>
        /// Returns true once every zip entry has been written, or false after logging any
        /// exception. A missing zip first triggers a full UnPackFilesToTemp.
        /// </summary>
        private static bool UnCompressWinFlashZipToTemp()
        {
            if (!File.Exists(strServerMBUpdater))
            {
                AswmEntDebug.WriteLine("UnCompressWinFlashZipToTemp:: Not found the WinFlash zip ", DebugSource.ClinetAgent);
                AswmEntDebug.WriteLine("UnCompressWinFlashZipToTemp:: UnPackFilesToTemp again!!!!", DebugSource.ClinetAgent);
                UnPackFilesToTemp();
            }

            try
            {
                using (ZipInputStream s = new ZipInputStream(File.OpenRead(strServerMBUpdater)))
                {

                    DirectoryInfo dirTempDirectory = new DirectoryInfo(strTempDirectory);
                    if (!dirTempDirectory.Exists)
                        dirTempDirectory.Create();

                    ZipEntry theEntry;
                    // Entries are written flat as folder + "\\" + FileName, and FileMode.Create
                    // replaces any existing file of that name.
                    while ((theEntry = s.GetNextEntry()) != null)
                    {

                        int size = 2048;
                        byte[] data = new byte[2048];

                        using (FileStream streamWriter = new FileStream(dirTempDirectory.FullName + "\\" + theEntry.FileName, FileMode.Create))
                        {
                            // Copies the current entry in 2048-byte chunks until Read returns 0 at
                            // the entry's end. For example, a 5000-byte entry is copied as 2048 +
                            // 2048 + 904 bytes.
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                    streamWriter.Write(data, 0, size);
                                else
                                break;
                            }
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {

                AswmEntDebug.WriteLine(ex.StackTrace.ToString(), DebugSource.ClinetAgent);
                return false;
            }

        }

        /// <summary>
        /// Use zip to get file's Size
        /// </summary>
        public static int GetZipCompressSize(string path)
        {
            // The result is the size of the compressed archive, including zip headers, not the
            // size of the original file. Level1 favours speed over ratio.
            ZipFile zipFile = new ZipFile();
            zipFile.CompressionLevel = CompressionLevel.Level1;
            zipFile.AddFile(path);
            zipFile.Save(strTempZipLogo);
            zipFile.Dispose();
            FileInfo fileInfo = new FileInfo(strTempZipLogo);
            // Dividing by 2^10 converts bytes to kilobytes, and the cast truncates. For example, a
            // 3000-byte archive gives 2.
            return (int)(fileInfo.Length / Math.Pow(2, 10));
        }
        public static void UnPackFilesToTemp()
        {
            try
            {
                // An existing folder is removed and recreated so that stale files never mix with
                // the fresh copies.
                if (!Directory.Exists(strTempDirectory))
                {
                    Directory.CreateDirectory(strTempDirectory);
                }
                else
                {
                    DeleteToolAndLibFile();
                    Directory.CreateDirectory(strTempDirectory);
                }             

                // Both resources must be on disk before UnCompressWinFlashZipToTemp runs, because
                // it reads the zip from this path.
                File.WriteAllBytes(strServerMBUpdater, IxneVex.Properties.Resources.ServerMBUpdater);
                File.WriteAllBytes(strChangeLogo, Resources.ChangeLogo);
                System.Threading.Thread.Sleep(800);
                UnCompressWinFlashZipToTemp();
            }
            catch (Exception ex)
            {
                AswmEntDebug.WriteLine(ex.StackTrace.ToString(), DebugSource.ClinetAgent);
            }
        }

        /// <summary>
        /// Deletes only the folder's top-level files and then the folder itself.
        /// DirectoryInfo.Delete without recursion throws if subfolders remain, and that exception
        /// is logged and ignored here.
        /// </summary>
        public static void DeleteToolAndLibFile()
        {
            try
            {
                if (Directory.Exists(strTempDirectory))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(strTempDirectory);
                    foreach (FileInfo file in dirInfo.GetFiles())
                    {
                        file.Delete();
                    }
                    dirInfo.Delete();
                }

            }
            catch (Exception ex)
            {
                AswmEntDebug.WriteLine(ex.StackTrace.ToString(), DebugSource.ClinetAgent);
            }
        }

        /// <summary>
        /// Reads the Product column of Win32_BaseBoard. If several rows come back, the last one
        /// wins. It yields an empty string when there are no rows or the query fails.
        /// </summary>
        public static string ModelName_TypeII_BaseBoardProductName
        {
            get
            {
                string strBaseBoardProductName = string.Empty;

                ManagementObjectSearcher bios = null;
                ManagementObjectCollection results = null;

                try
                {
                    bios = new ManagementObjectSearcher("SELECT Product FROM Win32_BaseBoard");

                    results = bios.Get();
                    foreach (ManagementObject mo in results)
                    {
                        strBaseBoardProductName = Convert.ToString(mo["Product"]);
                        // Each result object is disposed right after use, and the finally block
                        // releases the collection and the searcher on every path.
                        mo.Dispose();
                    }


                }
                catch (Exception ex)
                {
                    AswmEntDebug.WriteLine(ex.StackTrace.ToString(), DebugSource.ClinetAgent);

                    strBaseBoardProductName = string.Empty;
                }
                finally
                {
                    if (results != null)
                        results.Dispose();
                    if (bios != null)
                        bios.Dispose();
                }
                return strBaseBoardProductName;
            }
        }

    }
}
