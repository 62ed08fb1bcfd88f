namespace WinLep
{
    /// <summary>
    /// Counts and byte sizes of a batch run; one instance is updated and handed on after each file.
    /// </summary>
    internal class ProgressInfo
    {
        public int FileCount;
        public long TotalSize;
        public int ProcessedCount;
        public long ProcessedSize;
        public long ResultSize;
        public string CurrentFile;
    }

    internal class FinishedInfo
    {
        public bool Success;
        public string Message;
        public ProgressInfo Progress;
    }

    internal delegate void ProgressHandler(ProgressInfo progress);

    internal delegate void FinishedHandler(FinishedInfo info);
}
