using System.Windows;
using System.Threading;

namespace IxneVex
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // Blocks startup two seconds before MainWindow is created.
            Thread.Sleep(2000);

        }
        
    }
}
