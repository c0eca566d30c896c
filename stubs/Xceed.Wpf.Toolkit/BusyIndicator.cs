// Stand-in for the Xceed WPF toolkit's BusyIndicator, which no registry here serves: only what the
// program's pages use. While IsBusy is true, BusyContent is shown over the wrapped content.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false));

        public static readonly DependencyProperty BusyContentProperty =
            DependencyProperty.Register("BusyContent", typeof(object), typeof(BusyIndicator), new PropertyMetadata("Please wait..."));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return GetValue(BusyContentProperty); }
            set { SetValue(BusyContentProperty, value); }
        }

        public BusyIndicator()
        {
            // The content, and over it a dimmed layer with BusyContent that is visible only while busy.
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x99, 0, 0, 0)));
            overlay.SetBinding(VisibilityProperty, new Binding("IsBusy")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            var busyText = new FrameworkElementFactory(typeof(ContentPresenter));
            busyText.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            busyText.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            busyText.SetValue(TextElement.ForegroundProperty, Brushes.White);
            busyText.SetBinding(ContentPresenter.ContentProperty, new Binding("BusyContent") { RelativeSource = RelativeSource.TemplatedParent });
            overlay.AppendChild(busyText);
            var root = new FrameworkElementFactory(typeof(Grid));
            root.AppendChild(content);
            root.AppendChild(overlay);
            // Template is set as a local value here, so a Style's Template setter can't replace
            // it. The toolkit's BusyIndicator takes its template from its theme style, and it also
            // waits out its DisplayAfter delay before showing the overlay.
            Template = new ControlTemplate(typeof(BusyIndicator)) { VisualTree = root };
        }
    }
}
