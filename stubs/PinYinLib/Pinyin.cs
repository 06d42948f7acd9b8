// Replacement for PinYinLib: Pinyin.GetInitials gives the pinyin initial of each Chinese
// character from its GB2312 code (level-1 characters are sorted by pinyin, so each initial
// covers one code range); every other character is kept as it is.
using System.Text;

namespace PinYinLib
{
    public static class Pinyin
    {
        // First GB2312 code (high byte * 256 + low byte) of each initial's range; I, U, V have none.
        private static readonly int[] Starts = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1 };
        private const string Letters = "ABCDEFGHJKLMNOPQRSTWXYZ";
        private const int End = 0xD7FA;

        private static readonly Encoding Gb2312;

        static Pinyin()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Gb2312 = Encoding.GetEncoding("GB2312");
        }

        /// <summary>
        /// 取汉字拼音首字母（大写），非汉字原样保留
        /// </summary>
        public static string GetInitials(string text)
        {
            if (text == null) return null;
            var sb = new StringBuilder(text.Length);
            foreach (char c in text)
                sb.Append(Initial(c));
            return sb.ToString();
        }

        private static char Initial(char c)
        {
            if (c < 0x80) return c;
            byte[] b = Gb2312.GetBytes(c.ToString());
            if (b.Length != 2) return c;
            int code = b[0] * 256 + b[1];
            if (code < Starts[0] || code >= End) return c;
            int i = Starts.Length - 1;
            while (code < Starts[i]) i--;
            return Letters[i];
        }
    }
}
