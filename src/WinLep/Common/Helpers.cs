/*
 * SingleInstance lets one process find out whether it is the first to run under a given GUID, and
 * lets later processes hand a text message to that first one. It uses a named mutex for the check
 * and a named pipe with the same GUID name for messages. The first instance calls StartListening,
 * and any later instance calls SendMessage. Helpers holds static utilities: size formatting,
 * URI-based relative paths, WPF message boxes, hashing, per-user registry association, extension
 * checks and WPF resource lookup. RECT is a plain four-int struct laid out for interop.
 */
using System.IO.Pipes;
using System.Security.Principal;
using System.Security.AccessControl;
using System.IO;
using System.Text;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Web;
using Microsoft.Win32;
using System.Windows;
using System.Threading.Tasks;
using System.Threading;
using LeptonUI;
using LeptonUI.Strings;
using System.Globalization;

namespace WinLep.Common
{
    /// <summary>
    /// Pairs a mutex for detecting the first instance with a pipe that sends it messages, both
    /// named by the same GUID string.
    /// </summary>
    sealed class SingleInstance : IDisposable
    {
        /// <summary>
        /// Holds the createdNew result of the mutex constructor, so it is true only in the process
        /// that created the mutex.
        /// </summary>
        readonly bool _isFirstInstance;
        Mutex _mutex;
        Guid _id;
        public event EventHandler<LeptonUI.GenericEventArgs<string>> MessageReceived;

        public SingleInstance(Guid id)
        {
            _id = id;
            // The mutex is only created, and ownership only granted, when no mutex of this name
            // exists yet.
            _mutex = new Mutex(true, _id.ToString(), out _isFirstInstance);
        }

        public bool IsFirstInstance()
        {
            return _isFirstInstance;
        }

        public void Dispose()
        {
            // Only the owning first instance releases the mutex. ReleaseMutex throws if the
            // calling thread is not the thread that ran the constructor.
            if (_mutex != null)
                if (_isFirstInstance)
                {
                    _mutex.ReleaseMutex();
                    _mutex.Close();
                    _mutex = null;
                }
        }

        /// <summary>
        /// Waits up to 200 ms for a listener. Any failure, such as no first instance listening, is
        /// swallowed, so the message is silently dropped.
        /// </summary>
        public void SendMessage(string message)
        {
            try
            {
                var client = new NamedPipeClientStream(_id.ToString());

                // Disposing the writer flushes the line and closes the client stream, which ends
                // the connection the listener reads until.
                using (var writer = new StreamWriter(client))
                {
                    client.Connect(200);
                    writer.WriteLine(message);
                }
            }
            catch (Exception) { }
        }

        public void StartListening()
        {
            // Listen loops forever on a thread-pool task. It is started once by the first
            // instance.
            Task.Factory.StartNew(Listen);
        }

        /// <summary>
        /// Runs on the listener's background thread, so handlers that touch WPF objects must
        /// marshal to the UI thread themselves.
        /// </summary>
        public void OnMessageReceived(object data)
        {
            if (MessageReceived != null)
            {
                if (data == null)
                    data = string.Empty;

                MessageReceived.Invoke(this, new LeptonUI.GenericEventArgs<string> { Data = data.ToString() });
            }
        }

        private void Listen()
        {
            var security = new PipeSecurity();

            SecurityIdentifier currentUser;
            using (var identity = WindowsIdentity.GetCurrent())
                currentUser = identity.User;

            var rule = new PipeAccessRule(currentUser, PipeAccessRights.ReadWrite, AccessControlType.Allow);

            security.AddAccessRule(rule);

            // Allows one server instance with 1024-byte buffers. The access rule grants read/write
            // to the current Windows user.
            var server = new NamedPipeServerStream(_id.ToString(), PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 1024, 1024, security);

            // One reader wraps the server for its whole life. The same pipe instance is reused for
            // every client.
            using (var reader = new StreamReader(server))
            {
                while (true)
                {
                    server.WaitForConnection();
                    var message = string.Empty;
                    // Lines are joined with no separator, so a sent "a\nb" arrives as "ab". A null
                    // from ReadLine at end of stream appends nothing.
                    while (server.IsConnected)
                        message += reader.ReadLine();
                    
                    OnMessageReceived(message);
                    // Disconnecting frees the single pipe instance so the next WaitForConnection
                    // can accept another client.
                    server.Disconnect();
                }
            }
        }
    }

