/*
 * Converts between strings and bytes at one char per byte, and expands \xHH escapes into single
 * chars.
 */
using System.Text;
namespace SOLNOTEC.Support
{
    public static class SOLNOTECCopy
    {
        public static string BytesToString(byte[] data)
        {
            if (data == null)
                return string.Empty;

            char[] chars = new char[data.Length];
            for (int i = 0; i < data.Length; i++)
                chars[i] = (char)data[i];

            return new string(chars);
        }

        public static byte[] StringToBytes(string data)
        {
            if (data == null)
                return new byte[0];

            byte[] bytes = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
                bytes[i] = (byte)data[i];

            return bytes;
        }

        public static string ToBinaryString(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            StringBuilder builder = new StringBuilder(input.Length);

            for (int i = 0; i < input.Length; i++)
            {
                // Needs both hex digits present, meaning i + 3 is within the string; "\x41"
                // becomes 'A', and the three consumed chars are skipped.
                if (input[i] == '\\' && i + 3 < input.Length && input[i + 1] == 'x')
                {
                    int high = hexDigitValue(input[i + 2]);
                    int low = hexDigitValue(input[i + 3]);
                    if (high >= 0 && low >= 0)
                    {
                        builder.Append((char)((high << 4) | low));
                        i += 3;
                        continue;
                    }
                }

                // A backslash not followed by x and two hex digits is copied as is, so "\x4G"
                // stays four chars.
                builder.Append(input[i]);
            }

            return builder.ToString();
        }

        static int hexDigitValue(char c)
        {
            if (c >= '0' && c <= '9')
                return c - '0';
            if (c >= 'a' && c <= 'f')
                return c - 'a' + 10;
            if (c >= 'A' && c <= 'F')
                return c - 'A' + 10;
            // -1 marks a char that is not a hex digit.
            return -1;
        }
    }
}
