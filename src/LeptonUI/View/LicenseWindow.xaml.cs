/*
 * Shows the licence window. It embeds a web browser on the purchase page named by the view model,
 * cancels every in-browser navigation, and closes itself once the view model reports a successful
 * activation. After the first page load, navigations are routed through webBrowser1_Navigating
 * into webBrowser1_BeforeNavigate, which either closes the window, opens the link outside it, or
 * drops it. The OK button hands off to the view model's OkCommand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using LeptonUI.ViewModel;
using LeptonUI.Strings;
using GalaSoft.MvvmLight.Threading;
using System.Diagnostics;
using System.Windows.Navigation;

namespace LeptonUI.View
{
    /// <summary>
    /// Interaction logic for LicenseWindow.xaml
    /// </summary>
    public partial class LicenseWindow : MetroWindow
    {
        public LicenseWindow()
        {
            InitializeComponent();

            // BuyUrl is empty by default: then the browser stays blank. Once the buy page has loaded,
            // each later navigation goes through webBrowser1_BeforeNavigate.
            Uri buyPage;
            // DataContext must already hold a LicenseWindowViewModel when InitializeComponent
            // returns, or this line throws. A relative or malformed URL fails TryCreate, and then
            // nothing is loaded.
            if (Uri.TryCreate(((LicenseWindowViewModel)this.DataContext).BuyLicenseUrl, UriKind.Absolute, out buyPage))
            {
                this.webBrowser1.LoadCompleted += (s, e) =>
                {
                    // Taken off first, so a second load does not hand each link over twice.
                    this.webBrowser1.Navigating -= this.webBrowser1_Navigating;
                    this.webBrowser1.Navigating += this.webBrowser1_Navigating;
                };
                this.webBrowser1.Navigate(buyPage);
            }

            ((LicenseWindowViewModel)this.DataContext).Activated += this.OnActivated;
        }

        private void OnActivated(object sender)
        {
            // Activated is raised from the background activation task, so closing is marshalled to
            // the UI thread. CheckBeginInvokeOnUI runs it directly when the call is already on
            // that thread.
            DispatcherHelper.CheckBeginInvokeOnUI(this.CloseWindow);
        }

        private void CloseWindow()
        {
            this.Close();
        }

        private void webBrowser1_BeforeNavigate(string url, int flags, string targetFrameName, ref object postData, string headers, ref bool cancel)
        {
            // Cancelling up front keeps the embedded browser on its current page, even when a
            // check below returns early or throws.
            cancel = true;
            try
            {
                // A URL equal to the current page address plus a fixed suffix from the string
                // table closes the window instead of opening anything.
                if (url == webBrowser1.Source + StringTable.Get(6982))
                {
                    this.Close();
                    return;
                }

                Uri target;
                // Only absolute http or https addresses are passed on; relative links and other
                // schemes are dropped silently.
                if (!Uri.TryCreate(url, UriKind.Absolute, out target) ||
                    (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }

                // Opens the link in the system's default handler, outside this window.
                Process.Start(target.AbsoluteUri);
            }
            catch
            {
                // Any failure, such as Process.Start throwing, is ignored; cancel is already true
                // at this point.
                return;
            }
        }

        private void webBrowser1_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            object postData = null;
            bool cancel = false;
            // This WPF event does not supply flags, frame name, post data or headers, so
            // placeholders are passed. A null Uri becomes an empty string.
            this.webBrowser1_BeforeNavigate(Convert.ToString(e.Uri), 0, null, ref postData, null, ref cancel);
            e.Cancel = cancel;
        }

        /// <summary>
        /// Delegates to the view model, which starts activation only if a licence code has been
        /// entered.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            ((LicenseWindowViewModel)this.DataContext).OkCommand.Execute(null);
        }
    }
}
