using ImageMagick;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace BestiaireAddin.Tests
{
    public class ImageUtilityTests : CheckoutTest
    {
        private string AssetsPath => BasePath + "\\assets";

        private string WriteImage(string name, uint width, uint height)
        {
            string path = Path.Combine(Root, name);
            using (var image = new MagickImage(MagickColors.Red, width, height))
            {
                image.Write(path);
            }
            return path;
        }

        /// <summary>
        /// Landscape fits 520 wide, so 1000x600 scales by 0.52 to 520x312. Portrait fits 380 wide,
        /// so 600x1000 scales by 0.633 to 380x633.
        /// </summary>
        [Theory]
        [InlineData(1000, 600, 520, 312, false)]
        [InlineData(600, 1000, 380, 633, true)]
        public async Task OptimizedImageFitsItsColumn(uint width, uint height, uint expectedWidth, uint expectedHeight, bool portrait)
        {
            string optimized = ImageUtility.Optimize(WriteImage("image.png", width, height), AssetsPath);

            // The result keeps the source file name but is written under assets.
            Assert.Equal(AssetsPath + "\\image.png", optimized);
            using (var image = new MagickImage(optimized))
            {
                Assert.Equal(expectedWidth, image.Width);
                Assert.Equal(expectedHeight, image.Height);
            }
            Assert.Equal(portrait, await ImageUtility.IsPortrait(optimized));
        }

        [Fact]
        public void GifIsCopiedUnchanged()
        {
            string source = WriteImage("anime.gif", 1000, 600);

            string copy = ImageUtility.Optimize(source, AssetsPath);

            // The copy is byte-equal, so a GIF is neither resized nor re-encoded.
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(copy));
        }

        [Fact]
        public void GifAlreadyInAssetsIsReused()
        {
            string source = WriteImage("anime.gif", 1000, 600);
            ImageUtility.Optimize(source, AssetsPath);

            // The second call finds the copy already in assets and must return that same path.
            Assert.Equal(AssetsPath + "\\anime.gif", ImageUtility.Optimize(source, AssetsPath));
        }

        [Fact]
        public async Task MissingImageIsNotPortrait()
        {
            // A file that does not exist must report false rather than throw.
            Assert.False(await ImageUtility.IsPortrait(Path.Combine(Root, "absente.png")));
        }
    }
}
