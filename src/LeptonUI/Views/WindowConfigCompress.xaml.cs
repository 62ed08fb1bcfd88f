using System.Windows;
using LeptonUI.ViewModel;

namespace LeptonUI.Views
{
    /// <summary>
    /// Asks for the folders and options of a pack or unpack run; DialogResult is true on OK.
    /// </summary>
    public partial class WindowConfigCompress : Window
    {
        public WindowConfigCompress(WindowsConfigCompressViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
