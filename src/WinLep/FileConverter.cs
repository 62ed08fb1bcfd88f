/*
 * Converts files by running an external tool from the application's base directory, then copying
 * the source's UTC last-write time onto the output and returning the output's length, or -1 when
 * the output cannot be opened. CompressFile and DecompressFile build the same command line and
 * differ in the default output extension and in CompressFile deleting an empty result.
 * DecompressToBytes and DecompressToTempFile wrap DecompressFile to return the output either as
 * bytes or as a path in a temp folder. For batches, CompressAsync or DecompressAsync start a
 * thread running ProcessFiles, which lists the files and raises Progress once after totalling
 * sizes and again after each file. It raises Finished when listing fails, when a target folder
 * cannot be created, or when the loop ends; Cancel sets a flag that the loop checks before each
 * file.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using LeptonUI.Runtime;
using LeptonUI.Strings;
using WinLep.Common;

namespace WinLep
{
    /// <summary>
    /// Instances hold the cancel flag and the events for batch runs, while the single-file helpers
    /// are static and need no instance.
    /// </summary>
    internal class FileConverter
    {
        /// <summary>
        /// Set by Cancel and reset to false at the start of each ProcessFiles run, so a Cancel made
        /// before a run begins does not stop that run.
        /// </summary>
        private bool cancelRequested;

        /// <summary>
        /// Raised on the worker thread, and every call passes the same ProgressInfo instance, which
        /// is updated in place between calls.
        /// </summary>
        public event ProgressHandler Progress;

        /// <summary>
        /// Success is true only when every file gave a positive length; otherwise Message holds an
        /// exception message, a prefix plus a folder path, or the failed paths separated by
        /// newlines.
        /// </summary>
        public event FinishedHandler Finished;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FileConverter()
        {
            Bootstrap.Initialize();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long CompressFile(string sourcePath, string targetPath = null)
        {
            // With no target, the output goes beside the source with its extension swapped, so
            // C:\a\b.txt becomes C:\a\b with the compressed extension.
            if (string.IsNullOrEmpty(targetPath))
                targetPath = System.IO.Path.ChangeExtension(sourcePath, StringTable.Get(1634));
            var sourceInfo = new System.IO.FileInfo(sourcePath);
            // Read before the tool runs so that the output can be given the source's timestamp
            // afterwards.
            var lastWriteTime = sourceInfo.LastWriteTimeUtc;
            var toolPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, StringTable.Get(1644));
            var process = new System.Diagnostics.Process();
            process.StartInfo.FileName = toolPath;
            // The paths are inserted as given between fixed pieces from the string table, and
            // DecompressFile builds the same shape; only the paths differ.
            process.StartInfo.Arguments = StringTable.Get(1668) + sourcePath + StringTable.Get(1674) + targetPath + StringTable.Get(1668);
            process.StartInfo.WorkingDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            process.EnableRaisingEvents = false;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.Start();
            process.BeginOutputReadLine();
            var errorReader = process.StandardError;
            // Stdout is drained in the background and stderr is read to its end before waiting,
            // so the tool cannot stall on a full pipe. Their lines are discarded.
            do
            {
                errorReader.ReadLine();
            } while (!errorReader.EndOfStream);
            // Waits at most 15 seconds, counted from when stderr reaches its end.
            process.WaitForExit(15000);
            int exitCode = process.ExitCode;
            process.Close();
            try
            {
                // Setting LastWriteTimeUtc on a missing file throws, so a run that wrote no output
                // ends in the catch and returns -1.
                var targetInfo = new System.IO.FileInfo(targetPath);
                targetInfo.LastWriteTimeUtc = lastWriteTime;
                var length = targetInfo.Length;
                // A zero-length output is deleted so no empty file is left behind; the 0 returned
                // is treated as failure by callers, just like -1.
                if (length <= 0)
                {
                    try { System.IO.File.Delete(targetPath); } catch { }
                }
                return length;
            }
            catch
            {
                return -1;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void Cancel()
        {
            cancelRequested = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long DecompressFile(string sourcePath, string targetPath = null)
        {
            if (string.IsNullOrEmpty(targetPath))
                targetPath = System.IO.Path.ChangeExtension(sourcePath, StringTable.Get(1684));
            var sourceInfo = new System.IO.FileInfo(sourcePath);
            var lastWriteTime = sourceInfo.LastWriteTimeUtc;
            var toolPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, StringTable.Get(1644));
            var process = new System.Diagnostics.Process();
            process.StartInfo.FileName = toolPath;
            process.StartInfo.Arguments = StringTable.Get(1668) + sourcePath + StringTable.Get(1674) + targetPath + StringTable.Get(1668);
            process.StartInfo.WorkingDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            process.EnableRaisingEvents = false;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.Start();
            process.BeginOutputReadLine();
            var errorReader = process.StandardError;
            do
            {
                errorReader.ReadLine();
            } while (!errorReader.EndOfStream);
            process.WaitForExit(15000);
            int exitCode = process.ExitCode;
            process.Close();
            try
            {
                var targetInfo = new System.IO.FileInfo(targetPath);
                targetInfo.LastWriteTimeUtc = lastWriteTime;
                // Unlike CompressFile, an empty output is kept and its length of 0 is returned.
                return targetInfo.Length;
            }
            catch
            {
                return -1;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static byte[] DecompressToBytes(string sourcePath)
        {
            byte[] result = null;
            // A new GUID for each call gives every call its own temp file, so concurrent calls do
            // not collide.
            var tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString() + StringTable.Get(1694));
            var length = DecompressFile(sourcePath, tempPath);
            // On 0 or -1 the result stays null; the temp file is deleted either way.
            if (length > 0)
            {
                result = System.IO.File.ReadAllBytes(tempPath);
            }
            try { System.IO.File.Delete(tempPath); } catch { }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetTempFilePath(string sourcePath)
        {
            // The same source path always maps to the same file name, so decompressing it again
            // overwrites the earlier copy.
            string name = Helpers.Md5Hash(sourcePath);
            var tempFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), StringTable.Get(1706));
            if (!System.IO.Directory.Exists(tempFolder))
            {
                System.IO.Directory.CreateDirectory(tempFolder);
            }
            return System.IO.Path.Combine(tempFolder, name + StringTable.Get(1694));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string DecompressToTempFile(string sourcePath)
        {
            var tempPath = GetTempFilePath(sourcePath);
            var length = DecompressFile(sourcePath, tempPath);
            if (length > 0)
            {
                return tempPath;
            }
            // An empty string signals failure, but a zero-length output from DecompressFile is
            // still left at the temp path.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CompressAsync(string folder, bool subfolders, bool deleteOriginal, string targetFolder)
        {
            // Returns at once; results arrive only through Progress and Finished, raised on the
            // new thread.
            new System.Threading.Thread(() => { ProcessFiles(true, folder, subfolders, deleteOriginal, targetFolder); }).Start();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DecompressAsync(string folder, bool subfolders, bool deleteOriginal, string targetFolder)
        {
            new System.Threading.Thread(() => { ProcessFiles(false, folder, subfolders, deleteOriginal, targetFolder); }).Start();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessFiles(bool compress, string folder, bool subfolders, bool deleteOriginal, string targetFolder)
        {
            // When this flag is set the run returns without raising any event.
            if (StringTable.GetFlag(16))
            {
                return;
            }
            int failedCount = 0;
            string failedFiles = "";
            ProgressInfo progress = new ProgressInfo();
            cancelRequested = false;
            string[] files;
            try
            {
                // Throws for a path that does not exist, which sends control to the catch below.
                System.IO.File.GetAttributes(folder);
                if (Helpers.IsFile(folder))
                {
                    files = new string[] { folder };
                }
                else
                {
                    // The search pattern depends on the mode, so compressing and decompressing
                    // pick different files from the same folder.
                    files = System.IO.Directory.GetFiles(folder, compress ? StringTable.Get(1736) : StringTable.Get(1722), subfolders ? System.IO.SearchOption.AllDirectories : System.IO.SearchOption.TopDirectoryOnly);
                }
            }
            catch (System.Exception e)
            {
                // A path that does not exist or cannot be read fails the run before any progress.
                if (Finished != null) Finished(new FinishedInfo() { Success = false, Message = e.Message, Progress = progress });
                return;
            }
            progress.FileCount = files.Length;
            progress.TotalSize = 0;
            progress.ProcessedCount = 0;
            progress.ProcessedSize = 0;
            progress.ResultSize = 0;
            // Sizes are totalled first so the first Progress call carries the full TotalSize with
            // nothing processed yet.
            foreach (var path in files)
            {
                var info = new System.IO.FileInfo(path);
                progress.TotalSize += info.Length;
            }
            if (Progress != null) Progress(progress);
            foreach (var file in files)
            {
                // Checked only between files, so a file already being converted is finished first;
                // after a break, Finished still reports Success when no file had failed so far.
                if (cancelRequested)
                {
                    break;
                }
                string fileName = System.IO.Path.GetFileName(file);
                string targetPath;
                string targetDirectory;
                if (subfolders)
                {
                    // Keeps the subfolder layout: folder C:\in, file C:\in\a\x.txt and target
                    // D:\out give D:\out\a\x.txt before the extension changes.
                    string relativePath = Helpers.GetRelativePath(folder, file);
                    targetPath = System.IO.Path.Combine(targetFolder, relativePath);
                }
                else
                {
                    targetPath = System.IO.Path.Combine(targetFolder, fileName);
                }
                targetDirectory = System.IO.Path.GetDirectoryName(targetPath);
                if (!System.IO.Directory.Exists(targetDirectory))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(targetDirectory);
                    }
                    catch
                    {
                        // A folder that cannot be created stops the whole run, and the remaining
                        // files are skipped.
                        if (Finished != null) Finished(new FinishedInfo() { Success = false, Message = StringTable.Get(1750) + targetDirectory, Progress = progress });
                        return;
                    }
                }
                long resultLength;
                if (compress)
                {
                    targetPath = System.IO.Path.ChangeExtension(targetPath, StringTable.Get(1634));
                    resultLength = CompressFile(file, targetPath);
                }
                else
                {
                    targetPath = System.IO.Path.ChangeExtension(targetPath, StringTable.Get(1684));
                    resultLength = DecompressFile(file, targetPath);
                }
                // Both 0 (empty output) and -1 (no output) count as failures.
                if (resultLength <= 0)
                {
                    failedCount++;
                    failedFiles += file + System.Environment.NewLine;
                }
                // The source length is added even for failed files, so ProcessedSize reaches
                // TotalSize when every file has been visited; Math.Max keeps a -1 result from
                // lowering ResultSize.
                var sourceInfo = new System.IO.FileInfo(file);
                progress.ProcessedSize += sourceInfo.Length;
                progress.ResultSize += System.Math.Max(resultLength, 0);
                progress.CurrentFile = file;
                progress.ProcessedCount++;
                if (Progress != null) Progress(progress);
                // The original is deleted only after a positive result, so failed files are kept.
                if (deleteOriginal && resultLength > 0)
                {
                    try { System.IO.File.Delete(file); } catch { }
                }
            }
            if (failedCount == 0)
            {
                if (Finished != null) Finished(new FinishedInfo() { Success = true, Progress = progress });
                return;
            }
            else
            {
                if (Finished != null) Finished(new FinishedInfo() { Success = false, Message = failedFiles, Progress = progress });
            }
        }
    }
}
