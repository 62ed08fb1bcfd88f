/*
 * Checks two view models by their visible state: the compress settings' labels and folder flag,
 * and whether the licence window's OK command starts an activation.
 */
using LeptonUI.ViewModel;
using Xunit;

namespace LeptonUI.Tests
{
    public class ViewModelTests
    {
        [Fact]
        public void PackSettings_FollowTheOperationAndTheSource()
        {
            var settings = new WindowsConfigCompressViewModel { OperationIsCompress = true };
            Assert.Equal("Compress", settings.OperationType);
            Assert.Equal("Compress subfolders", settings.OperationSubfolders);

            settings.OperationIsCompress = false;
            Assert.Equal("Extract", settings.OperationType);
            Assert.Equal("Extract subfolders", settings.OperationSubfolders);

            // An empty SourceFolder gives false; any set path gives true, even one that names a
            // .jpg file.
            settings.SourceFolder = "";
            Assert.False(settings.IsFolder);
            settings.SourceFolder = "/pictures/a.jpg";
            Assert.True(settings.IsFolder);
        }

        [Fact]
        public void LicenceWindow_OkStartsAnActivationOnlyForACode()
        {
            var licence = new LicenseWindowViewModel();

            // With no LicenseCode set, OK starts nothing; once a code is set, IsActivating turns
            // true and NotIsActivating false.
            licence.OkCommand.Execute(null);
            Assert.False(licence.IsActivating);

            licence.LicenseCode = "CODE";
            licence.OkCommand.Execute(null);
            Assert.True(licence.IsActivating);
            Assert.False(licence.NotIsActivating);
        }
    }
}
