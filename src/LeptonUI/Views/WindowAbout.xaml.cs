/*
 * Opens the about window with a new AboutViewModel as its data context.
 */
using System.Windows;
using LeptonUI.About;

namespace LeptonUI.Views
{
    public partial class WindowAbout : Window
    {
        public WindowAbout()
        {
            InitializeComponent();
            DataContext = new AboutViewModel();
        }
    }
}
