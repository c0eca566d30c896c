/*
 * Lets the user pick a BIOS file (CAP or ROM) and a BMP or JPEG picture, turns the picture into a
 * BMP logo in the temp directory, and hands that file and the ROM path to BIOS.ChangeLogo on a
 * background worker. Picking a picture runs ReSizeAs800600BMP, which scales it, saves it as a
 * 24-bit BMP, and swaps in an 8-bit indexed version when Common.GetZipCompressSize reports more
 * than 128 for it. Two flags record each pick, and the update button is shown only while both are
 * set. When the worker finishes, the page clears both picks and judges success by whether the
 * output file exists.
 */
using IxneVex.Model;
using System;
using System.Text;
using System.Windows.Controls;

namespace IxneVex
{
    /// <summary>
    /// MyLogo.xaml 的互動邏輯
    /// </summary>
    public partial class MyLogo : Page
    {
        /// <summary>
        /// Last decoded, possibly scaled picture; it is also the source of the indexed conversion.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage previewImg;
        /// <summary>
        /// Full-colour BMP written by the WPF encoder, used only as input to the 24-bit re-save.
        /// </summary>
        private string photolocation = Common.strTempDirectory + @"\newLogo.bmp";
        /// <summary>
        /// File passed to BIOS.ChangeLogo; it holds either the 24-bit re-save or, after the size
        /// check, the 8-bit indexed version.
        /// </summary>
        private string photolocation24cd = Common.strTempDirectory + @"\newLogo24.bmp";
        /// <summary>
        /// Each flag is set on a successful pick and cleared after every update run; the logo flag
        /// is also cleared when loading fails.
        /// </summary>
        private bool bHaveSelBIOS = false;
        private bool bHaveSelLogo = false;

        public MyLogo()
        {
            InitializeComponent();
        }

        private void bd_BrowserBIOS_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Hiding these at the start stops a stale ready state from showing while the user
            // chooses. If the dialog is cancelled, bHaveSelBIOS keeps its old value, so an earlier
            // pick still counts and the button comes back below.
            btn_UpdateLogo.Visibility = System.Windows.Visibility.Hidden;
            img_LogoPreview_OK.Visibility = System.Windows.Visibility.Hidden;
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "CAP File (*.CAP)|*.cap|ROM File (*.ROM)|*.rom";
            if (openFileDialog.ShowDialog() == true)
            {
                txt_PathBIOS.Text = openFileDialog.FileName;
                bHaveSelBIOS = true;
            }
            if(bHaveSelBIOS && bHaveSelLogo)
            {
                btn_UpdateLogo.Visibility = System.Windows.Visibility.Visible;  
            }
        }

        private void bd_BrowserLogo_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            btn_UpdateLogo.Visibility = System.Windows.Visibility.Hidden;
            img_LogoPreview_OK.Visibility = System.Windows.Visibility.Hidden;
            txt_Message.Text = "";
            img_LogoPreview.Source = null;
            // Removes the previous intermediate BMP before a new pick; File.Delete does nothing
            // when the file is absent.
            System.IO.File.Delete(photolocation);
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "BMP File (*.BMP)|*.bmp|JPEG/JPG File (*.JPG, *.JPEG)|*.jpg;*.jpeg";
            string fileDialogPosition = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
                                        + @"\BRIVERIA\BRIVERIA Update\";
            openFileDialog.InitialDirectory = fileDialogPosition;
            if (openFileDialog.ShowDialog() == true)
            {
                txt_PathLogo.Text = openFileDialog.FileName;
                // Set first, so that a picture that fails to load clears it again.
                bHaveSelLogo = true;
                ReSizeAs800600BMP(txt_PathLogo.Text);
            }
            if (bHaveSelBIOS && bHaveSelLogo)
            {
                btn_UpdateLogo.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Linear search of the installed GDI+ encoders for an exact MIME match; returns null when
        /// none matches.
        /// </summary>
        private System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            System.Drawing.Imaging.ImageCodecInfo[] arrayICI = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();

            for (int count = 0; count < arrayICI.Length; count++)
            {
                if (arrayICI[count].MimeType == mimeType)
                    return arrayICI[count];
            }
            return null;
        }

