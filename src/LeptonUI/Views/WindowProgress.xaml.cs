using System.Windows;
using GalaSoft.MvvmLight.Threading;
using LeptonUI.ViewModel;

namespace LeptonUI.Views
{
    /// <summary>
    /// Runs the pack or unpack set up in the view model and shows its progress; closes when it ends.
    /// </summary>
    public partial class WindowProgress : Window
    {
        private readonly CompressProgressViewModel progress;

        public WindowProgress(WindowsConfigCompressViewModel viewModel)
        {
            InitializeComponent();
            progress = new CompressProgressViewModel(viewModel);
            // Raised on the converter's thread, so closing is marshalled to the UI thread.
            progress.OperationFinished += sender => DispatcherHelper.CheckBeginInvokeOnUI(Close);
            DataContext = progress;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            progress.Start();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            progress.Abort();
        }
    }
}
