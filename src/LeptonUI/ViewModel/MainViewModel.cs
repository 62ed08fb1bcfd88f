/*
 * Holds the .lep and .jpg images of one folder plus the index of the selected one, and derives the
 * window title and the enable flags from the selected file. OpenFile fills the gallery from the
 * chosen file's directory, selects that file, then points a FileSystemWatcher at the directory.
 * Watcher callbacks are sent to the UI thread, where they add, rename or remove gallery entries.
 * Every derived property reads GetCurrentFile, which returns an empty string when nothing is
 * selected.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using WinLep.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace LeptonUI.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private ObservableCollection<MyImage> _pictureGallery;
        private FileSystemWatcher _fileWatcher;
        private string _registeredInfo;
        private int _currentIndex;

        public string RegisteredInfo
        {
            get { return _registeredInfo; }
            set 
            {
                _registeredInfo = value;
                // Title is the only other property built from this value, so it is the one
                // re-announced.
                RaisePropertyChanged("Title");
            }
        }

        public ObservableCollection<MyImage> PictureGallery
        {
            get { return _pictureGallery; }
            set { Set("PictureGallery", ref _pictureGallery, value); }
        }

        public int CurrentIndex
        {
            get { return _currentIndex; }
            set { 
                // Title and the four flags all depend on the selected index, so each is
                // re-announced after the index changes so that bindings read them again.
                Set("CurrentIndex", ref _currentIndex, value);
                this.RaisePropertyChanged("Title");
                this.RaisePropertyChanged("HasAFileOpened");
                this.RaisePropertyChanged("NotHasAFileOpened");
                this.RaisePropertyChanged("CanUncompressFile");
                this.RaisePropertyChanged("CanCompressFile");
            }
        }

        public string Title
        {
            get {
                string file = GetCurrentFile();
                // An empty string means no selection, for example an empty gallery or an index of
                // -1.
                if (file.Length > 0)
                {
                    return Path.GetFileName(file) + " - " + RegisteredInfo;
                }
                else
                {
                    return "Lepton UI Thumbnail Viewer - " + RegisteredInfo;
                }
            }
        }

        public bool HasAFileOpened
        {
            get
            {
                return (GetCurrentFile().Length > 0);
            }
        }

        public bool NotHasAFileOpened
        {
            get
            {
                return !HasAFileOpened;
            }
        }

        public bool CanUncompressFile
        {
            get
            {
                string file = GetCurrentFile();
                string extension = Path.GetExtension(file);

                // The length check comes first because GetExtension returns an empty extension for
                // an empty path; for "C:\pics\a.LEP" the extension ".LEP" lowercases to ".lep", so
                // this is true.
                return (file.Length > 0 && extension.ToLower() == ".lep");
            }
        }
        
        public bool CanCompressFile
        {
            get
            {
                string file = GetCurrentFile();
                string extension = Path.GetExtension(file);

                return (file.Length > 0 && extension.ToLower() == ".jpg");
            }
        }

        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel()
        {
            PictureGallery = new ObservableCollection<MyImage>();
            // The watcher starts disabled because it has no folder yet; OpenFile sets its Path and
            // enables it. Only create, delete and rename events have handlers.
            this._fileWatcher = new FileSystemWatcher();
            this._fileWatcher.IncludeSubdirectories = false;
            this._fileWatcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName;
            this._fileWatcher.Filter = "*.*";
            this._fileWatcher.Renamed += OnRename;
            this._fileWatcher.Deleted += OnChanged;
            this._fileWatcher.Created += OnChanged;
            this._fileWatcher.EnableRaisingEvents = false;
        }

        public string GetCurrentFile()
        {
            string file;
            // An out-of-range index makes the indexer throw, and the catch turns that into an
            // empty string; with 3 images and CurrentIndex -1 the result is "".
            if (PictureGallery.Count > 0)
            {
                try{
                    file = PictureGallery[CurrentIndex].OriginalFile;
                }catch{
                    file = "";
                }
            }else{
                return "";
            }
            return file;
        }

        internal void OpenLEPFile(string file)
        {
            OpenFile(file);
        }

        public void OpenFile(string file)
        {
            string path = Path.GetDirectoryName(file);

            // Only top-level files are listed, and their extensions are matched without regard to
            // case.
            List<string> fileList = new List<string>(Directory.GetFiles(path, "*.*", SearchOption.TopDirectoryOnly).Where(s => s.EndsWith(".lep", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)));
            // Clearing first means a second OpenFile replaces the previous folder's images instead
            // of appending to them.
            PictureGallery.Clear();
            foreach (string f in fileList)
            {
                PictureGallery.Add(new MyImage(f));
            }



            // IndexOf compares strings exactly, so if the given path is spelled differently from
            // the listed one, the index is -1 and the view shows no file opened.
            CurrentIndex = fileList.IndexOf(file);

            _fileWatcher.Path = path;
            _fileWatcher.EnableRaisingEvents = true;

        }

        private void OnRename(object sender, RenamedEventArgs e)
        {
            // The event is filtered on the old name, so a file renamed from an unsupported name to
            // a supported one is not added.
            if (Helpers.IsSupportedExtension(e.OldFullPath))
            {
                // Watcher events arrive off the UI thread, and the bound collection has to be
                // changed on the UI thread.
                DispatcherHelper.CheckBeginInvokeOnUI(
                     () =>
                     {
                         if (e.ChangeType == WatcherChangeTypes.Renamed)
                         {
                             var picture = PictureGallery.First(image => image.OriginalFile == e.OldFullPath);
                             // A rename to another supported name updates the entry in place; a
                             // rename to any other name drops the entry.
                             if (Helpers.IsSupportedExtension(e.FullPath))
                             {
                                 picture.OriginalFile = e.FullPath;
                             }
                             else
                             {
                                 PictureGallery.Remove(picture);
                             }
                         }
                     });
            }
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            if (Helpers.IsSupportedExtension(e.FullPath))
            {
                DispatcherHelper.CheckBeginInvokeOnUI(
                    () =>
                    {
                        if (e.ChangeType == WatcherChangeTypes.Deleted)
                        {
                            var picture = PictureGallery.First(image => image.OriginalFile == e.FullPath);
                            PictureGallery.Remove(picture);
                        }
                        else if (e.ChangeType == WatcherChangeTypes.Created)
                        {
                            var image = new MyImage(e.FullPath);
                            // New files are appended at the end, not placed in the folder listing
                            // order.
                            PictureGallery.Add(image);
                        }
                    });
            }
        }
    }
}
