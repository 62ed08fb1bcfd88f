// Stand-in for MahApps.Metro's MetroWindow: a plain WPF window, so the program's windows can derive from it.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
