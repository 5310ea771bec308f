/*
 * Drives one PreviewMediaPlayerViewModel through a series of Source values, so each step also
 * checks that state left by the previous source is replaced.
 */
using System;
using System.Drawing;
using System.IO;
using NorvaVia.IO.COFE;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using NorvaVia.UserControls;
using Xunit;

namespace NorvaVia.Tests.UserControls
{
    public class MediaTests
    {
        [Fact]
        public void ViewModelPreviewsImagesPlaysVideoAndAudio()
        {
            string dir = Path.Combine(Path.GetTempPath(), "nv-media-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                using (var bmp = new Bitmap(400, 100)) bmp.Save(Path.Combine(dir, "a.png"));
                // A 400×100 PNG gets preview mode and a 200×50 thumbnail, half its size on each
                // side. b.avi and c.mp3 hold only the text x, yet switch to play mode, with
                // InnerSource pointing at the file. A .txt file is unsupported and previews at
                // 256×256. null clears the mode, InnerSource and Thumbnail.
                foreach (string name in new[] { "b.avi", "c.mp3", "d.txt" }) File.WriteAllText(Path.Combine(dir, name), "x");
                Func<string, IFileInfoExA> file = n => (IFileInfoExA)FileSystemInfoExA.FromStringParse(Path.Combine(dir, n));
                var vm = new PreviewMediaPlayerViewModel();

                vm.Source = file("a.png");
                Assert.Equal(PlayerMode.pmPreview, vm.PlayerMode);
                Assert.True(vm.IsMediaSupported);
                Assert.Equal(new Size(200, 50), vm.Thumbnail.Size);
                Assert.True(vm.ThumbnailVisible);

                vm.Source = file("b.avi");
                Assert.Equal(PlayerMode.pmPlay, vm.PlayerMode);
                Assert.Equal(Path.Combine(dir, "b.avi"), vm.InnerSource.LocalPath);
                Assert.False(vm.ThumbnailVisible);

                vm.Source = file("c.mp3");
                Assert.Equal(PlayerMode.pmPlay, vm.PlayerMode);

                vm.Source = file("d.txt");
                Assert.False(vm.IsMediaSupported);
                Assert.Equal(PlayerMode.pmPreview, vm.PlayerMode);
                Assert.Equal(new Size(256, 256), vm.Thumbnail.Size);

                vm.Source = null;
                Assert.Equal(PlayerMode.pmNone, vm.PlayerMode);
                Assert.Null(vm.InnerSource);
                Assert.Null(vm.Thumbnail);
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
