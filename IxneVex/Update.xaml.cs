using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Management;
using Xceed.Wpf.Toolkit;

namespace IxneVex
{
    /// <summary>
    /// Update.xaml 的互動邏輯
    /// </summary>
    public partial class Update : Page
    {
        /// <summary>
        /// Hosts a frame with navigation UI hidden; only loads the XAML.
        /// </summary>
        public Update()
        {
            InitializeComponent();
        }
    }
}
