/*
 * Prepares images for the site with Magick.NET. Optimize writes a copy into the output folder,
 * shrinks images wider than the cap for their orientation, and then compresses the file
 * losslessly. IsPortrait reads a file's dimensions on a worker thread. Portrait means height
 * greater than width, so a square image counts as landscape.
 */
using ImageMagick;
using System;
using System.IO;
using System.Threading.Tasks;

namespace BestiaireAddin
{
    public static class ImageUtility
    {
        /// <summary>
        /// Width caps in pixels: landscape images wider than 520 and portrait images wider than 380
        /// are scaled down, and narrower ones keep their size.
        /// </summary>
        public static readonly int MAX_LANDSCAPE_IMAGE_WIDTH = 520;
        public static readonly int MAX_PORTRAIT_IMAGE_WIDTH = 380;

        public static Task<bool> IsPortrait(string imagePath)
        {
            return Task.Factory.StartNew(() =>
            {
                if (File.Exists(imagePath))
                {
                    using (var image = new MagickImage(imagePath))
                    {
                        return isPortrait(image);
                    }
                }
                else
                {
                    // A missing file counts as landscape.
                    return false;
                }
            });
        }

        public static string Optimize(string imagePath, string outputDirPath)
        {
            // The copy keeps the source file name, so for non-GIFs an existing file of that name
            // in the folder is overwritten by the write below.
            string newFilePath = $"{outputDirPath}\\{Path.GetFileName(imagePath)}";
            // GIFs are copied unchanged, with no resize or recompression. A GIF of that name already
            // in assets is reused.
            if (isGif(newFilePath))
            {
                if (!File.Exists(newFilePath))
                {
                    File.Copy(imagePath, newFilePath);
                }
            }
            else
            {
                using (var image = new MagickImage(imagePath))
                {
                    resize(image);
                    image.Write(newFilePath);
                    optimize(newFilePath);
                }
            }
            return newFilePath;
        }

        /// <summary>
        /// Recompresses the written file in place; OptimalCompression spends more time for a
        /// smaller file without losing quality.
        /// </summary>
        private static void optimize(string optimizedImagePath)
        {
            var optimizer = new ImageOptimizer();
            optimizer.OptimalCompression = true;
            optimizer.LosslessCompress(optimizedImagePath);
        }

        private static void resize(MagickImage image)
        {
            if (isPortrait(image))
            {
                if (image.Width > MAX_PORTRAIT_IMAGE_WIDTH)
                {
                    image.Resize((uint)MAX_PORTRAIT_IMAGE_WIDTH, (uint)getHeight(image));
                }
            }
            else
            {
                if (image.Width > MAX_LANDSCAPE_IMAGE_WIDTH)
                {
                    image.Resize((uint)MAX_LANDSCAPE_IMAGE_WIDTH, (uint)getHeight(image));
                }
            }

        }

        private static int getHeight(MagickImage image)
        {
            int ratio = (int)(image.Height / image.Width);
            if (isPortrait(image))
            {
                ratio = (int)(image.Width / image.Height);
                return ratio * MAX_PORTRAIT_IMAGE_WIDTH;
            }
            else
            {
                return MAX_LANDSCAPE_IMAGE_WIDTH * ratio;
            }
        }

        private static bool isPortrait(MagickImage image)
        {
            return image.Height > image.Width;
        }

        /// <summary>
        /// Tests only the suffix, ignoring case, so "x.GIF" matches as well.
        /// </summary>
        private static bool isGif(string imagePath)
        {
            return imagePath.EndsWith("gif", StringComparison.OrdinalIgnoreCase);
        }
    }
}