    internal class Helpers
    {
        [DllImport("shell32.dll", EntryPoint = "SHChangeNotify", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        static string _cultureText;
        internal static string BytesText => "bytes";
        internal static string KilobytesText => "Kilobytes";
        internal static string MegabytesText => "Megabytes";
        internal static string CultureText => _cultureText;
        internal static string FolderText => "Folder";
        internal static string FileText => "File";

        static Helpers()
        {
            // Captured once, when the class is first used, for example "culture-en-US". Later
            // culture changes are not picked up.
            _cultureText = "culture-" + CultureInfo.CurrentCulture.Name;
        }

        public static string FormatSize(long size)
        {
            string[] units;
            // Zero and negative sizes return an empty string before any unit lookup happens.
            if (size > 0)
                units = new string[] {
    StringTable.Get(4110),
    StringTable.Get(4118),
    StringTable.Get(4128),
    StringTable.Get(4138),
    StringTable.Get(4148),
    StringTable.Get(4158),
    StringTable.Get(4168)
};
            else
                return "";
            var absolute = Math.Abs(size);
            // The base-1024 exponent selects the unit. For 1536, log1024 is about 1.06, so order
            // is 1 and the value is 1.5, giving "1.5" plus units[1].
            var order = Convert.ToInt32(Math.Floor(Math.Log(absolute, 1024)));
            var value = Math.Round(absolute / Math.Pow(1024, order), 1);
            return (Math.Sign(size) * value) + units[order];
        }

        public static bool IsFile(string path)
        {
            // Anything without the Directory attribute counts as a file. A missing path makes
            // GetAttributes throw.
            if ((FileAttributes.Directory & File.GetAttributes(path)) == FileAttributes.Directory)
                return false;

            return true;
        }

        public static string GetRelativePath(string fromPath, string toPath)
        {
            Uri fromUri, toUri;

            if (string.IsNullOrEmpty(fromPath))
                throw new ArgumentNullException("fromPath");

            if (string.IsNullOrEmpty(toPath))
                throw new ArgumentNullException("toPath");

            // A directory needs a trailing separator or MakeRelativeUri resolves against its
            // parent. From C:\a\b to C:\a\b\c.txt gives "b/c.txt" without it and "c.txt" with it.
            // IsFile requires fromPath to exist.
            if (fromPath.EndsWith(Path.DirectorySeparatorChar.ToString()) == false)
                if (!IsFile(fromPath))
                    fromPath += Path.DirectorySeparatorChar;

            fromUri = new Uri(fromPath);
            toUri = new Uri(toPath);

            // Paths under different URI schemes cannot be related, so the target is returned
            // unchanged.
            if (fromUri.Scheme != toUri.Scheme)
                return toPath;

            // MakeRelativeUri percent-escapes its result, so it is unescaped back into plain path
            // text.
            var relativePath = Uri.UnescapeDataString(fromUri.MakeRelativeUri(toUri).ToString());

            // For the scheme named in the table, forward slashes are turned back into the platform
            // separator.
            if (toUri.Scheme.Equals(StringTable.Get(4214), StringComparison.InvariantCultureIgnoreCase))
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            return relativePath;
        }

        /// <summary>
        /// Returns true only when Yes is clicked, so the OK-only variant always returns false. The
        /// alert flag switches the OK icon to Exclamation.
        /// </summary>
        public static bool ShowMessage(string message, string title, bool yesno, bool alert = false, Window owner=null)
        {
            MessageBoxResult _result;
            if(yesno)
                _result = owner != null ? MessageBox.Show(owner, message, title, MessageBoxButton.YesNo, MessageBoxImage.Question) : MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question);
            else
                _result = owner != null ? MessageBox.Show(owner, message, title, MessageBoxButton.OK, alert == true ? MessageBoxImage.Exclamation : MessageBoxImage.Information) : MessageBox.Show(message, title, MessageBoxButton.OK, alert == true ? MessageBoxImage.Exclamation : MessageBoxImage.Information);
            if (_result == MessageBoxResult.Yes)
                return true;

            return false;
        }

        public static string Md5Hash(string input)
        {
            var md5 = MD5.Create();
            // ASCII encoding replaces non-ASCII characters with '?'. The result is 32 lowercase
            // hex characters.
            var inputBytes = Encoding.ASCII.GetBytes(input);
            var hashBytes = md5.ComputeHash(inputBytes);
            var builder = new StringBuilder();

            for (int i = 0; i < hashBytes.Length; i++)
                builder.Append(hashBytes[i].ToString("x2"));

            return builder.ToString();
        }

        /// <summary>
        /// Writes several keys under a current-user classes subkey opened for writing, including a
        /// command that embeds this assembly's path. Any exception, including a null classes key,
        /// closes open keys, logs to the console and returns false.
        /// </summary>
        public static bool RegisterFileAssociation(string extension)
        {
            RegistryKey key = null;
            RegistryKey classesKey = null;
            try
            {
                classesKey = Registry.CurrentUser.OpenSubKey(StringTable.Get(4234), true);


                key = classesKey.CreateSubKey(StringTable.Get(4270) + extension);
                key.SetValue("", StringTable.Get(4276));
                key.SetValue(StringTable.Get(4300), StringTable.Get(4328));
                key.Close();

                key = classesKey.CreateSubKey(StringTable.Get(4276));
                key.SetValue(StringTable.Get(4372), 0x00010000);
                key.SetValue("", StringTable.Get(4394));
                key.Close();

                key = classesKey.CreateSubKey(StringTable.Get(4422));
                key.SetValue("", Assembly.GetExecutingAssembly().Location);
                key.Close();

                key = classesKey.CreateSubKey(StringTable.Get(4470));
                key.SetValue("", StringTable.Get(1668) + Assembly.GetExecutingAssembly().Location + StringTable.Get(4532));
                key.Close();

                // An existing subtree with this name is removed entirely.
                key = classesKey.OpenSubKey(StringTable.Get(4546));

                if (key != null)
                {
                    classesKey.DeleteSubKeyTree(StringTable.Get(4546));
                    key.Close();
                }

                classesKey.Close();
                RegistryKey currentUser = Registry.CurrentUser;
                RegistryKey explorerKey = currentUser.CreateSubKey(StringTable.Get(4608) + extension);
                currentUser.Close();

                if (explorerKey != null)
                {
                    // CreateSubKey makes the per-extension key if it is missing. DeleteValue is
                    // told not to throw when the value is absent.
                    explorerKey.DeleteValue(StringTable.Get(4734), false);
                    explorerKey.Close();
                }
            }
            catch
            {
                if (key != null)
                    key.Close();
                if (classesKey != null)
                    classesKey.Close();

                Console.WriteLine(StringTable.Get(4760));
                return false;
            }
            return true;
        }

        internal static string HashString(string text)
        {
            var bytes = new UTF8Encoding().GetBytes(text);
            var algorithm = CryptoConfig.CreateFromName(StringTable.Get(4814)) as HashAlgorithm;

            var hash = algorithm.ComputeHash(bytes);
            // BitConverter yields uppercase hex pairs joined by a separator. The table string is
            // stripped and the rest lowercased.
            return BitConverter.ToString(hash).Replace(StringTable.Get(1006), string.Empty).ToLower();
        }

        public static bool IsSupportedExtension(string path)
        {
            // The comparison is case-insensitive through ToLower. GetExtension includes the
            // leading dot and returns an empty string when there is no extension.
            var extension = Path.GetExtension(path).ToLower();

            if (extension != StringTable.Get(1694) && extension != StringTable.Get(1820))
                return false;

            return true;
        }

        internal static string GetResourceString(string key)
        {
            try
            {
                // A missing key falls back to the key itself. Exceptions, such as no current
                // Application or a non-string resource, yield an empty string.
                var resource = Application.Current.TryFindResource(key);

                if (resource == null)
                    return key;
                return (string)resource;
            }
            catch
            {
                return "";
            }
        }

        public static string GetResourceString(string key, object[] args)
        {
            // If the lookup fell back to the key, the key itself is used as the format string.
            return string.Format(GetResourceString(key), args);
        }
    }
}


namespace LeptonUI
{
    /// <summary>
    /// Sequential layout keeps the four ints in Left, Top, Right, Bottom order for native interop.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left, Top, Right, Bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
