/*
 * Tests FileConverter's temp paths, its background batch run and its single-file calls, which
 * start an external tool. The batch tests wait on an event that Finished sets, with a timeout, so
 * a run that never finishes fails the test instead of hanging it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LeptonUI.Strings;
using WinLep;
using Xunit;

namespace LeptonUI.Tests
{
    public class FileConverterTests
    {
        [Fact]
        public void GetTempFilePath_GivesOnePathASourceInsideTheProgramsTempFolder()
        {
            var first = FileConverter.GetTempFilePath("/pictures/a.lep");
            var second = FileConverter.GetTempFilePath("/pictures/b.lep");

            Assert.Equal(first, FileConverter.GetTempFilePath("/pictures/a.lep"));
            Assert.NotEqual(first, second);
            // The temp path's folder is the system temp folder joined with the name
            // StringTable.Get(1706) returns.
            Assert.Equal(Path.Combine(Path.GetTempPath(), StringTable.Get(1706)), Path.GetDirectoryName(first));
        }

        [Fact]
        public void CompressAsync_OnAFolderWithNothingToPack_ReportsTheEmptyRunAndSucceeds()
        {
            var converter = new FileConverter();
            ProgressInfo progress = null;
            FinishedInfo finished = null;
            var done = new ManualResetEventSlim();
            converter.Progress += info => progress = info;
            converter.Finished += info => { finished = info; done.Set(); };

            converter.CompressAsync(TempFolder.Create(), true, false, TempFolder.Create());

            Assert.True(done.Wait(10000));
            Assert.True(finished.Success);
            // Same instance: Finished hands on the ProgressInfo last given to Progress, and since
            // progress is then read, Progress must be raised even when there is nothing to pack.
            Assert.Same(progress, finished.Progress);
            Assert.Equal(0, progress.FileCount);
            Assert.Equal(0, progress.ProcessedCount);
        }

        [Fact]
        public void CompressAsync_OnAMissingFolder_FinishesWithAFailure()
        {
            var converter = new FileConverter();
            FinishedInfo finished = null;
            var done = new ManualResetEventSlim();
            converter.Finished += info => { finished = info; done.Set(); };

            // The folder inside a new temp folder is never created.
            converter.CompressAsync(Path.Combine(TempFolder.Create(), "missing"), false, false, TempFolder.Create());

            Assert.True(done.Wait(10000));
            Assert.False(finished.Success);
            Assert.Equal(0, finished.Progress.ProcessedCount);
        }

        [Fact]
        public void CompressAndDecompressFile_WithAToolThatFillsItsOutputPipe_GiveTheLengthOfWhatTheToolWrote()
        {
            var folder = TempFolder.Create();
            var source = Path.Combine(folder, "a.jpg");
            File.WriteAllText(source, "picture");
            // The tool prints more than a pipe holds, then writes "packed" to the file named at
            // the end of its argument, before the closing 1668.
            var tool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringTable.Get(1644));
            // printf writes "packed" without a newline, six bytes, which is the length both calls
            // must return.
            File.WriteAllText(tool, "#!/bin/sh\nhead -c 300000 /dev/zero\nt=${1##*/}\nprintf packed > \"" + folder + "/${t%" + StringTable.Get(1668) + "}\"\n");
            // The script needs its execute bit, set through chmod, before the converter can start
            // it.
            Process.Start("chmod", "+x " + tool).WaitForExit();
            try
            {
                // Runs on the thread pool with a timeout, so a tool blocked on a full output pipe
                // fails the test rather than stalling it.
                var packed = Task.Run(() => FileConverter.CompressFile(source, Path.Combine(folder, "a.lep")));
                Assert.True(packed.Wait(20000));
                Assert.Equal(6, packed.Result);

                var unpacked = Task.Run(() => FileConverter.DecompressFile(Path.Combine(folder, "a.lep"), Path.Combine(folder, "b.jpg")));
                Assert.True(unpacked.Wait(20000));
                Assert.Equal(6, unpacked.Result);
            }
            finally
            {
                // The tool sits in the test output folder, so it is removed even when an assertion
                // fails.
                File.Delete(tool);
            }
        }
    }
}
