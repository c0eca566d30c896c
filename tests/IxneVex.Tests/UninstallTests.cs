using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace IxneVex.Tests
{
    public class UninstallTests
    {
        // Where Installer1's path lands under Mono: ProgramFilesX86 is empty and MONO_IOMAP=all maps the backslashes.
        const string InstallDir = "/BRIVERIA/BRIVERIA Update";

        [Fact]
        public void UninstallThroughInstallUtilStartsDetectDriver()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string mark = Path.Combine(baseDir, "DetectDriver.ran");
            Directory.CreateDirectory(InstallDir);
            File.Copy(Path.Combine(baseDir, "DetectDriver.exe"), Path.Combine(InstallDir, "DetectDriver.exe"), true);
            File.Delete(mark);

            var startInfo = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe /u UninstallAction.dll");
            startInfo.UseShellExecute = false;
            startInfo.WorkingDirectory = baseDir;
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process host = Process.Start(startInfo))
            {
                host.WaitForExit();
                Assert.Equal(0, host.ExitCode);
            }

            // Installer1 starts DetectDriver without waiting for it; the stand-in marks the host's working folder.
            for (int i = 0; i < 100 && !File.Exists(mark); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(mark));
        }
    }
}
