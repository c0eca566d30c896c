/*
 * Shows the installed BIOS details, lets the user pick a .cap file, checks it and flashes it. Each
 * slow step runs on a BackgroundWorker while BusyIndicator_Update is busy, and its completion
 * handler updates the controls on the UI thread. The flash button becomes visible only after a
 * file passes the check in bd_Browser_MouseDown, and btn_FlashBIOS_MouseDown then flashes whatever
 * path txt_Path holds. IsSecurityUpdate is set during the file check and read during the flash,
 * where it decides which exit codes count as success and whether the machine shuts down or
 * reboots.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using static IxneVex.Model.BIOS;
using static IxneVex.Model.Common;

namespace IxneVex
{
    /// <summary>
    /// UpdatePage1.xaml 的互動邏輯
    /// </summary>
    public partial class UpdatePage1 : Page
    {
        /// <summary>
        /// True while the loaded file reported SystemFlag 6; it makes the flash accept exit code 6
        /// as success and shut down instead of reboot.
        /// </summary>
        private bool IsSecurityUpdate;

        public UpdatePage1()
        {
            InitializeComponent();
            // Blocks the constructing thread for one second before the BIOS query starts.
            System.Threading.Thread.Sleep(1000);
            initCurrentBIOSInfo();
        }

        /// <summary>
        /// Clears the current-BIOS labels and hides the auto-reboot box, then fills them from
        /// getCurrentBIOSInfo on a worker; if the query fails, the labels stay blank and the box
        /// stays hidden.
        /// </summary>
        private void initCurrentBIOSInfo()
        {
            var biosInfo = new BIOSInfo();
            var bw = new System.ComponentModel.BackgroundWorker();
            var success = false;

            txt_Curr_ModelName.Content = "";
            txt_Curr_Version.Content = "";
            txt_Curr_ReleaseDate.Content = "";
            chk_AutoReboot.Visibility = Visibility.Hidden;

            bw.DoWork += (
                (object o, System.ComponentModel.DoWorkEventArgs ea) =>
                {
                    // biosInfo and success are captured locals, so the completion handler reads
                    // the values this worker thread wrote.
                    success = getCurrentBIOSInfo(ref biosInfo);
                }
            );

            bw.RunWorkerCompleted += (
                    (object o, System.ComponentModel.RunWorkerCompletedEventArgs ea) =>
                    {
                        if (success == true)
                        {
                            txt_Curr_ModelName.Content = biosInfo.ModelName;
                            txt_Curr_Version.Content = biosInfo.Version;
                            txt_Curr_ReleaseDate.Content = biosInfo.ReleaseDate;
                            // The auto-reboot choice is offered only when the running system's
                            // SystemFlag is not 6.
                            chk_AutoReboot.Visibility = (biosInfo.SystemFlag == 6) ? Visibility.Hidden : Visibility.Visible;
                        }
                        // Runs on success and on failure, and also when DoWork throws, because
                        // BackgroundWorker still raises RunWorkerCompleted then.
                        BusyIndicator_Update.IsBusy = false;
                    }
            );

            BusyIndicator_Update.IsBusy = true;
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Lists files in path for each extension, so a repeated extension lists its files twice
        /// and no extensions gives an empty list; a missing directory throws from
        /// DirectoryInfo.GetFiles.
        /// </summary>
        public List<FileInfo> GetFiles(string path, params string[] extensions)
        {
            var list = new List<FileInfo>();

            foreach (string ext in extensions)
            {
                // The wildcard alone can match longer extensions (".cap" pattern also hitting
                // ".capx"), so the exact, case-insensitive extension check keeps only true
                // matches.
                list.AddRange((new DirectoryInfo(path)).GetFiles("*" + ext).Where(p => p.Extension.Equals(ext, StringComparison.CurrentCultureIgnoreCase)).ToArray());
            }

            return list;
        }

        private void bd_Browser_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hiding the details and the flash button first means a cancelled dialog leaves
            // nothing ready to flash.
            grid_File.Visibility = Visibility.Collapsed;
            btn_FlashBIOS.Visibility = Visibility.Collapsed;

            OpenFileDialog op = new OpenFileDialog();
            op.Filter = "CAP File (*.CAP)|*.cap";
            bool? result = op.ShowDialog();

            //Clean TempFolder before checked
            foreach (var file in GetFiles(strTempDirectory, ".cap"))
            {
                try
                {
                    file.Attributes = FileAttributes.Normal;
                    File.Delete(file.FullName);
                }
                catch
                {

                }
            }

            if (result == true)
            {
                txt_Path.Text = op.FileName;

                var bw = new System.ComponentModel.BackgroundWorker();
                var success = false;
                var info = new BIOSInfo();
                // The path is copied out of the text box because the worker thread cannot read WPF
                // controls.
                var biosPath = txt_Path.Text;

                bw.DoWork += (
                    (object o, System.ComponentModel.DoWorkEventArgs ea) =>
                    {
                        success = getBiosInfoServerMBUpdater(biosPath, ref info);
                    }
                );

                bw.RunWorkerCompleted += (
                        (object o, System.ComponentModel.RunWorkerCompletedEventArgs ea) =>
                        {
                            // Check status 0 or 6 with a successful read accepts the file;
                            // anything else falls to the failure branch, which never shows the
                            // flash button.
                            if ((success && info.CheckStatus == 0) || (success && info.CheckStatus == 6))
                            {
                                grid_File.Visibility = Visibility.Visible;
                                txt_File_ModelName.Content = info.ModelName;
                                txt_File_Version.Content = info.Version;
                                txt_File_ReleaseDate.Content = info.ReleaseDate;

                                if (info.SystemFlag == 6 )
                                {
                                    // A security update forces the auto option on and hides it, so
                                    // a successful flash always ends in a shutdown.
                                    this.IsSecurityUpdate = true;
                                    this.chk_AutoReboot.IsChecked = true;
                                    this.chk_AutoReboot.IsEnabled = false;
                                    this.chk_AutoReboot.Visibility = Visibility.Hidden;
                                    txt_Message.Text = "Please click the Flash button to start the BIOS Flash operation.\n";
                                    txt_Message.Inlines.Add(new Run("The flash action will be started after the system shutdown.") { Foreground = new SolidColorBrush(Colors.Red), FontSize = 14, FontWeight = FontWeights.Bold });
                                }
                                else
                                {
                                    // A file loaded earlier with SystemFlag 6 left the auto option
                                    // forced on and hidden; a normal file gives the choice back.
                                    if (this.IsSecurityUpdate)
                                    {
                                        this.IsSecurityUpdate = false;
                                        this.chk_AutoReboot.IsChecked = false;
                                        this.chk_AutoReboot.Visibility = Visibility.Visible;
                                    }
                                    chk_AutoReboot.IsEnabled = true;
                                    txt_Message.Text = "Please click the Flash button to start the BIOS Flash operation.";
                                }

                                this.btn_FlashBIOS.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                // Details are still shown for a rejected file, and the status is
                                // printed in hex, so status 26 reads "(1a)" followed by its
                                // message.
                                grid_File.Visibility = Visibility.Visible;
                                txt_File_ModelName.Content = info.ModelName;
                                txt_File_Version.Content = info.Version;
                                txt_File_ReleaseDate.Content = info.ReleaseDate;
                                chk_AutoReboot.IsChecked = false;
                                chk_AutoReboot.IsEnabled = false;
                                txt_Message.Text = "Load BIOS File Fail! (" + Convert.ToString(info.CheckStatus, 16) + ")\n" + GetWinFlashReturnMessage(info.CheckStatus);
                            }

                            BusyIndicator_Update.IsBusy = false;
                        }
                );

                BusyIndicator_Update.IsBusy = true;
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Hover highlight: brighter blue gradient stops and bold text; MouseLeave restores the
        /// grey set.
        /// </summary>
        private void bd_Browser_MouseEnter(object sender, MouseEventArgs e)
        {
            btn_BrowserC1.Color = Color.FromArgb(0xFF, 0x06, 0x85, 0xCD);
            btn_BrowserC2.Color = Color.FromArgb(0xFF, 0x25, 0x5A, 0x87);
            btn_BrowserC3.Color = Color.FromArgb(0xFF, 0x52, 0x7B, 0x93);
            txt_Browser.FontWeight = FontWeights.Bold;
        }

        private void bd_Browser_MouseLeave(object sender, MouseEventArgs e)
        {
            btn_BrowserC1.Color = Color.FromArgb(0xFF, 0x8D, 0x8D, 0x8D);
            btn_BrowserC2.Color = Color.FromArgb(0xFF, 0x25, 0x24, 0x24);
            btn_BrowserC3.Color = Color.FromArgb(0xFF, 0x4F, 0x4E, 0x4E);
            txt_Browser.FontWeight = FontWeights.Thin;
        }

        /// <summary>
        /// Flashes the file named in txt_Path on a worker and reports the exit code in both the
        /// busy indicator and txt_Message.
        /// </summary>
        private void btn_FlashBIOS_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var bw = new System.ComponentModel.BackgroundWorker();
            // Read on the UI thread before the worker starts, since the worker cannot touch the
            // text box.
            string path = txt_Path.Text;
            // If the flash call throws before assigning, 9999 stays and is reported as failure
            // "(270f)".
            uint lExitCode = 9999;

            bw.DoWork += (
               (object o, System.ComponentModel.DoWorkEventArgs ea) =>
               {
                   lExitCode = BIOSFlash_ServerMBUpdater(path);
               }
           );

            bw.RunWorkerCompleted += (
                    (object o, System.ComponentModel.RunWorkerCompletedEventArgs ea) =>
                    {
                        this.btn_FlashBIOS.Visibility = Visibility.Collapsed;
                        // Exit code 0 is success, and 6 reports that flashing happens after
                        // shutdown; a security update takes both as success. Any other code shows
                        // its hex value and its message.
                        BusyIndicator_Update.BusyContent = (lExitCode == 0) ? "Flash Successfully!" : ((lExitCode == 6) ? ("Flash will be started after system shutdown.") : ("Flash Fail! (" + Convert.ToString(lExitCode, 16) + ")\n" + GetWinFlashReturnMessage(lExitCode)));
                        if (IsSecurityUpdate)
                        {
                            // For a security update both 0 and 6 count as success in the message.
                            txt_Message.Text = (lExitCode == 0 || lExitCode == 6) ? ("Flash Successfully!\nFlash will be started after system shutdown.") : ("Flash Fail! (" + Convert.ToString(lExitCode, 16) + ")\n" + GetWinFlashReturnMessage(lExitCode));
                            BusyIndicator_Update.IsBusy = false;
                            // Blocks the UI thread for half a second before any shutdown command
                            // is issued.
                            System.Threading.Thread.Sleep(500);
                            // Shutdown runs only on a success code and only when the auto box is
                            // checked; for a security update the box was forced checked when the
                            // file loaded.
                            if (lExitCode == 0 || lExitCode == 6)
                                if ((bool)chk_AutoReboot.IsChecked)
                                {
                                    // -s shuts down, -f forces running applications closed, -t 0
                                    // removes the delay, and -c sets the message shown.
                                    Process.Start("ShutDown", "-s -f -t 0 -c \"Shutdown the system to complete the BIOS Flash action.\"");
                                }
                        }
                        else
                        {
                            // A normal update treats only exit code 0 as success; 6 falls to the
                            // failure text here.
                            txt_Message.Text = (lExitCode == 0) ? ("Flash Successfully!\nPlease remember to reboot the system.") : ("Flash Fail! (" + Convert.ToString(lExitCode, 16) + ")\n" + GetWinFlashReturnMessage(lExitCode));
                            BusyIndicator_Update.IsBusy = false;
                            System.Threading.Thread.Sleep(500);
                            if (lExitCode == 0)
                                if ((bool)chk_AutoReboot.IsChecked)
                                {
                                    // Same forced, immediate options as the shutdown case, but -r
                                    // restarts the machine instead.
                                    Process.Start("ShutDown", "-r -f -t 0 -c \"Reboot the system to complete the BIOS Flash action.\"");
                                }
                        }
                    }
            );

            // The busy overlay and its text are set before the worker starts, and the half-second
            // sleep blocks the UI thread meanwhile.
            BusyIndicator_Update.IsBusy = true;
            BusyIndicator_Update.BusyContent = "Checking and Flashing BIOS File...";
            System.Threading.Thread.Sleep(500);
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Same hover highlight as the browse button, applied to the flash button's gradient and
        /// label.
        /// </summary>
        private void btn_FlashBIOS_MouseEnter(object sender, MouseEventArgs e)
        {
            btn_FlashC1.Color = Color.FromArgb(0xFF, 0x06, 0x85, 0xCD);
            btn_FlashC2.Color = Color.FromArgb(0xFF, 0x25, 0x5A, 0x87);
            btn_FlashC3.Color = Color.FromArgb(0xFF, 0x52, 0x7B, 0x93);
            txt_FlashBIOS.FontWeight = FontWeights.Bold;
        }

        private void btn_FlashBIOS_MouseLeave(object sender, MouseEventArgs e)
        {
            btn_FlashC1.Color = Color.FromArgb(0xFF, 0x8D, 0x8D, 0x8D);
            btn_FlashC2.Color = Color.FromArgb(0xFF, 0x25, 0x24, 0x24);
            btn_FlashC3.Color = Color.FromArgb(0xFF, 0x4F, 0x4E, 0x4E);
            txt_FlashBIOS.FontWeight = FontWeights.Thin;
        }
    }
}
