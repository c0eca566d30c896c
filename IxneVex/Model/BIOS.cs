using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using DbgLib;

namespace IxneVex.Model
{
    internal class BIOS
    {
        /// <summary>
        /// A BIOS as the board or a capsule reports it. CheckStatus is the exit code of the check.
        /// </summary>
        public struct BIOSInfo
        {
            public string ModelName;
            public string Version;
            public string ReleaseDate;
            public int SystemFlag;
            public uint CheckStatus;
        }

        /// <summary>
        /// Runs the driver installer that UnPackFilesToTemp left in the temporary folder and waits for
        /// it. Errors are logged and not rethrown.
        /// </summary>
        public static void InitSetupDriver()
        {
            try
            {
                string strOutput;
                uint lExitCode = RunTool(Common.strInstDrv, string.Empty, out strOutput);
                AswmEntDebug.WriteLine("InitSetupDriver:: InstDrv exit code " + lExitCode, DebugSource.BIOSFlash);
            }
            catch (Exception ex)
            {
                AswmEntDebug.WriteLine(ex.StackTrace.ToString(), DebugSource.BIOSFlash);
            }
        }

        /// <summary>
        /// The running board's BIOS through WMI. Returns false when the query fails.
        /// </summary>
        public static bool getCurrentBIOSInfo(ref BIOSInfo info)
        {
            try
            {
                info.ModelName = Common.ModelName_TypeII_BaseBoardProductName;
                using (ManagementObjectSearcher bios = new ManagementObjectSearcher("SELECT SMBIOSBIOSVersion, ReleaseDate FROM Win32_BIOS"))
                using (ManagementObjectCollection results = bios.Get())
                {
                    foreach (ManagementObject mo in results)
                    {
                        info.Version = Convert.ToString(mo["SMBIOSBIOSVersion"]);
                        info.ReleaseDate = ManagementDateTimeConverter.ToDateTime(Convert.ToString(mo["ReleaseDate"])).ToString("MM/dd/yyyy");
                        mo.Dispose();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                AswmEntDebug.WriteLine(ex.StackTrace.ToString(), DebugSource.BIOSFlash);
                return false;
            }
        }

        /// <summary>
        /// Copies the capsule into the temporary folder and checks the copy with ServerMBUpdater. The
        /// fields come from what the tool prints, CheckStatus from its exit code. Returns false only
        /// when the check could not be run.
        /// </summary>
        public static bool getBiosInfoServerMBUpdater(string path, ref BIOSInfo info)
        {
            try
            {
                string strCopy = Common.strTempDirectory + @"\" + Path.GetFileName(path);
                File.Copy(path, strCopy, true);

                string strOutput;
                info.CheckStatus = RunTool(Common.strServerMBUpdaterExe, "-check \"" + strCopy + "\"", out strOutput);
                foreach (string line in strOutput.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] pair = line.Split(new[] { '=' }, 2);
                    if (pair.Length < 2)
                        continue;
                    switch (pair[0])
                    {
                        case "ModelName": info.ModelName = pair[1]; break;
                        case "Version": info.Version = pair[1]; break;
                        case "ReleaseDate": info.ReleaseDate = pair[1]; break;
                        case "SystemFlag": info.SystemFlag = Convert.ToInt32(pair[1]); break;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                AswmEntDebug.WriteLine(ex.StackTrace.ToString(), DebugSource.BIOSFlash);
                return false;
            }
        }

        /// <summary>
        /// Flashes the capsule with ServerMBUpdater and returns its exit code, or 9999 when the tool
        /// could not be run.
        /// </summary>
        public static uint BIOSFlash_ServerMBUpdater(string path)
        {
            try
            {
                string strOutput;
                return RunTool(Common.strServerMBUpdaterExe, "-flash \"" + path + "\"", out strOutput);
            }
            catch (Exception ex)
            {
                AswmEntDebug.WriteLine(ex.StackTrace.ToString(), DebugSource.BIOSFlash);
                return 9999;
            }
        }

        /// <summary>
        /// The message for an exit code of ServerMBUpdater.
        /// </summary>
        public static string GetWinFlashReturnMessage(uint code)
        {
            switch (code)
            {
                case 0: return "The operation completed successfully.";
                case 1: return "The BIOS file was not found.";
                case 2: return "The BIOS file is not a valid capsule.";
                case 3: return "Invalid parameters.";
                default: return "Unknown error.";
            }
        }

        /// <summary>
        /// Writes, beside romPath, a BIOS file that carries the logo at logoPath, and sets savePath to
        /// it. savePath is left as it was when ChangeLogo.exe fails.
        /// </summary>
        public static void ChangeLogo(string romPath, string logoPath, ref string savePath)
        {
            try
            {
                string strNewRom = Path.Combine(Path.GetDirectoryName(romPath), Path.GetFileNameWithoutExtension(romPath) + "_NewLogo" + Path.GetExtension(romPath));
                string strOutput;
                uint lExitCode = RunTool(Common.strChangeLogo, "\"" + romPath + "\" \"" + logoPath + "\" \"" + strNewRom + "\"", out strOutput);
                AswmEntDebug.WriteLine("ChangeLogo:: exit code " + lExitCode, DebugSource.BIOSFlash);
                if (lExitCode == 0)
                    savePath = strNewRom;
            }
            catch (Exception ex)
            {
                AswmEntDebug.WriteLine(ex.StackTrace.ToString(), DebugSource.BIOSFlash);
            }
        }

        /// <summary>
        /// Runs a tool from the temporary folder, waits for it and returns its exit code.
        /// </summary>
        private static uint RunTool(string strExe, string strArguments, out string strOutput)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(strExe, strArguments);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.WorkingDirectory = Common.strTempDirectory;
            using (Process process = Process.Start(startInfo))
            {
                strOutput = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (uint)process.ExitCode;
            }
        }
    }
}
