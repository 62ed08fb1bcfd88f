/*
 * Holds the state of a compress-or-extract form for data binding: source and target folders, a
 * delete-source option, a subfolder option and a mode flag. Settable properties other than
 * OperationIsCompress store through ViewModelBase.Set, which raises PropertyChanged when the value
 * changes. OperationType and OperationSubfolders are read-only labels worked out from
 * OperationIsCompress on every read. Setting SourceFolder also updates IsFolder, so the two stay
 * in step.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace LeptonUI.ViewModel
{
    public class WindowsConfigCompressViewModel : ViewModelBase
    {
        public const string LabelTypePropertyName = "OperationType";
        public const string OperationSubfoldersPropertyName = "OperationSubfolders";
        private bool operationIsCompress;
        /// <summary>
        /// Each name constant holds the string that its property passes as a literal to Set, so
        /// renaming a property means changing both.
        /// </summary>
        public const string textBoxSourcePropertyName = "SourceFolder";
        private string sourceFolder;
        public const string textBoxTargetFolderPropertyName = "TargetFolder";
        private string targetFolder;
        public const string checkboxDeleteSourcePropertyName = "DeleteSource";
        private bool deleteSource;
        public const string isFolderPropertyName = "IsFolder";
        private bool isFolder;
        public const string compressSubFoldersPropertyName = "CompressSubFolders";
        private bool compressSubFolders;

        public string OperationType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Worked out on every read from OperationIsCompress: true gives "Compress", false
                // gives "Extract".
                if (!OperationIsCompress)
                {
                    return "Extract";
                }
                return "Compress";
            }
        }

        public string OperationSubfolders
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!OperationIsCompress)
                {
                    return "Extract subfolders";
                }
                return "Compress subfolders";
            }
        }

        public bool OperationIsCompress
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return operationIsCompress;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                operationIsCompress = value;
            }
        }

        public string SourceFolder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return sourceFolder;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Set stores the value and raises PropertyChanged only when it differs from the
                // current one; the false argument sends no Messenger broadcast.
                base.Set<string>("SourceFolder", ref sourceFolder, value, false);
                // Runs on every set. An empty string makes IsFolder false, and any other value,
                // null included, makes it true. IsFolder's own Set then skips notifying if nothing
                // changed.
                IsFolder = !"".Equals(value);
            }
        }

        public string TargetFolder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return targetFolder;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.Set<string>("TargetFolder", ref targetFolder, value, false);
            }
        }

        public bool DeleteSource
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return deleteSource;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.Set<bool>("DeleteSource", ref deleteSource, value, false);
            }
        }

        public bool IsFolder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return isFolder;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Reached both directly and from the SourceFolder setter; either way the
                // notification goes out under "IsFolder".
                base.Set<bool>("IsFolder", ref isFolder, value, false);
            }
        }

        public bool CompressSubFolders
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return compressSubFolders;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.Set<bool>("CompressSubFolders", ref compressSubFolders, value, false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WindowsConfigCompressViewModel()
        {
            // The backing fields are written directly, so construction raises no PropertyChanged.
            // Both folders start at the user's Pictures folder, and isFolder starts true to match
            // a non-empty source.
            this.sourceFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            this.targetFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            this.isFolder = true;
        }
    }
}
