/*
 * Returns the MD5 digest of a string as 32 uppercase hex characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Raltador.Classroom.DAL.Util
{
    public static class Md5
    {
        /// <summary>
        /// MD5 加密
        /// </summary>
        /// <param name="encryptString">要加密的字符串</param>
        /// <returns>返回加密字符串</returns>
        public static string MD5(string encryptString)
        {
            byte[] bytValue, bytHash;
            // Encoding.Default makes the bytes, and so the hash of any non-ASCII text, depend on
            // the process's default encoding.
            bytValue = System.Text.Encoding.Default.GetBytes(encryptString);
            System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
            bytHash = md5.ComputeHash(bytValue);

            string sTemp = BitConverter.ToString(bytHash).Replace("-", "");
            return sTemp.ToUpper();
        }
    }
}
