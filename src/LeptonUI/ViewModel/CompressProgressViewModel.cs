/*
 * Runs one compress or decompress job over a source folder through a FileConverter, using the
 * settings held by the configuration view model. It turns the converter's progress callbacks into
 * display strings, which the view reads through properties that raise change notifications. When
 * the job finishes, it shows a result message and then raises OperationFinished. Callers construct
 * the view model and call Start; Abort depends on the converter that Start creates.
 */
using System;
using GalaSoft.MvvmLight;
using LeptonUI.Runtime;
using WinLep;
using WinLep.Common;

namespace LeptonUI.ViewModel
{
    class CompressProgressViewModel : ViewModelBase
    {

        /// <summary>
        /// OperationIsCompress is read here in three places: when Start picks the converter call,
        /// when the finish message is chosen, and by OperationType. Changing it mid-run would give
        /// mismatched wording.
        /// </summary>
        private WindowsConfigCompressViewModel configViewModel;
        private FileConverter compressor;
        /// <summary>
        /// Set by Start and used as the base for the elapsed time in every remaining-time estimate.
        /// </summary>
        private DateTime startTime;

        /// <summary>
        /// Raised after the result message is shown, on both success and failure, with this view
        /// model as the argument.
        /// </summary>
        public event CallbackEvents OperationFinished;

        public CompressProgressViewModel(WindowsConfigCompressViewModel viewModel)
        {
            Bootstrap.Initialize();

            CurrentFile = Helpers.GetResourceString("");
            // Display fields start empty, so the bound view shows blanks until the first progress
            // callback arrives.
            Progress = "";
            IntProgress = "";
            Ratio = "";
            Estimated = "";
            Compressed = "";
            Uncompressed = "";

            configViewModel = viewModel;            
        }
        
        private string currentFile;
        public string CurrentFile {
            get {
                return currentFile;
            }
            set {
                // MVVM Light's Set stores the value and raises PropertyChanged for the named
                // property only when the value differs, so repeated identical progress updates
                // cause no refresh.
                Set ("CurrentFile", ref currentFile, value);
            }
        }
        private string progress;
        public string Progress {
            get {
                return progress;
            }
            set {
                Set ("Progress", ref progress, value);
            }
        }
        private string intProgress;
        public string IntProgress
        {
            get
            {
                return intProgress;
            }
            set
            {
                Set("IntProgress", ref intProgress, value);
            }
        }
        private string ratio;
        public string Ratio
        {
            get
            {
                return ratio;
            }
            set
            {
                Set("Ratio", ref ratio, value);
            }
        }

        private string estimated;
        public string Estimated
        {
            get
            {
                return estimated;
            }
            set
            {
                Set("Estimated", ref estimated, value);
            }
        }

        private string compressed;
        public string Compressed
        {
            get
            {
                return compressed;
            }
            set
            {
                Set("Compressed", ref compressed, value);
            }
        }
        private string uncompressed;
        public string Uncompressed
        {
            get
            {
                return uncompressed;
            }
            set
            {
                Set("Uncompressed", ref uncompressed, value);
            }
        }
        
        /// <summary>
        /// This property is read-only and raises no change notification, because its value comes
        /// only from the configuration's direction flag.
        /// </summary>
        public string OperationType {
            get {
                if (!configViewModel.OperationIsCompress)
                    return Helpers.GetResourceString("Decompression");
                else
                    return Helpers.GetResourceString("Compression ");
            }
        }

        /// <summary>
        /// Each call creates a new converter and subscribes both handlers before starting the run,
        /// so no early event is missed.
        /// </summary>
        public void Start()
        {
            startTime = DateTime.Now;

            compressor = new FileConverter();

            compressor.Progress += compressor_Progress;
            compressor.Finished += compressor_Finished;

            // Both directions pass the same four settings in the same order; only the converter
            // method differs.
            if (configViewModel.OperationIsCompress)
            {
                compressor.CompressAsync(configViewModel.SourceFolder, configViewModel.CompressSubFolders, configViewModel.DeleteSource, configViewModel.TargetFolder);
            }
            else
            {
                compressor.DecompressAsync(configViewModel.SourceFolder, configViewModel.CompressSubFolders, configViewModel.DeleteSource, configViewModel.TargetFolder);
            }
        }

