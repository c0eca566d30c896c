/*
 * Drives the main window: a three-entry side menu (Update, MyLogo, Exit) and a custom title bar
 * for dragging, minimizing and closing. One string property, MenuFunction, holds which entry is
 * selected. Setting it restyles all three buttons: the chosen one gets the teal gradient, bold
 * text and a light stroke, and the others get the grey idle look. For Update and MyLogo it also
 * navigates the frame to the matching page. Hover handlers read MenuFunction so they only lighten
 * or restore buttons that are not selected. The constructor runs its setup helpers in a fixed
 * order (delete, unpack, pause, driver setup), shows the assembly version and then selects Update;
 * closing the window runs the delete helper again.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using IxneVex.Model;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Win32;

using System.Threading;
using System.Management;
using DbgLib;


namespace IxneVex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Backing field for MenuFunction. The initializer sets the string without running the
        /// setter, so nothing is styled and no page is loaded until the constructor assigns
        /// MenuFunction.
        /// </summary>
        string selectMenuFunction = "Update";
        /// <summary>
        /// The setter has no same-value check, so assigning the current value again reapplies every
        /// style and, for Update or MyLogo, navigates the frame again. An unrecognised string is
        /// still stored but changes nothing visible, and the hover handlers then treat all three
        /// buttons as unselected.
        /// </summary>
        string MenuFunction
        {
            get { return selectMenuFunction; }
            set
            {
                selectMenuFunction = value;
                // Each case writes all seven gradient stops and the text weight and stroke of all
                // three buttons, so the result does not depend on the previous selection. The
                // selected look runs from (111,139,145) down to (4,40,52), and the idle look uses
                // greys from 86 through 24 and back up to 103.
                switch (selectMenuFunction)
                {
                    case "Update":
                        // The title is set only in the Update and MyLogo cases, so selecting Exit
                        // leaves the previous title in place.
                        txt_Title.Text = "BRIVERIA Update";

                        // For Btn_Update Background
                        BtnColor_update1.Color = Color.FromArgb(255, 111, 139, 145);
                        BtnColor_update2.Color = Color.FromArgb(255, 101, 128, 137);
                        BtnColor_update3.Color = Color.FromArgb(255, 27, 65, 76);
                        BtnColor_update4.Color = Color.FromArgb(255, 21, 59, 71);
                        BtnColor_update5.Color = Color.FromArgb(255, 5, 43, 55);
                        BtnColor_update6.Color = Color.FromArgb(255, 4, 41, 51);
                        BtnColor_update7.Color = Color.FromArgb(255, 4, 40, 52);

                        // For Btn_Update Foreground
                        txt_BtnIxneVex.FontWeight = FontWeights.Bold;
                        // A stroke of (222,220,220) marks the selected button; idle buttons use
                        // (103,103,103) and hovered ones use (196,194,194).
                        rect_BtnIxneVex.Stroke = new SolidColorBrush(Color.FromArgb(255, 222, 220, 220));

                        // For Btn_MyLogo Background
                        BtnColor_MyLogo1.Color = Color.FromArgb(255, 86, 86, 86);
                        BtnColor_MyLogo2.Color = Color.FromArgb(255, 81, 81, 81);
                        BtnColor_MyLogo3.Color = Color.FromArgb(255, 54, 54, 54);
                        BtnColor_MyLogo4.Color = Color.FromArgb(255, 24, 24, 24);
                        BtnColor_MyLogo5.Color = Color.FromArgb(255, 34, 34, 34);
                        BtnColor_MyLogo6.Color = Color.FromArgb(255, 63, 63, 63);
                        BtnColor_MyLogo7.Color = Color.FromArgb(255, 103, 103, 103);


                        // For Btn_MyLogo Foreground
                        txt_BtnMyLogo.FontWeight = FontWeights.Thin;
                        rect_BtnMyLogo.Stroke = new SolidColorBrush(Color.FromArgb(255, 103, 103, 103));

                        // For Btn_Exit Background
                        BtnColor_Exit1.Color = Color.FromArgb(255, 86, 86, 86);
                        BtnColor_Exit2.Color = Color.FromArgb(255, 81, 81, 81);
                        BtnColor_Exit3.Color = Color.FromArgb(255, 54, 54, 54);
                        BtnColor_Exit4.Color = Color.FromArgb(255, 24, 24, 24);
                        BtnColor_Exit5.Color = Color.FromArgb(255, 34, 34, 34);
                        BtnColor_Exit6.Color = Color.FromArgb(255, 63, 63, 63);
                        BtnColor_Exit7.Color = Color.FromArgb(255, 103, 103, 103);


                        // For Btn_Exit Foreground
                        txt_BtnExit.FontWeight = FontWeights.Thin;
                        rect_BtnExit.Stroke = new SolidColorBrush(Color.FromArgb(255, 103, 103, 103));


                        // Navigation runs after all styling, and the relative Uri is resolved
                        // against the application's own pages.
                        frame.Navigate(new Uri("Update.xaml", System.UriKind.Relative));

                        break;
                    // Mirrors the Update case with the roles swapped: MyLogo gets the selected
                    // colors and Update gets the idle ones.
                    case "MyLogo":
                        txt_Title.Text = "My Logo";
                        // For Btn_MyLogo Background
                        BtnColor_MyLogo1.Color = Color.FromArgb(255, 111, 139, 145);
                        BtnColor_MyLogo2.Color = Color.FromArgb(255, 101, 128, 137);
                        BtnColor_MyLogo3.Color = Color.FromArgb(255, 27, 65, 76);
                        BtnColor_MyLogo4.Color = Color.FromArgb(255, 21, 59, 71);
                        BtnColor_MyLogo5.Color = Color.FromArgb(255, 5, 43, 55);
                        BtnColor_MyLogo6.Color = Color.FromArgb(255, 4, 41, 51);
                        BtnColor_MyLogo7.Color = Color.FromArgb(255, 4, 40, 52);

                        // For Btn_MyLogo Foreground
                        txt_BtnMyLogo.FontWeight = FontWeights.Bold;
                        rect_BtnMyLogo.Stroke = new SolidColorBrush(Color.FromArgb(255, 222, 220, 220));

                        // For Btn_Update Background
                        BtnColor_update1.Color = Color.FromArgb(255, 86, 86, 86);
                        BtnColor_update2.Color = Color.FromArgb(255, 81, 81, 81);
                        BtnColor_update3.Color = Color.FromArgb(255, 54, 54, 54);
                        BtnColor_update4.Color = Color.FromArgb(255, 24, 24, 24);
                        BtnColor_update5.Color = Color.FromArgb(255, 34, 34, 34);
                        BtnColor_update6.Color = Color.FromArgb(255, 63, 63, 63);
                        BtnColor_update7.Color = Color.FromArgb(255, 103, 103, 103);

                        // For Btn_Update Foreground
                        txt_BtnIxneVex.FontWeight = FontWeights.Thin;
                        rect_BtnIxneVex.Stroke = new SolidColorBrush(Color.FromArgb(255, 103, 103, 103));

                        // For Btn_Exit Background
                        BtnColor_Exit1.Color = Color.FromArgb(255, 86, 86, 86);
                        BtnColor_Exit2.Color = Color.FromArgb(255, 81, 81, 81);
                        BtnColor_Exit3.Color = Color.FromArgb(255, 54, 54, 54);
                        BtnColor_Exit4.Color = Color.FromArgb(255, 24, 24, 24);
                        BtnColor_Exit5.Color = Color.FromArgb(255, 34, 34, 34);
                        BtnColor_Exit6.Color = Color.FromArgb(255, 63, 63, 63);
                        BtnColor_Exit7.Color = Color.FromArgb(255, 103, 103, 103);


                        // For Btn_Exit Foreground
                        txt_BtnExit.FontWeight = FontWeights.Thin;
                        rect_BtnExit.Stroke = new SolidColorBrush(Color.FromArgb(255, 103, 103, 103));


                        // Loads the MyLogo page into the same frame, replacing whatever page it
                        // showed before.
                        frame.Navigate(new Uri("MyLogo.xaml", System.UriKind.Relative));

                        break;
                    // Exit only restyles the buttons. It sets no title and does not navigate, so
                    // the frame keeps its current page until bd_Exit_MouseDown closes the window.
                    case "Exit":

                        // For Btn_Exit Background
                        BtnColor_Exit1.Color = Color.FromArgb(255, 111, 139, 145);
                        BtnColor_Exit2.Color = Color.FromArgb(255, 101, 128, 137);
                        BtnColor_Exit3.Color = Color.FromArgb(255, 27, 65, 76);
                        BtnColor_Exit4.Color = Color.FromArgb(255, 21, 59, 71);
                        BtnColor_Exit5.Color = Color.FromArgb(255, 5, 43, 55);
                        BtnColor_Exit6.Color = Color.FromArgb(255, 4, 41, 51);
                        BtnColor_Exit7.Color = Color.FromArgb(255, 4, 40, 52);

                        // For Btn_Exit Foreground
                        txt_BtnExit.FontWeight = FontWeights.Bold;
                        rect_BtnExit.Stroke = new SolidColorBrush(Color.FromArgb(255, 222, 220, 220));

                        // For Btn_Update Background
                        BtnColor_update1.Color = Color.FromArgb(255, 86, 86, 86);
                        BtnColor_update2.Color = Color.FromArgb(255, 81, 81, 81);
                        BtnColor_update3.Color = Color.FromArgb(255, 54, 54, 54);
                        BtnColor_update4.Color = Color.FromArgb(255, 24, 24, 24);
                        BtnColor_update5.Color = Color.FromArgb(255, 34, 34, 34);
                        BtnColor_update6.Color = Color.FromArgb(255, 63, 63, 63);
                        BtnColor_update7.Color = Color.FromArgb(255, 103, 103, 103);

                        // For Btn_Update Foreground
                        txt_BtnIxneVex.FontWeight = FontWeights.Thin;
                        rect_BtnIxneVex.Stroke = new SolidColorBrush(Color.FromArgb(255, 103, 103, 103));

                        // For Btn_MyLogo Background
                        BtnColor_MyLogo1.Color = Color.FromArgb(255, 86, 86, 86);
                        BtnColor_MyLogo2.Color = Color.FromArgb(255, 81, 81, 81);
                        BtnColor_MyLogo3.Color = Color.FromArgb(255, 54, 54, 54);
                        BtnColor_MyLogo4.Color = Color.FromArgb(255, 24, 24, 24);
                        BtnColor_MyLogo5.Color = Color.FromArgb(255, 34, 34, 34);
                        BtnColor_MyLogo6.Color = Color.FromArgb(255, 63, 63, 63);
                        BtnColor_MyLogo7.Color = Color.FromArgb(255, 103, 103, 103);


                        // For Btn_MyLogo Foreground
                        txt_BtnMyLogo.FontWeight = FontWeights.Thin;
                        rect_BtnMyLogo.Stroke = new SolidColorBrush(Color.FromArgb(255, 103, 103, 103));

                        break;
                    // Any other value leaves every brush and the frame as they were.
                    default:
                        break;
                }

            }
        }

        /// <summary>
        /// The setup steps below run in the constructor, before the window is shown.
        /// </summary>
        public MainWindow()
        {
            // If InitializeComponent throws, the message and the stack trace are shown in two
            // separate message boxes, and construction then carries on to the steps below.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString());                
                MessageBox.Show(ex.StackTrace.ToString());
            }
            

            // The same helper runs again in Window_Closed, so it is called both before unpacking
            // and when the window closes.
            Common.DeleteToolAndLibFile();
            // Start and End markers bracket each setup step, so a log ending on a Start line shows
            // which step did not return.
            AswmEntDebug.WriteLine("UnPackFilesToTemp========Start======");
            Common.UnPackFilesToTemp();
            AswmEntDebug.WriteLine("UnPackFilesToTemp=========End=======");
            // Blocks the calling thread for a fixed half second between unpacking and the driver
            // setup; the UI cannot respond during this pause.
            System.Threading.Thread.Sleep(500);

            AswmEntDebug.WriteLine("InitSetupDriver==========Start======");
            BIOS.InitSetupDriver();
            AswmEntDebug.WriteLine("InitSetupDriver===========End=======");

            string NetVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            lbl_version.Content = "V" + NetVersion;

            // Assigning MenuFunction here runs the setter for the first time, which styles the
            // buttons and loads Update.xaml. It must come after InitializeComponent because the
            // setter uses the named elements.
            MenuFunction = "Update";

        }

        /// <summary>
        /// Puts the arrow cursor back when the window state changes, for example after minimizing,
        /// so a SizeAll cursor left by a title-bar drag does not persist.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Common.DeleteToolAndLibFile();
        }

        /// <summary>
        /// Resets the cursor on any left-button release in the window, which covers a drag released
        /// outside the title border.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        /// <summary>
        /// Shows the SizeAll cursor and then calls DragMove, which moves the window with the
        /// pointer until the left button is released. DragMove throws if the left button is not
        /// pressed, which is why it is called from a left-button-down handler.
        /// </summary>
        private void bd_title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.Cursor = System.Windows.Input.Cursors.SizeAll;
            this.DragMove();
        }

        /// <summary>
        /// Restores the arrow cursor when the left button is released over the title border.
        /// </summary>
        private void bd_title_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        /// <summary>
        /// Minimizes the window, which raises StateChanged and resets the cursor there as well.
        /// </summary>
        private void bd_min_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Close raises Closed, which runs the delete helper in Window_Closed.
        /// </summary>
        private void bd_close_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The minimize glyph turns teal (0x52,0x95,0x93) on hover and back to grey
        /// (0x9C,0x9C,0x9C) on leave.
        /// </summary>
        private void bd_min_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            path_min.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0x52, 0x95, 0x93));

        }

        private void bd_min_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            path_min.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0x9C, 0x9C, 0x9C));
        }

        /// <summary>
        /// The close glyph is drawn as two paths, so both strokes must change together to keep the
        /// cross one color.
        /// </summary>
        private void bd_close_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            path_close1.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0x52, 0x95, 0x93));
            path_close2.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0x52, 0x95, 0x93));
        }

        private void bd_close_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            path_close1.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0x9C, 0x9C, 0x9C));
            path_close2.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0x9C, 0x9C, 0x9C));
        }

        /// <summary>
        /// Selects Update, which restyles the buttons and navigates to Update.xaml even if Update
        /// is already selected.
        /// </summary>
        private void bd_Update_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MenuFunction = "Update";
        }

        /// <summary>
        /// Selects MyLogo through the setter, which restyles the buttons and loads MyLogo.xaml.
        /// </summary>
        private void bd_MyLogo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MenuFunction = "MyLogo";
          
        }

        /// <summary>
        /// Sets Exit first so the Exit button shows as selected, then closes the window, which
        /// raises Closed and runs the delete helper.
        /// </summary>
        private void bd_Exit_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MenuFunction = "Exit";
            this.Close();
        }

        /// <summary>
        /// Hover does nothing on the selected button, so its selected styling is kept. For example,
        /// with MyLogo selected, moving the pointer over Update gives it the lighter greys 123
        /// through 63, bold text and the (196,194,194) stroke.
        /// </summary>
        private void bd_Update_MouseEnter(object sender, MouseEventArgs e)
        {
            if (MenuFunction != "Update")
            {
                // For Btn_Update Background
                BtnColor_update1.Color = Color.FromArgb(255, 123, 123, 123);
                BtnColor_update2.Color = Color.FromArgb(255, 113, 113, 113);
                BtnColor_update3.Color = Color.FromArgb(255, 77, 77, 77);
                BtnColor_update4.Color = Color.FromArgb(255, 39, 39, 39);
                BtnColor_update5.Color = Color.FromArgb(255, 49, 49, 49);
                BtnColor_update6.Color = Color.FromArgb(255, 55, 55, 55);
                BtnColor_update7.Color = Color.FromArgb(255, 63, 63, 63);


                // For Btn_Update Foreground
                txt_BtnIxneVex.FontWeight = FontWeights.Bold;
                rect_BtnIxneVex.Stroke = new SolidColorBrush(Color.FromArgb(255, 196, 194, 194));
            }
        }

        /// <summary>
        /// Same guarded hover styling for MyLogo; while MyLogo is selected, entering it changes
        /// nothing.
        /// </summary>
        private void bd_MyLogo_MouseEnter(object sender, MouseEventArgs e)
        {
            if (MenuFunction != "MyLogo")
            {
                // For Btn_MyLogo Background
                BtnColor_MyLogo1.Color = Color.FromArgb(255, 123, 123, 123);
                BtnColor_MyLogo2.Color = Color.FromArgb(255, 113, 113, 113);
                BtnColor_MyLogo3.Color = Color.FromArgb(255, 77, 77, 77);
                BtnColor_MyLogo4.Color = Color.FromArgb(255, 39, 39, 39);
                BtnColor_MyLogo5.Color = Color.FromArgb(255, 49, 49, 49);
                BtnColor_MyLogo6.Color = Color.FromArgb(255, 55, 55, 55);
                BtnColor_MyLogo7.Color = Color.FromArgb(255, 63, 63, 63);

                // For Btn_MyLogo Foreground
                txt_BtnMyLogo.FontWeight = FontWeights.Bold;
                rect_BtnMyLogo.Stroke = new SolidColorBrush(Color.FromArgb(255, 196, 194, 194));
            }
        }

        /// <summary>
        /// Same guarded hover styling for Exit. Exit is normally selected only just before the
        /// window closes, so this branch almost always runs.
        /// </summary>
        private void bd_Exit_MouseEnter(object sender, MouseEventArgs e)
        {
            if (MenuFunction != "Exit")
            {
                // For Btn_Exit Background
                BtnColor_Exit1.Color = Color.FromArgb(255, 123, 123, 123);
                BtnColor_Exit2.Color = Color.FromArgb(255, 113, 113, 113);
                BtnColor_Exit3.Color = Color.FromArgb(255, 77, 77, 77);
                BtnColor_Exit4.Color = Color.FromArgb(255, 39, 39, 39);
                BtnColor_Exit5.Color = Color.FromArgb(255, 49, 49, 49);
                BtnColor_Exit6.Color = Color.FromArgb(255, 55, 55, 55);
                BtnColor_Exit7.Color = Color.FromArgb(255, 63, 63, 63);

                // For Btn_Exit Foreground
                txt_BtnExit.FontWeight = FontWeights.Bold;
                rect_BtnExit.Stroke = new SolidColorBrush(Color.FromArgb(255, 196, 194, 194));
            }
        }

        /// <summary>
        /// Restores the idle values that the setter uses for unselected buttons, so these colors
        /// must stay the same as those in the setter. If a button was clicked while hovered, it is
        /// now selected and leaving it keeps the selected look.
        /// </summary>
        private void bd_Update_MouseLeave(object sender, MouseEventArgs e)
        {
            if (MenuFunction != "Update")
            {
                // For Btn_Update Background
                BtnColor_update1.Color = Color.FromArgb(255, 86, 86, 86);
                BtnColor_update2.Color = Color.FromArgb(255, 81, 81, 81);
                BtnColor_update3.Color = Color.FromArgb(255, 54, 54, 54);
                BtnColor_update4.Color = Color.FromArgb(255, 24, 24, 24);
                BtnColor_update5.Color = Color.FromArgb(255, 34, 34, 34);
                BtnColor_update6.Color = Color.FromArgb(255, 63, 63, 63);
                BtnColor_update7.Color = Color.FromArgb(255, 103, 103, 103);

                // For Btn_Update Foreground
                txt_BtnIxneVex.FontWeight = FontWeights.Thin;
                rect_BtnIxneVex.Stroke = new SolidColorBrush(Color.FromArgb(255, 103, 103, 103));
            }
        }

        /// <summary>
        /// Same guarded restore for MyLogo; the idle greys must match the MyLogo values used in the
        /// Update and Exit cases of the setter.
        /// </summary>
        private void bd_MyLogo_MouseLeave(object sender, MouseEventArgs e)
        {
            if (MenuFunction != "MyLogo")
            {
                // For Btn_MyLogo Background
                BtnColor_MyLogo1.Color = Color.FromArgb(255, 86, 86, 86);
                BtnColor_MyLogo2.Color = Color.FromArgb(255, 81, 81, 81);
                BtnColor_MyLogo3.Color = Color.FromArgb(255, 54, 54, 54);
                BtnColor_MyLogo4.Color = Color.FromArgb(255, 24, 24, 24);
                BtnColor_MyLogo5.Color = Color.FromArgb(255, 34, 34, 34);
                BtnColor_MyLogo6.Color = Color.FromArgb(255, 63, 63, 63);
                BtnColor_MyLogo7.Color = Color.FromArgb(255, 103, 103, 103);

                // For Btn_MyLogo Foreground
                txt_BtnMyLogo.FontWeight = FontWeights.Thin;
                rect_BtnMyLogo.Stroke = new SolidColorBrush(Color.FromArgb(255, 103, 103, 103));
            }
        }

        /// <summary>
        /// Same guarded restore for Exit; after Exit is selected the guard skips this, but the
        /// window is already closing.
        /// </summary>
        private void bd_Exit_MouseLeave(object sender, MouseEventArgs e)
        {
            if (MenuFunction != "Exit")
            {
                // For Btn_Exit Background
                BtnColor_Exit1.Color = Color.FromArgb(255, 86, 86, 86);
                BtnColor_Exit2.Color = Color.FromArgb(255, 81, 81, 81);
                BtnColor_Exit3.Color = Color.FromArgb(255, 54, 54, 54);
                BtnColor_Exit4.Color = Color.FromArgb(255, 24, 24, 24);
                BtnColor_Exit5.Color = Color.FromArgb(255, 34, 34, 34);
                BtnColor_Exit6.Color = Color.FromArgb(255, 63, 63, 63);
                BtnColor_Exit7.Color = Color.FromArgb(255, 103, 103, 103);

                // For Btn_Exit Foreground
                txt_BtnExit.FontWeight = FontWeights.Thin;
                rect_BtnExit.Stroke = new SolidColorBrush(Color.FromArgb(255, 103, 103, 103));
            }
        }

    }
}
