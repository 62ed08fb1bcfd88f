using System.IO;
using System.Threading;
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
            Assert.Same(progress, finished.Progress);
            Assert.Equal(0, progress.FileCount);
            Assert.Equal(0, progress.ProcessedCount);
        }
    }
}
