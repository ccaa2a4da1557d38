using System.Text;
namespace SOLNOTEC.Support
{
    public static class SOLNOTECDump
    {
        public static string Hex(string lead, string data)
        {
            // Chars pass through StringToBytes, so only their low byte is shown.
            return Hex(lead, SOLNOTECCopy.StringToBytes(data));
        }

        public static string Hex(string lead, byte[] data)
        {
            if (lead == null)
                lead = string.Empty;

            if (data == null || data.Length == 0)
                return lead;

            const int perLine = 20;
            // Ceiling division, so 45 bytes make 3 lines; the capacity is only a starting size for
            // the builder.
            int lines = (data.Length + perLine - 1) / perLine;
            StringBuilder builder = new StringBuilder(lead.Length + (data.Length * 3) + (lines * 2));

            builder.Append(lead);

            for (int i = 0; i < data.Length; i++)
            {
                if (i > 0)
                {
                    // Bytes 20, 40 and so on begin a new line; every other byte after the first
                    // gets a space.
                    if ((i % perLine) == 0)
                        builder.Append(str.ge(-111141752));
                    else
                        builder.Append(' ');
                }

                builder.Append(data[i].ToString(str.ge(-111090888)));
            }

            return builder.ToString();
        }
    }
}
