/*
 * Page that shows the installed BIOS details, lets the user pick a .cap image, reads that image's
 * details, and then flashes it. Each slow step runs on a BackgroundWorker. DoWork calls a BIOS
 * helper and stores the result in captured locals. RunWorkerCompleted then runs on the UI thread,
 * copies those results into controls and clears BusyIndicator_Update. The browse handler sets
 * IsSecurityUpdate from the image's SystemFlag, and the flash handler reads it to decide which
 * exit code counts as accepted and whether to shut down or reboot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Threading;
using System.Management;
using Xceed.Wpf.Toolkit;
using IxneVex.Model;

namespace IxneVex
{
    /// <summary>
    /// UpdatePage1.xaml 的互動邏輯
    /// </summary>
    public partial class UpdatePage1 : Page
    {
        /// <summary>
        /// True only when the last image read reported SystemFlag 6. It switches the flash result
        /// handling to exit code 6 and a shutdown, instead of exit code 0 and a reboot.
        /// </summary>
        private Boolean IsSecurityUpdate = false;
        public UpdatePage1()
        {
            InitializeComponent();
            // Blocks the UI thread for one second before the installed-BIOS query starts.
            Thread.Sleep(1000);
            initCurrentBIOSInfo();
        }

        /// <summary>
        /// 讀取目前已安裝BIOS
        /// </summary>
        private void initCurrentBIOSInfo()
        {
            BackgroundWorker bgWorker = new BackgroundWorker();
            BIOS.BIOSInfo info = new BIOS.BIOSInfo();
            // Both lambdas capture success and info. DoWork fills them on a worker thread, and
            // RunWorkerCompleted reads them on the UI thread after DoWork ends. If the read fails,
            // the labels keep their current content.
            Boolean success = false;

            bgWorker.DoWork += (o, ea) =>
            {
                success = BIOS.getCurrentBIOSInfo(ref info);
            };
            bgWorker.RunWorkerCompleted += (o, ea) =>
            {
                if (success)
                {
                    txt_Curr_ModelName.Content = info.ModelName;
                    txt_Curr_Version.Content = info.Version;
                    txt_Curr_ReleaseDate.Content = info.ReleaseDate;
                }
                // The busy indicator is cleared whether or not the read succeeded.
                BusyIndicator_Update.IsBusy = false;
            };

            BusyIndicator_Update.IsBusy = true;
            bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// 取得檔案
        /// </summary>
        public List<FileInfo> GetFiles(string path, params string[] extensions)
        {
            // Each extension is searched in turn, so a file that matches two listed extensions is
            // added twice. A missing directory makes GetFiles throw DirectoryNotFoundException.
            List<FileInfo> list = new List<FileInfo>();
            foreach (string ext in extensions)
            {
                // A "*.cap" pattern can also match longer extensions such as "x.caps" through
                // Windows short-name matching. The Where therefore keeps only exact,
                // case-insensitive extension matches.
                list.AddRange(new DirectoryInfo(path).GetFiles("*" + ext).Where(p => p.Extension.Equals(ext, StringComparison.CurrentCultureIgnoreCase)).ToArray());
            }
            return list;
        }

        private void bd_Browser_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //Delete File
            grid_File.Visibility = Visibility.Hidden;
            // The details and the flash button are hidden before the dialog opens. A cancelled
            // dialog therefore leaves nothing to flash until a new image is read successfully.
            btn_FlashBIOS.Visibility = Visibility.Hidden;
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "CAP File (*.CAP)|*.cap";
            bool? result = fileDialog.ShowDialog();

            List<FileInfo> fileInfo = new List<FileInfo>();
            // Leftover .cap files in Model.Common.strTempDirectory are removed even when the
            // dialog is cancelled. Attributes are reset first so read-only files can be deleted,
            // and each failed delete is swallowed so the remaining files are still tried.
            fileInfo = GetFiles(Model.Common.strTempDirectory, ".cap");
            foreach (FileInfo file in fileInfo)
            {
                try
                {
                    file.Attributes = FileAttributes.Normal;
                    File.Delete(file.FullName);
                }
                catch { }
            }

            // ShowDialog returns bool?, so a null or false result (cancelled) skips the read.
            if (result == true)
            {
                BIOS.BIOSInfo info = new BIOS.BIOSInfo();
                this.txt_Path.Text = fileDialog.FileName;
                BackgroundWorker bgWorker = new BackgroundWorker();
                // The path is copied into a local on the UI thread because the worker thread
                // cannot read txt_Path itself.
                string biosPath = this.txt_Path.Text;
                Boolean success = false ;
                bgWorker.DoWork += (o, ea) =>
                {
                    success = BIOS.getFilePEBiosInfo(biosPath, ref info);
                };

                bgWorker.RunWorkerCompleted += (o, ea) =>
                {
                    if (success)
                    {
                        grid_File.Visibility = Visibility.Visible;
                        this.txt_File_ModelName.Content = info.ModelName;
                        this.txt_File_Version.Content = info.Version;
                        this.txt_File_ReleaseDate.Content = info.ReleaseDate;

                        // SystemFlag 6 forces auto-reboot on and locks the checkbox. Any other
                        // value re-enables the checkbox but keeps whatever checked state it had.
                        if (info.SystemFlag == 6)
                        {
                            IsSecurityUpdate = true;
                            chk_AutoReboot.IsChecked = true;
                            chk_AutoReboot.IsEnabled = false;
                            this.txt_Message.Text = "Please click the Flash button to start the BIOS Flash operation.The flash action will be started after the system shutdown.";
                        }
                        else
                        {
                            IsSecurityUpdate = false;
                            chk_AutoReboot.IsEnabled = true;
                            this.txt_Message.Text = "Please click the Flash button to start the BIOS Flash operation.";
                        }
                        btn_FlashBIOS.Visibility = Visibility.Visible;
                    }

                    // On a failed read, the busy indicator is cleared while the details and the
                    // flash button stay hidden.
                    BusyIndicator_Update.IsBusy = false;
                };

                BusyIndicator_Update.IsBusy = true;
                bgWorker.RunWorkerAsync();

            }
        }

        private void bd_Browser_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover swaps three gradient colors to blue shades and bolds the label, and MouseLeave
            // restores the grays and the thin weight.
            btn_BrowserC1.Color = Color.FromArgb(0xFF, 0x06, 0x85, 0xcd);
            btn_BrowserC2.Color = Color.FromArgb(0xFF, 0x25, 0x5a, 0x87);
            btn_BrowserC3.Color = Color.FromArgb(0xFF, 0x52, 0x7b, 0x93);
            txt_Browser.FontWeight = FontWeights.Bold;
        }

        private void bd_Browser_MouseLeave(object sender, MouseEventArgs e)
        {
            btn_BrowserC1.Color = Color.FromArgb(0xff, 0x8d, 0x8d, 0x8d);
            btn_BrowserC2.Color = Color.FromArgb(0xff, 0x25, 0x24, 0x24);
            btn_BrowserC3.Color = Color.FromArgb(0xff, 0x4f, 0x4e, 0x4e);
            txt_Browser.FontWeight = FontWeights.Thin;
        }

        private void btn_FlashBIOS_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BackgroundWorker bgWorker = new BackgroundWorker();
            string path = this.txt_Path.Text;
            // If DoWork throws before assigning, 9999 remains, and the failure text shows it in
            // hex as "270f".
            uint lExitCode = 9999;
            bgWorker.DoWork += (o, ea) =>
            {
                lExitCode = BIOS.FlashBIOS(path);
            };

            bgWorker.RunWorkerCompleted += (o, ea) =>
            {
                this.btn_FlashBIOS.Visibility = Visibility.Hidden;
                // Exit code 0 gives success and 6 gives a deferred flash. Any other code shows its
                // hex value plus GetWinFlashReturnMessage, so code 31 becomes "Flash Fail! (1f)".
                BusyIndicator_Update.BusyContent = lExitCode == 0 ? "Flash Successfully!" :
                    lExitCode == 6 ? "Flash will be started after system shutdown."
                    : "Flash Fail! (" + Convert.ToString(lExitCode, 16) + ")\n" + BIOS.GetWinFlashReturnMessage(lExitCode);

                // In this branch only code 6 leads to the deferred message and the shutdown, and
                // every other code gets the failure text.
                if (IsSecurityUpdate)
                {
                    this.txt_Message.Text = lExitCode == 6
                                            ? "Flash will be started after system shutdown."
                                            : "Flash Fail! (" + Convert.ToString(lExitCode, 16) + ")\n" + BIOS.GetWinFlashReturnMessage(lExitCode);
                    BusyIndicator_Update.IsBusy = false;
                    // Sleep blocks the UI thread for 500 ms before any shutdown is launched.
                    Thread.Sleep(500);

                    if (lExitCode == 6)
                    {
                        // The shutdown.exe flags are -s to power off, -f to force-close
                        // applications, -t 0 for no delay, and -c for the shown comment.
                        if (chk_AutoReboot.IsChecked.Value)
                            Process.Start("ShutDown", "-s -f -t 0 -c \"Shutdown the system to complete the BIOS Flash action.\"");
                    }
                }
                else
                {
                    this.txt_Message.Text = lExitCode == 0 ? "Flash Successfully!\nPlease remember to reboot the system."
                                            : "Flash Fail! (" + Convert.ToString(lExitCode, 16) + ")\n" + BIOS.GetWinFlashReturnMessage(lExitCode);
                    BusyIndicator_Update.IsBusy = false;
                    Thread.Sleep(500);
                    // In the non-security path only code 0 can trigger the reboot, which uses -r
                    // in place of -s.
                    if (lExitCode == 0)
                    {
                        if (chk_AutoReboot.IsChecked.Value)
                            Process.Start("ShutDown", "-r -f -t 0 -c \"Reboot the system to complete the BIOS Flash action.\"");
                    }
                }
            };

            // The busy state and its message are set on the UI thread before the worker starts.
            // Sleep then blocks that thread for 500 ms, and the flash uses the path captured when
            // the button was clicked.
            BusyIndicator_Update.IsBusy = true;
            BusyIndicator_Update.BusyContent = "Checking and Flashing BIOS File...";
            Thread.Sleep(500);
            bgWorker.RunWorkerAsync();
        }

        private void btn_FlashBIOS_MouseEnter(object sender, MouseEventArgs e)
        {
            // Same hover styling as the browse button, applied to the flash button's gradient
            // colors and label.
            btn_FlashC1.Color = Color.FromArgb(0xFF, 0x06, 0x85, 0xcd);
            btn_FlashC2.Color = Color.FromArgb(0xFF, 0x25, 0x5a, 0x87);
            btn_FlashC3.Color = Color.FromArgb(0xFF, 0x52, 0x7b, 0x93);
            txt_FlashBIOS.FontWeight = FontWeights.Bold;
        }

        private void btn_FlashBIOS_MouseLeave(object sender, MouseEventArgs e)
        {
            btn_FlashC1.Color = Color.FromArgb(0xff, 0x8d, 0x8d, 0x8d);
            btn_FlashC2.Color = Color.FromArgb(0xff, 0x25, 0x24, 0x24);
            btn_FlashC3.Color = Color.FromArgb(0xff, 0x4f, 0x4e, 0x4e);
            txt_FlashBIOS.FontWeight = FontWeights.Thin;
        }
    }
}
