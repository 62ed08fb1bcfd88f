/*
 * Code-behind for the main viewer window, which handles toolbar, menu, drag-and-drop and zoom
 * events and sends file work to the MainViewModel taken from the ServiceLocator. Opening files,
 * compress runs and page changes each go through DoError, a counter shared by these handlers that
 * shows the licence dialog when the product is unlicensed. The page view is reached by searching
 * the visual tree for the ZoomBoxPanel named "zp" and, for copying, the Image named "img". Update
 * checks run on a pool thread through one WebClient field and send their prompt back to the UI
 * thread. Window placement is restored in SourceInitialized, when a window handle exists, and
 * saved on Closing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Threading;
using MahApps.Metro.Controls;
using CommonServiceLocator;
using System;
using WinLep.Common;
using WinLep.Licensing;
using LeptonUI.Properties;
using LeptonUI.View;
using LeptonUI.Views;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Interop;
using LeptonUI.ViewModel;
using Path = System.IO.Path;

namespace LeptonUI
{
    public partial class MainWindow
    {
        /// <summary>
        /// Number of DoError calls since the licence check last ran. It is reset to 0 by DoError
        /// itself and by DoWork, including when DoWork is reached from the Buy menu.
        /// </summary>
        private int _errorCount;

        /// <summary>
        /// The licence refresh runs on a pool thread so that building the window does not wait for
        /// it. Its result comes back through LicenceStateChanged.
        /// </summary>
        public MainWindow()
        {
            _errorCount = 0;
            InitializeComponent();

            //打开窗体后，开始检查License失效
            ThreadPool.QueueUserWorkItem(
                unused => LicenceManager.RefreshLicenceState());

            //事件回调
            LicenceManager.LicenceStateChanged += LicenceManager_LicenceStateChanged;
        }

        /// <summary>
        /// The first 12 calls only count. The 13th call takes the count to 13, which is over 12, so
        /// it resets and runs DoWork, and the cycle starts again from 0.
        /// </summary>
        private void DoError()
        {
            _errorCount++;
            if (_errorCount > 12)
            {
                _errorCount = 0;
                DoWork();
            }
        }

        //这个存在是为了做成方法.避免出现通用代码
        private void DoWork()
        {
            _errorCount = 0;

            // A licensed copy never sees the dialog, so DoError is silent once licensed.
            if (LicenceManager.IsLicensed())
            {
                return;
            }

            // DoWork can be reached from callers that are not on the UI thread, so the modal
            // dialog is created through the dispatcher.
            DispatcherHelper.CheckBeginInvokeOnUI(
                () =>
                    {
                        var view = new LicenseWindow {Owner = this};
                        view.ShowDialog();
                    });
        }

        //工具条采用简约模式，溢出项目使用以下风格
        private void OnMore(object sender, RoutedEventArgs e)
        {
            // Opens the overflow menu to the left of the button that was clicked. The horizontal
            // offset is the button's width plus 8, and the vertical offset is its height. The menu
            // also takes the button's DataContext, so its items bind to the same item as the
            // button.
            OverflowMenu.PlacementTarget = sender as Button;
            OverflowMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            OverflowMenu.DataContext = (sender as Button).DataContext;
            OverflowMenu.Visibility = Visibility.Visible;
            OverflowMenu.HorizontalOffset = ((sender as Button).ActualWidth + 8);
            OverflowMenu.VerticalOffset = (sender as Button).ActualHeight;
            OverflowMenu.IsOpen = true;
        }

        //工具条设置
        private void SetDisplayMode(object sender, RoutedEventArgs e)
        {
            const string templateItemName = "PART_ToolBarPanel";
            var tb = sender as ToolBar;

            // If the toolbar template has no part with this name, the toolbar is left as it is.
            if (tb.Template.FindName(templateItemName, tb) is FrameworkElement overflowGrid)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
        }

        //运行之后检查是否需要打开对应文件
        internal void OpenFromCommandLine(string[] args)
        {
            if (args != null
                && args.Length > 0)
            {
                // Only the first argument is opened and any others are ignored.
                ServiceLocator.Current.GetInstance<ViewModel.MainViewModel>().OpenLEPFile(args[0]);
            }
        }

        //确定压缩文件
        private void compressButton_Click(object sender, RoutedEventArgs e)
        {
            var compressInfo = new WindowsConfigCompressViewModel();
            var fileName = ServiceLocator.Current.GetInstance<ViewModel.MainViewModel>().GetCurrentFile();
            // With no current file the handler returns before any dialog is shown, and DoError is
            // not counted.
            if (fileName.Length > 0)
            {
                compressInfo.SourceFolder = fileName;
                // The output goes into the folder that holds the source file.
                compressInfo.TargetFolder = Path.GetDirectoryName(fileName);
                // Compress and Uncompress share this handler. The extension decides the operation,
                // not the button: .jpg in any case compresses, anything else uncompresses.
                if (Path.GetExtension(fileName).ToLower() == ".jpg")
                {
                    compressInfo.OperationIsCompress = true;
                }
                else
                {
                    compressInfo.OperationIsCompress = false;
                }
            }
            else
            {
                return;
            }

            // ShowDialog returns true only when the wizard is confirmed. Cancelling or closing it
            // skips the progress window.
            Window wizard = new WindowConfigCompress(compressInfo) {Owner = this};
            var result = wizard.ShowDialog();

            //检查是否处理
            if (result.HasValue && result.Value) //压缩 
            {
                //打开进度条
                Window progress = new WindowProgress(compressInfo) {Owner = this};
                progress.ShowDialog();
            }

            // Counts once per finished wizard, whether it was confirmed or cancelled.
            DoError();
        }

        //批量压缩文件夹
        private void OnCompressFolder(object sender, RoutedEventArgs e)
        {
            CompressOrDecompressFolder(true);
        }

        //批量解压文件夹
        private void OnDeCompressFolder(object sender, RoutedEventArgs e)
        {
            CompressOrDecompressFolder(false);
        }

        //批量压缩和批量解压

        private void CompressOrDecompressFolder(bool isCompress)
        {
            var viewModel = ServiceLocator.Current.GetInstance<ViewModel.MainViewModel>();
            var compressInfo = new WindowsConfigCompressViewModel();

            compressInfo.OperationIsCompress = isCompress;
            var fileName = viewModel.GetCurrentFile();
            // Unlike the single-file handler, an empty current file still opens the wizard, and
            // the folders are left as the view model set them. Otherwise the source and target are
            // both the folder of the current file, so output is written next to the input.
            if (fileName.Length > 0)
            {
                compressInfo.SourceFolder = Path.GetDirectoryName(fileName);
                compressInfo.TargetFolder = compressInfo.SourceFolder;
            }

            Window wizard = new WindowConfigCompress(compressInfo) {Owner = this};
            var result = wizard.ShowDialog();

            //检查是否处理
            if (result.HasValue && result.Value) //压缩 
            {
                //打开进度条，在前台运行
                Window progress = new WindowProgress(compressInfo) {Owner = this};
                progress.ShowDialog();
            }

            DoError();
        }

        //放大
        private void OnSize(object sender, RoutedEventArgs e)
        {
            var panel = GetMainPanel();
            // Toggles between FitPage and ActualSize. With no page shown there is nothing to size.
            if (panel == null)
            {
                return;
            }

            if (panel.IsZoomMode_FitPage)
            {
                panel.ZoomMode = ZoomBoxPanel.eZoomMode.ActualSize;
            }
            else
            {
                panel.ZoomMode = ZoomBoxPanel.eZoomMode.FitPage;
            }
        }

        /// <summary>
        /// Returns the first match in depth-first order, or null when no panel named "zp" is in the
        /// tree, for example before the page template has been applied.
        /// </summary>
        private ZoomBoxPanel GetMainPanel()
        {
            //查询自己
            var targetItems = FindVisualChildren<ZoomBoxPanel>(this);
            foreach (var targetItem in targetItems)
            {
                if (targetItem.Name == "zp")
                {
                    return targetItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Lazy, pre-order, depth-first walk. It yields a matching child before that child's
        /// descendants, and it goes on searching inside matches as well. A null start yields
        /// nothing.
        /// </summary>
        private IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (var i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = System.Windows.Media.VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T) child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        private void OnZoomIn(object sender, RoutedEventArgs e)
        {
            // Does nothing when no page panel exists.
            GetMainPanel()?.IncreaseZoom();
        }

        private void OnZoomOut(object sender, RoutedEventArgs e)
        {
            GetMainPanel()?.DecreaseZoom();
        }

        private void flipView1_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            // Each newly shown page starts at FitPage; a page not laid out yet starts there anyway.
            var panel = GetMainPanel();
            if (panel != null)
            {
                panel.ZoomMode = ZoomBoxPanel.eZoomMode.FitPage;
            }

            // Each page change counts once toward the licence prompt.
            DoError();
        }

        //打开文件
        private void buttonOpen_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog
                          {
                              Filter = "JPG files|*.jpg|LEP files|*.lep",
                              Title = Helpers.GetResourceString("OpenLabel")
                          };

            // ShowDialog returns a nullable bool, so a cancel or a close gives false or null.
            // Neither opens a file or counts toward DoError.
            if (dlg.ShowDialog() == true)
            {
                ServiceLocator.Current.GetInstance<ViewModel.MainViewModel>().OpenFile(dlg.FileName);
                DoError();
            }
        }

        //复制图片
        private void buttonCopy_Click(object sender, RoutedEventArgs e)
        {
            // Only the first Image named "img" is used. If its Source is null the search stops and
            // the clipboard is left unchanged.
            foreach (var targetItem in FindVisualChildren<System.Windows.Controls.Image>(this))
            {
                if (targetItem.Name == "img")
                {
                    if (targetItem.Source == null)
                    {
                        break;
                    }

                    Clipboard.SetImage(targetItem.Source as System.Windows.Media.Imaging.BitmapSource);
                    return;
                }
            }
        }

        //购买
        private void MenuBuy_OnClick(object sender, RoutedEventArgs e)
        {
            // A licensed user gets an information message instead of the purchase dialog.
            if (LicenceManager.IsLicensed())
            {
                Helpers.ShowMessage("" + LicenceManager.LicensedTo, "Confirm_Label", false, false, this);
                return;
            }

            // DoWork also resets the DoError counter.
            DoWork();
        }

        //支持拖放
        private void Window_DragOver(object sender, DragEventArgs e)
        {
            // Copy is shown only if every dropped file is .jpg or .lep. The first other extension
            // refuses the whole drop.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files != null)
                {
                    // ReSharper disable once LoopCanBeConvertedToQuery
                    foreach (var file in files)
                    {
                        var ext = Path.GetExtension(file).ToLower();
                        if (ext == ".jpg" || ext == ".lep")
                        {
                            e.Effects = DragDropEffects.Copy;
                        }
                        else
                        {
                            e.Effects = DragDropEffects.None;
                            break;
                        }
                    }
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            // Marking the event handled keeps the effect chosen here as the one shown for the
            // drag.
            e.Handled = true;
        }

        //支持拖放
        private void Window_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Opens each .jpg or .lep file in drop order and skips the rest. Each opened file
                // counts once toward DoError.
                foreach (var file in e.Data.GetData(DataFormats.FileDrop) as string[])
                {
                    var ext = Path.GetExtension(file).ToLower();
                    if (ext == ".jpg" || ext == ".lep")
                    {
                        var viewModel = ServiceLocator.Current.GetInstance<ViewModel.MainViewModel>();
                        viewModel.OpenFile(file);
                        DoError();
                    }
                }
            }
        }

        //关于对话框
        private void MenuAbout_OnClick(object sender, RoutedEventArgs e)
        {
            var about = new WindowAbout {Owner = this};
            about.ShowDialog();
        }

        //更新检查
        public void CheckVersion()
        {
            // A non-null WebClient means a check is still running, so a second request is ignored
            // rather than started alongside it.
            if (_wc != null)
            {
                return;
            }

            _wc = new WebClient();
            // The catch covers exceptions thrown while setting up the request, such as a malformed
            // UpdateUrl. It undoes the setup so that a later check can start again.
            try
            {
                _wc.DownloadStringCompleted += CompleteDownloadString;
                _wc.DownloadStringAsync(new Uri(Settings.Default.UpdateUrl));
            }
            catch
            {
                _wc.DownloadStringCompleted -= CompleteDownloadString;
                _wc.Dispose();
                _wc = null;
            }
        }

        /// <summary>
        /// The client is released before the result is read, so a failed or cancelled download
        /// still allows the next check.
        /// </summary>
        private void CompleteDownloadString(object sender, DownloadStringCompletedEventArgs e)
        {
            _wc.DownloadStringCompleted -= CompleteDownloadString;
            _wc.Dispose();
            _wc = null;

            if (e.Cancelled || e.Error != null)
            {
                return;
            }

            // The response is split on CRLF or LF. A first line of exactly "1" means nothing to
            // report. For example, the body "1\n" splits to ["1", ""] and no prompt appears. Any
            // other first line is taken as the download address.
            var results = e.Result.Split(new[] {"\r\n", "\n"}, StringSplitOptions.None);
            if (results[0] != "1")
            {
                var txt = Helpers.GetResourceString("About_NewVersion");
                DispatcherHelper.CheckBeginInvokeOnUI(
                    () =>
                        {
                            Uri target;
                            // The address is opened only if the user confirms and it parses as an
                            // absolute http or https URI. Any other text shows the prompt but
                            // launches nothing.
                            if (Helpers.ShowMessage(txt, "Confirm_Label", true, false, this)
                                && Uri.TryCreate(results[0], UriKind.Absolute, out target)
                                && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                            {
                                System.Diagnostics.Process.Start(results[0]);
                            }
                        });
            }
        }

        //访问接口
        private WebClient _wc;

        private void menuCheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The check is started from a pool thread. Its completion can therefore arrive off the
            // UI thread, which is why the prompt goes through the dispatcher.
            ThreadPool.QueueUserWorkItem(w => CheckVersion());
        }

        //设置位置
        public void SetPlacement(String placementString)
        {
            // WindowInteropHelper.Handle is zero until the window's source exists, so this is only
            // useful from SourceInitialized onward.
            WindowPlacement.SetPlacement(new WindowInteropHelper(this).Handle, placementString);
        }

        //得到位置
        public String GetPlacement()
        {
            return WindowPlacement.GetPlacement(new WindowInteropHelper(this).Handle);
        }

        //关闭主窗口保存位置
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Saved on every close. The close is never cancelled here.
            Settings.Default.MainWindowPlacement = GetPlacement();
            Settings.Default.Save();
        }

        //启动时设置位置
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // When the UpdateSettings flag is set, Settings.Upgrade runs once. The flag is then
            // cleared and saved, so later starts skip the upgrade.
            if (Settings.Default.UpdateSettings)
            {
                Settings.Default.Upgrade();
                Settings.Default.UpdateSettings = false;
                Settings.Default.Save();
            }

            // Restoring here, once the handle exists but before the window is first shown, avoids
            // a visible jump from the default position.
            SetPlacement(Settings.Default.MainWindowPlacement);
        }

        /// <summary>
        /// Subscribed in the constructor and raised after the licence refresh. When licensed, the
        /// Buy menu is hidden on the UI thread. When unlicensed, the menu stays and only the
        /// registration text changes.
        /// </summary>
        private void LicenceManager_LicenceStateChanged()
        {
            var model = ServiceLocator.Current.GetInstance<ViewModel.MainViewModel>();
            if (!LicenceManager.IsLicensed())
            {
                model.RegisteredInfo = "" + Helpers.GetResourceString("") + "";
                return;
            }

            DispatcherHelper.CheckBeginInvokeOnUI(
                () =>
                    {
                        menuBuy.Visibility = Visibility.Collapsed;
                    });
        }
    }
}
