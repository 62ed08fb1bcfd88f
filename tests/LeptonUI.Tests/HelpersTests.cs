/*
 * Tests the path, hashing and size-formatting helpers in WinLep.Common against real files in new
 * temp folders.
 */
using System.IO;
using LeptonUI.Strings;
using WinLep.Common;
using Xunit;

namespace LeptonUI.Tests
{
    public class HelpersTests
    {
        [Fact]
        public void GetRelativePath_FromAFolderWithOrWithoutTrailingSeparator()
        {
            var folder = TempFolder.Create();
            // A folder name with a space checks that the relative path keeps it unchanged.
            Directory.CreateDirectory(Path.Combine(folder, "sub folder"));
            var file = Path.Combine(folder, "sub folder", "a.jpg");
            File.WriteAllText(file, "");
            var expected = "sub folder" + Path.DirectorySeparatorChar + "a.jpg";

            Assert.Equal(expected, Helpers.GetRelativePath(folder, file));
            // A trailing separator on the base folder must not change the result.
            Assert.Equal(expected, Helpers.GetRelativePath(folder + Path.DirectorySeparatorChar, file));
        }

        [Fact]
        public void IsFile_TellsAFileFromAFolder()
        {
            var folder = TempFolder.Create();
            var file = Path.Combine(folder, "a.jpg");
            File.WriteAllText(file, "");

            Assert.False(Helpers.IsFile(folder));
            Assert.True(Helpers.IsFile(file));
        }

        [Fact]
        public void Md5Hash_IsLowercaseHex()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Helpers.Md5Hash("abc"));
        }

        [Fact]
        public void FormatSize_PicksTheUnitByPowersOf1024()
        {
            Assert.Equal("", Helpers.FormatSize(0));
            // 1536 bytes are 1536 / 1024 = 1.5 units of the next size, joined with the unit text
            // StringTable.Get(4118); zero gives empty text.
            Assert.Equal(1.5 + StringTable.Get(4118), Helpers.FormatSize(1536));
        }
    }
}
