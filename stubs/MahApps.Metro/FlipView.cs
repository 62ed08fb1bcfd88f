// Stand-in for MahApps.Metro's FlipView: shows only the selected item through ItemTemplate, with a
// previous and a next button that move SelectedIndex (template in Themes/Generic.xaml).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace MahApps.Metro.Controls
{
    public class FlipView : Selector
    {
        static FlipView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlipView), new FrameworkPropertyMetadata(typeof(FlipView)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_BackButton") is Button back)
            {
                back.Click += (sender, e) => { if (SelectedIndex > 0) SelectedIndex--; };
            }
            if (GetTemplateChild("PART_ForwardButton") is Button forward)
            {
                forward.Click += (sender, e) => { if (SelectedIndex < Items.Count - 1) SelectedIndex++; };
            }
        }
    }
}
