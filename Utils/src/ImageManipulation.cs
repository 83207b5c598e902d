/*
 * Bitmap helpers built on System.Drawing: stacking images into one, scaling to fit a box,
 * rotating, and swapping the red and blue channels. CreateOneImageFromMany and
 * ResizeImageKeepAspect return new bitmaps the caller must dispose, while the last two methods
 * change the bitmap passed in. The helpers share no state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Utils
{
    public static class ImageManipulation
    {
        public enum ImageStacking
        {
            Vertically
        }

        /// <summary>
        /// Stacks the images into one new bitmap on a white background, gap_px apart. False (and
        /// a null result) when there is no image to combine.
        /// </summary>
        public static bool CreateOneImageFromMany(List<Bitmap> images, ImageStacking stacking, int gap_px, out Bitmap result)
        {
            result = null;
            // Null entries are dropped before sizing, so a list holding only nulls returns false
            // just like an empty one.
            List<Bitmap> list = images == null ? new List<Bitmap>() : images.FindAll(b => b != null);
            if (list.Count == 0)
                return false;

            int width = 0, height = 0;
            foreach (Bitmap b in list)
            {
                width = Math.Max(width, b.Width);
                height += b.Height;
            }
            // Gaps go only between images: three images 100 px high with gap_px 10 give 320 px.
            height += gap_px * (list.Count - 1);
            if (width <= 0 || height <= 0)
                return false;

            result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.Clear(Color.White);
                int y = 0;
                foreach (Bitmap b in list)
                {
                    // Each image is left-aligned at its own size, so narrower ones leave white to
                    // their right.
                    g.DrawImage(b, new Rectangle(0, y, b.Width, b.Height));
                    y += b.Height + gap_px;
                }
            }
            return true;
        }

        /// <summary>A new image scaled to fit within max_width x max_height, keeping the aspect ratio.</summary>
        public static Image ResizeImageKeepAspect(int max_width, int max_height, Image image)
        {
            // The smaller ratio makes both sides fit: 400x200 into 100x100 gives scale 0.25 and a
            // 100x50 result. A scale above 1 enlarges small images.
            double scale = Math.Min((double)max_width / image.Width, (double)max_height / image.Height);
            // Rounding can reach zero for very thin images, so each side is kept at least 1 px.
            int w = Math.Max(1, (int)Math.Round(image.Width * scale));
            int h = Math.Max(1, (int)Math.Round(image.Height * scale));
            Bitmap result = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, new Rectangle(0, 0, w, h));
            }
            return result;
        }

        /// <summary>Rotates by 90 degrees and flips along X, in place.</summary>
        public static void Rotate90degreesFlipX(Bitmap bmp)
        {
            bmp.RotateFlip(RotateFlipType.Rotate90FlipX);
        }

        /// <summary>Swaps the red and blue channels of every pixel, in place.</summary>
        public static void SwapColorInfoBgrToRgb(Bitmap bmp)
        {
            Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            BitmapData data = bmp.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                // The buffer includes any stride padding. In 32-bit ARGB memory order each pixel
                // is blue, green, red, alpha, so bytes 0 and 2 are blue and red.
                byte[] pixels = new byte[Math.Abs(data.Stride) * bmp.Height];
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                for (int row = 0; row < bmp.Height; row++)
                {
                    int p = row * Math.Abs(data.Stride);
                    for (int x = 0; x < bmp.Width; x++, p += 4)
                    {
                        byte blue = pixels[p];
                        pixels[p] = pixels[p + 2];
                        pixels[p + 2] = blue;
                    }
                }
                Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            }
            finally
            {
                // In finally, so the bitmap is unlocked and the written pixels committed even if
                // copying throws.
                bmp.UnlockBits(data);
            }
        }
    }
}
