/*
 * Turns System.Drawing images into PNG byte arrays. The two resize methods scale an image to fit a
 * square box while keeping its aspect ratio, enlarging small images as well as shrinking big ones:
 * the first into 200×200 without an alpha channel, the icon variant into a box of maxValue pixels
 * with alpha kept. ImageToByteArray encodes without resizing and rejects results above 7 MiB.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace Business.Commons
{
    public class ImageHandlerBE
    {
        public byte[] ConvertImageToArray(object imageObject)
        {
            var img = (Image)imageObject;
            // A null object casts to a null Image and yields null, while an object that is not an
            // Image throws InvalidCastException.
            if (img == null)
                return null;
            const int desiredWidth = 200;
            const int desiredHeight = 200;

            // Calculate the new dimensions to maintain the aspect ratio
            int originalWidth = img.Width;
            int originalHeight = img.Height;
            float widthRatio = (float)desiredWidth / originalWidth;
            float heightRatio = (float)desiredHeight / originalHeight;
            // The smaller ratio makes the longer side fit: 400×100 gives ratios 0.5 and 2, so 0.5
            // and a 200×50 result; a 50×50 image gets 4 and is enlarged to 200×200.
            float ratio = Math.Min(widthRatio, heightRatio);

            // The cast truncates, so 300×200 scaled by 0.6667 gives 200×133; a 1000×1 image gets a
            // height of 0, and the Bitmap constructor then throws.
            int newWidth = (int)(originalWidth * ratio);
            int newHeight = (int)(originalHeight * ratio);

            // Create a new bitmap with the desired dimensions
            var resizedImage = new Bitmap(newWidth, newHeight, PixelFormat.Format24bppRgb);
            // Format24bppRgb has no alpha channel, so transparency in the source is not kept.
            using (var graphics = Graphics.FromImage(resizedImage))
            {
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.DrawImage(img, 0, 0, newWidth, newHeight);
            }

            // Convert the resized image to a byte array
            using var memoryStream = new MemoryStream();
            resizedImage.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
            return memoryStream.ToArray();
          }
        private System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(System.Drawing.Imaging.ImageFormat format)
        {
          return  System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders()
            .SingleOrDefault(c => c.FormatID == format.Guid);
        }


        public byte[] ConvertImageIcoToArray(object imageObject,int maxValue=32)
        {
            var img = (Image)imageObject;
            var desiredWidth = maxValue;
            var desiredHeight = maxValue;

            // Calculate the new dimensions to maintain the aspect ratio
            int originalWidth = img.Width;
            int originalHeight = img.Height;
            float widthRatio = (float)desiredWidth / originalWidth;
            float heightRatio = (float)desiredHeight / originalHeight;
            float ratio = Math.Min(widthRatio, heightRatio);

            int newWidth = (int)(originalWidth * ratio);
            int newHeight = (int)(originalHeight * ratio);

            // Create a new bitmap with the desired dimensions
            var resizedImage = new Bitmap(newWidth, newHeight);
            // The default Format32bppArgb keeps an alpha channel, so transparent icons stay
            // transparent.
            using (var graphics = Graphics.FromImage(resizedImage))
            {
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.DrawImage(img, 0, 0, newWidth, newHeight);
            }

            // Convert the resized image to a byte array
            using var memoryStream = new MemoryStream();
            resizedImage.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
            return memoryStream.ToArray();
          }
        public byte[] ImageToByteArray(System.Drawing.Image imageIn)
        {
            using var ms = new MemoryStream();
            imageIn.Save(ms,System.Drawing.Imaging.ImageFormat.Png);
            // The size measured is that of the PNG encoding, in MiB: 8,388,608 bytes gives 8.0,
            // above the limit of 7.
            var maxSize = (((ms.ToArray().Length / 1024f) / 1024f));
            if (maxSize > 7)
                throw new Exception("The image is large,the size must be less than 2 MB, please upload another image");

            return ms.ToArray();
        }
    }
}
