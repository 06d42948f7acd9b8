/*
 * Decodes base64 file content and writes it under an Upload folder relative to the process's
 * current directory. It returns the relative path, built from a millisecond timestamp and the
 * original extension. Invalid base64 throws before any write.
 */
using System;
using System.IO;

namespace Raltador.Classroom.DAL.Util
{
    static class FileUtil
    {
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="base64str"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string UploadFile(string base64str, string fileName, string stuName)
        {
            byte[] fileData = Convert.FromBase64String(base64str);
            // For stuName s1 and fileName a.png, the path is Upload/s1 followed by 17 timestamp
            // digits and .png; a file name without an extension gets none.
            string SaveUrl = "Upload/" + stuName + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + System.IO.Path.GetExtension(fileName);
            File.WriteAllBytes(ResolveInUploadFolder(SaveUrl), fileData);
            return SaveUrl;
        }

        private static string ResolveInUploadFolder(string relativePath)
        {
            // The trailing separator makes a sibling such as UploadX fail the prefix test. A
            // stuName like ../x resolves outside Upload and throws ArgumentException before
            // anything is written.
            string baseDir = Path.GetFullPath("Upload").TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(relativePath);
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Invalid file path.", "relativePath");
            return fullPath;
        }

        public static string UploadFile(string base64str, string fileName)
        {
            byte[] fileData = Convert.FromBase64String(base64str);
            string SaveUrl = "Upload/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + System.IO.Path.GetExtension(fileName);
            // The file is written relative to the current directory. Two calls in the same
            // millisecond with the same extension produce one name, and the later file overwrites
            // the earlier.
            File.WriteAllBytes(SaveUrl, fileData);
            return SaveUrl;
        }
    }
}
