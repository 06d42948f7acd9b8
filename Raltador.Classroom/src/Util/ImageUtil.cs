/*
 * Scales an image file by a factor and re-encodes it as JPEG bytes, disposing the image, bitmap
 * and stream.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Raltador.Classroom.Util
{
    /// <summary>
    /// 图片处理
    /// </summary>
    public static class ImageUtil
    {
        /// <summary>
        /// 按比例缩放图片，返回 JPEG 字节
        /// </summary>
        public static byte[] GetThumbnail(string path, double scale)
        {
            // Sizes are truncated, e.g. 1001 × 0.5 gives 500; a result of 0 makes the Bitmap
            // constructor throw.
            using (var image = Image.FromFile(path))
            using (var thumbnail = new Bitmap(image, (int)(image.Width * scale), (int)(image.Height * scale)))
            using (var stream = new MemoryStream())
            {
                thumbnail.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }
}
