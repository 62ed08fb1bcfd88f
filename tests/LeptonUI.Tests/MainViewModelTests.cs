/*
 * Checks MainViewModel against real files in a fresh temp folder: which files it lists as
 * pictures, which one becomes current, and how the title and the compress and uncompress flags
 * follow the opened file or the licence holder. The static constructor calls WpfTypes.Provide
 * before any test runs, so the view model's types can load.
 */
using System.Collections.Generic;
using System.IO;
using LeptonUI.ViewModel;
using Xunit;

namespace LeptonUI.Tests
{
    public class MainViewModelTests
    {
        static MainViewModelTests()
        {
            WpfTypes.Provide();
        }

        [Fact]
        public void OpenFile_ListsThePicturesOfTheFolderAndMakesTheOpenedOneCurrent()
        {
            var folder = TempFolder.Create();
            // Only a.jpg and b.LEP should reach the gallery, because c.txt has another extension
            // and d.jpg lies in a subfolder.
            File.WriteAllText(Path.Combine(folder, "a.jpg"), "");
            File.WriteAllText(Path.Combine(folder, "b.LEP"), "");
            File.WriteAllText(Path.Combine(folder, "c.txt"), "");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "sub", "d.jpg"), "");
            var viewModel = new MainViewModel();

            viewModel.OpenFile(Path.Combine(folder, "b.LEP"));

            Assert.Equal(2, viewModel.PictureGallery.Count);
            Assert.Equal(Path.Combine(folder, "b.LEP"), viewModel.GetCurrentFile());
            Assert.StartsWith("b.LEP - ", viewModel.Title);
            // A .LEP file is offered for uncompressing, and a .jpg for compressing.
            Assert.True(viewModel.CanUncompressFile);
            Assert.False(viewModel.CanCompressFile);

            viewModel.OpenFile(Path.Combine(folder, "a.jpg"));
            Assert.True(viewModel.CanCompressFile);
            Assert.False(viewModel.CanUncompressFile);

            // A.JPG differs from the written a.jpg only in case, and the test expects it to open
            // nothing.
            viewModel.OpenFile(Path.Combine(folder, "A.JPG"));
            Assert.False(viewModel.HasAFileOpened);
            Assert.Equal("", viewModel.GetCurrentFile());
        }

        [Fact]
        public void WithNoPicture_NoFileIsOpenAndTheTitleFollowsTheLicenceHolder()
        {
            var viewModel = new MainViewModel();
            var changed = new List<string>();
            viewModel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // With no picture open, setting the holder alone must change the title and raise a
            // Title change.
            viewModel.RegisteredInfo = "holder";

            Assert.Equal("", viewModel.GetCurrentFile());
            Assert.False(viewModel.HasAFileOpened);
            Assert.EndsWith(" - holder", viewModel.Title);
            Assert.Contains("Title", changed);
        }
    }
}
