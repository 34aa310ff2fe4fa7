/*
 * Static helpers that turn loosely typed values into numbers, booleans and dates, falling back to
 * zero, false or the current time. They also format values as fixed strings, pull tag text,
 * attributes and key=value pairs out of raw text by index search, and return SHA-256 and MD5
 * digests as Base64. The XML builder formats numbers and dates through these helpers, and the
 * string hash runs its text through ToStream first.
 */
namespace Serwis
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Security.Cryptography;

    public class Utils
    {
        public static long FileSize(string fileName)
        {
            var fileInfo = new FileInfo(fileName);
            return fileInfo.Length;
        }

        public static float ToFloat(object input)
        {
            float value = 0;
            if (input != null && float.TryParse(input.ToString(), out value))
            {
                return value;
            }

            return 0;
        }

        public static double ToDouble(object input)
        {
            double value = 0;
            if (input != null && double.TryParse(input.ToString(), out value))
            {
                return value;
            }

            return 0;
        }

        /// <summary>
        /// Tries the current culture first, then swaps '.' for ',' and ',' for '.', so "12.50" and
        /// "12,50" both parse on either culture. Unparsable or null input gives zero. Group separators
        /// are not accepted, so the other culture's decimal separator is never read as one.
        /// </summary>
        public static decimal ToDecimal(object input)
        {
            decimal value = decimal.Zero;
            NumberStyles style = NumberStyles.Number & ~NumberStyles.AllowThousands;
            if (input == null)
            {
                return decimal.Zero;
            }

            if (decimal.TryParse(input.ToString(), style, CultureInfo.CurrentCulture, out value))
            {
                return value;
            }

            // On a culture with ',' as decimal separator, "12.50" fails the first try and parses
            // as 12.50 once '.' becomes ','.
            if (decimal.TryParse(input.ToString().Replace('.', ','), style, CultureInfo.CurrentCulture, out value))
            {
                return value;
            }

            if (decimal.TryParse(input.ToString().Replace(',', '.'), style, CultureInfo.CurrentCulture, out value))
            {
                return value;
            }

            return decimal.Zero;
        }

        public static long Round(object input)
        {
            // Math.Round on a decimal rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
            // Round2 does the same at two places, so 1.005 gives 1.00.
            return (long)Math.Round(ToDecimal(input), 0);
        }

        public static decimal Round2(object input)
        {
            return Math.Round(ToDecimal(input), 2);
        }

        public static int ToInt(object input)
        {
            int value = 0;
            if (input != null && int.TryParse(input.ToString(), out value))
            {
                return value;
            }

            return 0;
        }

        public static long ToLong(object input)
        {
            long value = 0;
            if (input != null && long.TryParse(input.ToString(), out value))
            {
                return value;
            }

            return 0;
        }

        public static bool ToBool(object input)
        {
            bool value = false;
            if (input != null)
            {
                // Any text that parses as the long 1 is true. Otherwise only "true" or "false" in
                // any letter case are read, so "2" or "yes" give false.
                if (ToLong(input) == 1)
                {
                    return true;
                }

                if (bool.TryParse(input.ToString(), out value))
                {
                    return value;
                }

                return false;
            }

            return false;
        }

        public static string ToBoolString(object input)
        {
            return ToBool(input) ? "TRUE" : "FALSE";
        }

        public static DateTime ToDateTime(object input)
        {
            DateTime value = DateTime.Now;

            // Null or unparsable input falls back to the current local time, so the string forms
            // below print the present moment instead of failing.
            if (input != null && DateTime.TryParse(input.ToString(), out value))
            {
                return value;
            }

            return DateTime.Now;
        }

        public static string ToDateString(object input)
        {
            return ToDateTime(input).ToString("yyyy-MM-dd");
        }

        public static string ToTimeString(object input)
        {
            return ToDateTime(input).ToString("HH:mm");
        }

        public static string ToDateTimeString(object input)
        {
            return ToDateTime(input).ToString("yyyy-MM-dd HH:mm");
        }

        // "2022-10-27T15:52:12 "
        public static string ToDateTimeJPKString()
        {
            // Local time to the second, with no offset or zone marker.
            return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
        }

        public static string ToCurrencyString(object input)
        {
            // N2 follows the current culture for the group separator and decimal mark, so 1234.5
            // prints with two decimals and that culture's grouping.
            return ToDecimal(input).ToString("N2");
        }

        public static string ToFloatString(object value, int n)
        {
            float sourceNumber;
            if (float.TryParse(value.ToString(), out sourceNumber))
            {
                // "F" + n fixes n decimals, so 1.5 with n = 3 prints as 1.500 in the current
                // culture; unparsable text gives "".
                return sourceNumber.ToString("F" + n);
            }

            return "";
        }

        public static string ToDoubleStringDot(object input, int precision = 2)
        {
            // en-US formatting writes '.' as the decimal point and no group separators, so 1234.5
            // gives "1234.5". Because the value passes through ToDecimal, text in either decimal
            // style is accepted.
            return ToDecimal(input).ToString(CultureInfo.CreateSpecificCulture("en-US"));
        }

        public static Stream ToStream(string input)
        {
            MemoryStream stream = new MemoryStream();
            // The writer is left undisposed because disposing it would close the stream. Flush
            // pushes the text into the stream, and Position = 0 lets readers start from the
            // beginning.
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(input);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        public static string GetXMLTag(string content, string tag)
        {
            // Takes the first occurrence of the bare tag name anywhere in the text. The next
            // character must be '>' or a space, so "Kod" does not match "KodX".
            int _start = content.IndexOf(tag);
            if (_start >= 0)
            {
                if (content[_start + tag.Length] == '>' || content[_start + tag.Length] == ' ')
                {
                    string s = "";
                    // Walks back to '<' to collect any namespace prefix. A prefix ending in ':' is
                    // kept, so the closing tag is sought as "</a:Kod>". Example: <a:Kod
                    // x='1'>5</a:Kod> with tag "Kod" gives "5".
                    while ((_start >= 0) && (content[--_start] != '<'))
                    {
                        s = content[_start].ToString() + s;
                    }

                    if (s.Length > 0)
                    {
                        if (s[s.Length - 1] == ':')
                        {
                            tag = s + tag;
                        }
                    }

                    // Skips past the prefixed name and any attributes to the end of the opening
                    // tag, so the returned text starts right after '>'.
                    _start += tag.Length + 1;
                    for (; content[_start] != '>'; _start++)
                    {
                    }

                    if (content[_start] == '>')
                    {
                        _start++;
                    }

                    // Returns the text up to the first matching closing tag after the opening one,
                    // or "" when there is none.
                    int _end = content.IndexOf("</" + tag + ">", _start);
                    if (_end > 0)
                    {
                        return content.Substring(_start, _end - _start);
                    }
                }
            }

            return "";
        }

        public static string GetXMLAttribute(string content, string tag, string attribute)
        {
            // Finds the opening tag as GetXMLTag does, but prepends whatever lies between '<' and
            // the name. It then cuts out the opening tag and reads the double-quoted value of
            // attribute="…". Example: <a:Kod x="1"> with tag "Kod" and attribute "x" gives "1".
            // Null means no tag, no such attribute or no closing quote.
            int _start = content.IndexOf(tag);
            if (_start >= 0)
            {
                if (content[_start + tag.Length] == '>' || content[_start + tag.Length] == ' ')
                {
                    string s = "";
                    int _end = _start;
                    while ((_end >= 0) && (content[--_end] != '<'))
                    {
                        s = content[_end].ToString() + s;
                    }

                    if (s.Length > 0)
                    {
                        tag = s + tag;
                    }

                    _end += tag.Length + 2;
                    for (; content[_end] != '>'; _end++)
                    {
                    }

                    if (content[_end] == '>')
                    {
                        _end++;
                    }

                    string item = content.Substring(_start, _end - _start);
                    int attributeStart = item.IndexOf(attribute + "=\"");
                    if (attributeStart >= 0)
                    {
                        _start = attributeStart + attribute.Length + 2;
                        _end = item.IndexOf("\"", _start);
                        if (_end < 0)
                        {
                            return null;
                        }

                        return item.Substring(_start, _end - _start);
                    }
                }
            }

            return null;
        }

        public static string GetValue(string content, string id)
        {
            // The value after "id=" ends at the first ',' that follows it. Only when no comma
            // follows at all is a space tried, then "\r\n", then "\n", then the end of the text.
            // So "a=1, b=2" gives "1" for id "a" and "2" for id "b"; a missing id gives "".
            int start = content.IndexOf(id + "=");
            if (start >= 0)
            {
                start += id.Length + 1;
                int end = content.IndexOf(",", start);
                if (end < 0)
                {
                    end = content.IndexOf(" ", start);
                }

                if (end < 0)
                {
                    end = content.IndexOf("\r\n", start);
                }

                if (end < 0)
                {
                    end = content.IndexOf("\n", start);
                }

                if (end < 0)
                {
                    end = content.Length;
                }

                return content.Substring(start, end - start);
            }

            return "";
        }

        public static string SHA256(Stream stream)
        {
            // Rewinds first, which needs a seekable stream, so the whole stream is hashed whatever
            // its position. The digest is returned as Base64, not hex.
            stream.Seek(0, SeekOrigin.Begin);
            using (System.Security.Cryptography.SHA256 sha256Hash = System.Security.Cryptography.SHA256.Create())
            {
                byte[] hash = sha256Hash.ComputeHash(stream);
                return Convert.ToBase64String(hash);
            }
        }

        public static string SHA256(string input)
        {
            // Hashes the UTF-8 bytes of the text that ToStream writes.
            var stream = ToStream(input);
            return SHA256(stream);
        }

        public static string MD5(byte[] buffer)
        {
            using (System.Security.Cryptography.MD5 md5Hash = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5Hash.ComputeHash(buffer);
                return Convert.ToBase64String(hash);
            }
        }

        public static string MD5(Stream stream)
        {
            // As with SHA256(Stream), the stream is rewound and the digest returned as Base64.
            stream.Seek(0, SeekOrigin.Begin);
            using (System.Security.Cryptography.MD5 md5Hash = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5Hash.ComputeHash(stream);
                return Convert.ToBase64String(hash);
            }
        }
    }
}