        /// <summary>
        /// Loads the image at the given path through GDI+ and saves it to savePath with the BMP
        /// encoder at 24 bits per pixel. The parameter hides the field of the same name.
        /// </summary>
        private void EncoderColorDepth(string photolocation, string savePath)
        {
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(photolocation);
            System.Drawing.Imaging.ImageCodecInfo ici = GetEncoderInfo("image/bmp");
            var myEncoder = System.Drawing.Imaging.Encoder.ColorDepth;
            System.Drawing.Imaging.EncoderParameter myEncoderParameter;
            System.Drawing.Imaging.EncoderParameters myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(1);
            myEncoderParameter = new System.Drawing.Imaging.EncoderParameter(myEncoder, 24L);
            myEncoderParameters.Param[0] = myEncoderParameter;
            bmp.Save(savePath, ici, myEncoderParameters);
            bmp.Dispose();
        }
        private void ReSizeAs800600BMP(string path)
        {
            try
            {
                img_LogoPreview.Source = null;
                // The whole file is read into memory so that the BitmapImage decodes from a
                // MemoryStream rather than from the file itself.
                using (System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(System.IO.File.OpenRead(path)))
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
                    byte[] bytes = binaryReader.ReadBytes((int)fileInfo.Length);
                    binaryReader.Close();
                    binaryReader.Dispose();
                    previewImg = new System.Windows.Media.Imaging.BitmapImage();
                    previewImg.BeginInit();
                    previewImg.StreamSource = new System.IO.MemoryStream(bytes);
                    // Opened only to read the original size. An unreadable picture throws here or
                    // at EndInit and lands in the catch.
                    System.Drawing.Image image = System.Drawing.Image.FromFile(path);
                    // Only one decode dimension is set, so WPF keeps the aspect ratio: 1600x900 is
                    // decoded at width 800 and becomes 800x450; 600x900 is decoded at height 600
                    // and becomes 400x600. With stretch checked, a 400x300 picture is enlarged to
                    // 800x600.
                    if (image.Width > 800 || image.Height > 600 || chk_stretch.IsChecked.Value)
                    {
                        if (image.Width > image.Height)
                            previewImg.DecodePixelWidth = 800;
                        else
                            previewImg.DecodePixelHeight = 600;
                    }
                    image.Dispose();
                    previewImg.EndInit();
                    // Palette of at most 10 colours taken from the decoded picture, built now for
                    // the indexed conversion below.
                    System.Windows.Media.Imaging.BitmapPalette myPalette = new System.Windows.Media.Imaging.BitmapPalette(previewImg, 10);

                    previewImg.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    // The stream is closed before EncoderColorDepth opens the same file through
                    // GDI+ and re-saves it as 24-bit BMP to photolocation24cd.
                    using (System.IO.FileStream tempStream = new System.IO.FileStream(photolocation, System.IO.FileMode.Create))
                    {
                        System.Windows.Media.Imaging.BmpBitmapEncoder bitmapEncoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                        bitmapEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(previewImg));
                        bitmapEncoder.Save(tempStream);
                        tempStream.Flush();
                        tempStream.Close();
                        tempStream.Dispose();
                        EncoderColorDepth(photolocation, photolocation24cd);
                    }


                    // The value that Common.GetZipCompressSize returns for the 24-bit file decides
                    // whether the logo is reduced to the 10-colour palette.
                    if (Common.GetZipCompressSize(photolocation24cd) > 128)
                    {
                        // Converts to Indexed8 with that palette, shows the result, and overwrites
                        // photolocation24cd, so ChangeLogo then receives an 8-bit indexed BMP.
                        System.Windows.Media.Imaging.FormatConvertedBitmap convertedBitmap = new System.Windows.Media.Imaging.FormatConvertedBitmap();
                        convertedBitmap.BeginInit();
                        convertedBitmap.DestinationPalette = myPalette;
                        convertedBitmap.DestinationFormat = System.Windows.Media.PixelFormats.Indexed8;
                        convertedBitmap.Source = previewImg;
                        convertedBitmap.EndInit();
                        img_LogoPreview.Source = convertedBitmap;

                        using (System.IO.FileStream tempStream = new System.IO.FileStream(photolocation24cd, System.IO.FileMode.Create))
                        {
                            System.Windows.Media.Imaging.BmpBitmapEncoder bitmapEncoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                            bitmapEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(convertedBitmap));
                            bitmapEncoder.Save(tempStream);
                            tempStream.Flush();
                            tempStream.Close();
                            tempStream.Dispose();
                        }
                    }
                    else
                        img_LogoPreview.Source = previewImg;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                // The logo file would be stale or missing, so the picture is not taken.
                bHaveSelLogo = false;
                btn_UpdateLogo.Visibility = System.Windows.Visibility.Hidden;
                txt_Message.Text = "Load logo image fail!\nPlease check the image format! or use another image file.";
            }
        }

        /// <summary>
        /// Returns true only for exact opaque white (255,255,255,255); near-white or partly
        /// transparent white gives false.
        /// </summary>
        private bool ColorShouldBeTransparent(System.Windows.Media.Color color)
        {
            System.Windows.Media.Color anotherColor = System.Windows.Media.Color.FromArgb(255, 255, 255, 255);

            if (color == anotherColor)
                return true;
            return false;
        }

        private void chk_stretch_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reprocesses the current picture so the new stretch setting takes effect; nothing
            // happens until a logo has loaded successfully.
            if(bHaveSelLogo)
            {
                ReSizeAs800600BMP(txt_PathLogo.Text);
            }
        }

        private void btn_UpdateLogo_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            // The text boxes are read here on the UI thread, because DoWork runs on a pool thread
            // where WPF controls must not be touched.
            string romPath = txt_PathBIOS.Text;
            string srcLogoPath = txt_PathLogo.Text;
            string savePath = "";

            worker.DoWork += delegate(object o, System.ComponentModel.DoWorkEventArgs ea)
            {
                // ChangeLogo reports the written file through the captured savePath, which the
                // completion handler reads afterwards.
                BIOS.ChangeLogo(romPath, photolocation24cd, ref savePath);
            };

            // Raised on the UI thread that started the worker, so controls can be reset here. Both
            // picks must be made again before the next update.
            worker.RunWorkerCompleted += delegate(object o, System.ComponentModel.RunWorkerCompletedEventArgs ea)
            {
                bHaveSelBIOS = false;
                bHaveSelLogo = false;
                btn_UpdateLogo.Visibility = System.Windows.Visibility.Hidden;
                txt_PathBIOS.Text = "Please select a BIOS file path ...";
                txt_PathLogo.Text = "Please select a Logo Image file path ...";
                img_LogoPreview.Source = null;

                img_LogoPreview_OK.Visibility = System.Windows.Visibility.Visible;
                // The outcome is judged only by whether savePath names an existing file. An
                // exception from ChangeLogo is kept by BackgroundWorker in ea.Error, which is not
                // read here.
                if (System.IO.File.Exists(savePath))
                {
                    txt_Message.Text = "The BIOS file with new logo image has been created.\n" + savePath;
                    BusyIndicator_MyLogo.BusyContent = "Change Logo Successfully!";
                }
                else
                {
                    txt_Message.Text = "Change logo fail!\nPlease check the image format! or use another image file.";
                    BusyIndicator_MyLogo.BusyContent = "Change Logo Fail!";
                }
                BusyIndicator_MyLogo.IsBusy = false;
            };
            // The busy indicator is set before the 500 ms sleep on the UI thread and the start of
            // the worker. The completion handler clears it.
            BusyIndicator_MyLogo.IsBusy = true;
            BusyIndicator_MyLogo.BusyContent = "Change Logo...";
            System.Threading.Thread.Sleep(500);
            worker.RunWorkerAsync();
        }
         
        /// <summary>
        /// The enter and leave handlers for the three buttons swap the same blue and grey gradient
        /// colours and bold or thin text.
        /// </summary>
        private void bd_BrowserBIOS_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btn_BrowserBIOSC1.Color = System.Windows.Media.Color.FromArgb(255, 6, 133, 205);
            btn_BrowserBIOSC2.Color = System.Windows.Media.Color.FromArgb(255, 37, 90, 135);
            btn_BrowserBIOSC3.Color = System.Windows.Media.Color.FromArgb(255, 82, 123, 147);
            txt_BrowserBIOS.FontWeight = System.Windows.FontWeights.Bold;
        }

        private void bd_BrowserBIOS_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btn_BrowserBIOSC1.Color = System.Windows.Media.Color.FromArgb(255, 141, 141, 141);
            btn_BrowserBIOSC2.Color = System.Windows.Media.Color.FromArgb(255, 37, 36, 36);
            btn_BrowserBIOSC3.Color = System.Windows.Media.Color.FromArgb(255, 79, 78, 78);
            txt_BrowserBIOS.FontWeight = System.Windows.FontWeights.Thin;
        }

        private void bd_BrowserLogo_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btn_BrowserLogoC1.Color = System.Windows.Media.Color.FromArgb(255, 6, 133, 205);
            btn_BrowserLogoC2.Color = System.Windows.Media.Color.FromArgb(255, 37, 90, 135);
            btn_BrowserLogoC3.Color = System.Windows.Media.Color.FromArgb(255, 82, 123, 147);
            txt_BrowserLogo.FontWeight = System.Windows.FontWeights.Bold;
        }

        private void bd_BrowserLogo_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btn_BrowserLogoC1.Color = System.Windows.Media.Color.FromArgb(255, 141, 141, 141);
            btn_BrowserLogoC2.Color = System.Windows.Media.Color.FromArgb(255, 37, 36, 36);
            btn_BrowserLogoC3.Color = System.Windows.Media.Color.FromArgb(255, 79, 78, 78);
            txt_BrowserLogo.FontWeight = System.Windows.FontWeights.Thin;
        }

        private void btn_UpdateLogo_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btn_UpdateLogoC1.Color = System.Windows.Media.Color.FromArgb(255, 6, 133, 205);
            btn_UpdateLogoC2.Color = System.Windows.Media.Color.FromArgb(255, 37, 90, 135);
            btn_UpdateLogoC3.Color = System.Windows.Media.Color.FromArgb(255, 82, 123, 147);
            txt_UpdateLogo.FontWeight = System.Windows.FontWeights.Bold;
        }

        private void btn_UpdateLogo_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btn_UpdateLogoC1.Color = System.Windows.Media.Color.FromArgb(255, 141, 141, 141);
            btn_UpdateLogoC2.Color = System.Windows.Media.Color.FromArgb(255, 37, 36, 36);
            btn_UpdateLogoC3.Color = System.Windows.Media.Color.FromArgb(255, 79, 78, 78);
            txt_UpdateLogo.FontWeight = System.Windows.FontWeights.Thin;
        }

        private void Page_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
    }
}
