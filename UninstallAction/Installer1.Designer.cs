namespace UninstallAction
{
    using System;
    using System.Diagnostics;

    [global::System.ComponentModel.RunInstaller(true)]
    public class Installer1 : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Installer1()
        {
            InitializeComponent();
            AfterUninstall += new System.Configuration.Install.InstallEventHandler(AfterUninstallEventHandler);
        }


        void AfterUninstallEventHandler(object sender,
        System.Configuration.Install.InstallEventArgs e)
        {
            Process.Start(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86) + @"\BRIVERIA\BRIVERIA Update\DetectDriver.exe")?.Dispose();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        #endregion
    }
}
