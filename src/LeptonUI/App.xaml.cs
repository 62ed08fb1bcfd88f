/*
 * Runs the WPF application as a single instance. The first process listens for messages from later
 * launches, and each message is a file path it opens through the main view model. A later launch
 * forwards its first argument to the running process and exits. The first process then merges a
 * culture-dependent resource dictionary, shows the main window and opens any files given on the
 * command line. On exit it forces a garbage collection and deletes a temp folder, ignoring any
 * failure.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using LeptonUI.Strings;
using WinLep.Common;



using LeptonUI.ViewModel;
using CommonServiceLocator;

namespace LeptonUI
{
    /// <summary>
    ///     Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Static, so it is created once per process by the static constructor and shared by
        /// OnStartup and the message handler.
        /// </summary>
        private static readonly SingleInstance _singleInstanceApp;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static App()
        {
            _singleInstanceApp =
                new SingleInstance(new Guid(StringTable.Get(5596)));
            // Captures the dispatcher of the thread running the type initializer, before any
            // window or view model is built.
            DispatcherHelper.Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            //Check for an instance already running before setting up WPF objects
            if (_singleInstanceApp.IsFirstInstance())
            {
                //Raised from single instance, show popup on next instance
                _singleInstanceApp.MessageReceived += instance_MessageReceived;
                // The handler is attached before listening starts, so no incoming message arrives
                // without a subscriber.
                _singleInstanceApp.StartListening();

            }
            else
            {
                // Stays empty when there are no arguments, so the running instance still receives
                // a message.
                string instanceMessage = string.Empty;
                if (e.Args.Length > 0)
                {
                    instanceMessage = e.Args[0];
                }

                _singleInstanceApp.SendMessage(instanceMessage);

                //Close application if a single instance is already open
                Environment.Exit(0);
                return;
            }

            Console.WriteLine(StringTable.Get(1634));

            //Setup WPF dependancies
            LoadResourceDictionaries();
            // The window is shown first and then receives every argument, not just the first.
            var mainWindow = new MainWindow();
            mainWindow.Show();
            mainWindow.OpenFromCommandLine(e.Args);


        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadResourceDictionaries()
        {
            //Merge language resource files
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var languageResources = new ResourceDictionary();
            string culture = Thread.CurrentThread.CurrentCulture.ToString();
            // Only an exact match on the culture name selects the first dictionary; every other
            // culture gets the second.
            if (culture == StringTable.Get(5672))
            {
                languageResources.Source = new Uri(path + StringTable.Get(5686));
            }
            else
            {
                languageResources.Source = new Uri(path + StringTable.Get(5746));
            }

            Resources.MergedDictionaries.Add(languageResources);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void instance_MessageReceived(object sender, GenericEventArgs<string> e)
        {
            // The task hands the work to the UI thread so the listener does not wait on it; the
            // view model must be registered with the service locator.
            new Task(() => Current.Dispatcher.Invoke(
                     new Action(() => ServiceLocator.Current.GetInstance<MainViewModel>().OpenLEPFile(e.Data)))).Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            //Cleanup any remaining threads and GDI resources.
            GC.Collect();
            // Waiting lets pending finalizers run before the temp folder is removed.
            GC.WaitForPendingFinalizers();

            try
            {
                string tempFolder = Path.Combine(Path.GetTempPath(), StringTable.Get(1706));
                if (Directory.Exists(tempFolder))
                {
                    // Deletes recursively; any exception is swallowed so shutdown continues.
                    Directory.Delete(tempFolder, true);
                }
            }
            catch
            {
            }
        }
    }
}