        /// <summary>
        /// Picks one of six resource messages from the success flag, the file count and the
        /// direction, then shows it.
        /// </summary>
        void compressor_Finished(FinishedInfo e)
        {
            string message;
            if (e.Success)
            {
                // A successful run whose FileCount is zero gets the zip-file wording
                // in either direction.
                if (e.Progress.FileCount == 0)
                {
                    if (configViewModel.OperationIsCompress)
                        message = Helpers.GetResourceString("Compression (decompress zip-file) successfully completed.");
                    else
                        message = Helpers.GetResourceString("Decompression (unpack the target file to its subfolder) successfully completed.");
                }
                else
                {
                    if (configViewModel.OperationIsCompress)
                        message = Helpers.GetResourceString("Compression successfully completed.");
                    else
                        message = Helpers.GetResourceString("Decompression successfully completed.");
                }
                Helpers.ShowMessage(message, "", false, false, null);
            }
            else
            {
                if (configViewModel.OperationIsCompress)
                    message = Helpers.GetResourceString("Compression aborted, the destination drive could have been full.") + ": ";
                else
                    message = Helpers.GetResourceString("Decompression aborted, please check the input and (if selecting a zip file) make sure the target folder is accessible/writeable/leptonized.") + ": ";
                // The failure message ends with Message after the colon.
                message += e.Message;
                // The fourth argument is true only on this failure path; the success path passes
                // false.
                Helpers.ShowMessage(message, "", false, true, null);
            }
            // This check skips raising the event when no handler is attached.
            if (OperationFinished != null)
                OperationFinished(this);
        }

        void compressor_Progress(ProgressInfo e)
        {
            CurrentFile = e.CurrentFile;
            // Shown as processed over total files, for example "3 | 10".
            Progress = e.ProcessedCount + " | " + e.FileCount;

            float ratioPercent;

            // When no bytes have been processed yet, the ratio stays at 0 so the division never
            // runs with a zero divisor. For example, 400 result bytes from 1000 processed gives
            // 40.0.
            if (e.ProcessedSize > 0)
                ratioPercent = (float)e.ResultSize / e.ProcessedSize * 100.0f;
            else
                ratioPercent = 0;
            // Both sizes are the running totals so far, passed through FormatSize with a resource
            // label in front.
            Compressed = Helpers.GetResourceString("Compressed") + ": " + Helpers.FormatSize(e.ResultSize);
            Uncompressed = Helpers.GetResourceString("Uncompressed") + ": " + Helpers.FormatSize(e.ProcessedSize);

            // F1 keeps one decimal place, so 40 becomes "40.0%".
            Ratio = ratioPercent.ToString("F1") + "%";

            // Percent of the whole run by bytes: 250 of 1000 gives "25". The int cast truncates,
            // so 99.9 shows as 99. A run with no source bytes shows 0.
            IntProgress = (e.TotalSize > 0 ? (int)((float)e.ProcessedSize / e.TotalSize * 100) : 0).ToString();
     
            TimeSpan elapsed = DateTime.Now - startTime;
            // Remaining time scales elapsed time by bytes left over bytes done: 30 s elapsed with
            // 250 of 1000 bytes done gives 750 * 30000 / 250 = 90000 ms, shown as 00:01:30. With
            // no bytes done yet there is no estimate.
            TimeSpan remaining = e.ProcessedSize > 0 ? TimeSpan.FromMilliseconds(((e.TotalSize - e.ProcessedSize) * elapsed.TotalMilliseconds) / e.ProcessedSize) : TimeSpan.Zero;
            // Rebuilding the TimeSpan from its parts drops the milliseconds, so 90000.7 ms becomes
            // exactly 00:01:30 before formatting.
            TimeSpan estimate = new TimeSpan(remaining.Days, remaining.Hours, remaining.Minutes, remaining.Seconds, 0);

            // A zero estimate clears the field rather than showing 00:00:00. Days lead as
            // 1.02:00:00.
            if (estimate.TotalSeconds > 0)           
                Estimated = estimate.ToString("c");
                else
                Estimated = "";
        }

        /// <summary>
        /// Cancels the converter created by the last Start.
        /// </summary>
        public void Abort()
        {
            compressor.Cancel();
        }

    }
}
