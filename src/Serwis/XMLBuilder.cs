/*
 * Writes an indented XML document as text into a StringBuilder. Open appends an opening tag and
 * adds a tab of indent, Add writes one element per line, and Close removes a tab and writes the
 * closing tag or drops an element left empty. Open and Close must come in matching pairs because
 * Close trims one tab each time. ToString, Save and ToStream put a UTF-8 declaration first while
 * IsHeader is true, and InsertBefore and InsertAfter patch text into the buffer afterwards.
 */
namespace Serwis
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;

    public class XMLBuilder
    {
        private StringBuilder xml;
        private bool isHeader;
        private string space;

        public XMLBuilder()
        {
            this.xml = new StringBuilder();
            this.isHeader = true;
            this.space = "";
        }

        /// <summary>
        /// Each non-empty name gives ' name="value"' in the order given, and pairs with an empty
        /// name are skipped. So Params("a", "1") returns ' a="1"'.
        /// </summary>
        public string Params(string param1 = "", string value1 = "", string param2 = "", string value2 = "",
            string param3 = "", string value3 = "", string param4 = "", string value4 = "")
        {
            string s = "";
            if (param1 != "")
            {
                s += " " + param1 + "=\"" + value1 + "\"";
            }

            if (param2 != "")
            {
                s += " " + param2 + "=\"" + value2 + "\"";
            }

            if (param3 != "")
            {
                s += " " + param3 + "=\"" + value3 + "\"";
            }

            if (param4 != "")
            {
                s += " " + param4 + "=\"" + value4 + "\"";
            }

            return s;
        }

        public void Open(string name, string param1 = "", string value1 = "", string param2 = "", string value2 = "",
            string param3 = "", string value3 = "", string param4 = "", string value4 = "")
        {
            xml.AppendLine(space + "<" + name + Params(param1, value1, param2, value2, param3, value3, param4, value4) +
                           ">");
            space += "\t";
        }

        public void Close(string name)
        {
            string temp = xml.ToString();
            var start = temp.LastIndexOf("<" + name + ">");
            // The indent is cut before the check so that start - space.Length lands on the first
            // tab of the opening line.
            space = space.Substring(0, space.Length - 1);

            // An attribute-less opening tag that is still the last line means the element got no
            // content. Its length plus a two-character line ending reaches the buffer's end
            // exactly, and the whole line with its indent is removed. Tags opened with attributes
            // never match "<name>" and always get a closing tag.
            if (start >= 0 && temp.Length == (start + name.Length + 2 + 2))
            {
                xml = new StringBuilder(temp.Substring(0, start - space.Length));
            }
            else
            {
                xml.AppendLine(space + "</" + name + ">");
            }
        }

        public void Add(string name, object value, string param1, string value1, string param2 = "", string value2 = "",
            string param3 = "", string value3 = "", string param4 = "", string value4 = "")
        {
            // Forwards with required = false, so a first attribute pair can be given without
            // naming required.
            this.Add(name, value, false, param1, value1, param2, value2, param3, value3, param4, value4);
        }

        public void Add(string name, object value, bool required = false, string param1 = "", string value1 = "",
            string param2 = "", string value2 = "", string param3 = "", string value3 = "", string param4 = "",
            string value4 = "")
        {
            // Text by type: true is "1", and false is "0" only when required. Numbers are written
            // only when non-zero or required, with '.' as decimal mark. Dates are always
            // yyyy-MM-dd. Anything else is trimmed text with markup characters escaped.
            string s = "";

            if (value is bool)
            {
                if ((bool)value)
                {
                    s = "1";
                }
                else if (required && !(bool)value)
                {
                    s = "0";
                }
            }
            else if (value is decimal || value is float || value is double)
            {
                if (required ||
                    (!required && ((value is decimal && (decimal)value != 0) || (value is float && (float)value != 0) ||
                                   (value is double && (double)value != 0))))
                {
                    s = Utils.ToDoubleStringDot(value);
                }
            }
            else if (value is int)
            {
                if (required || (!required && (int)value != 0))
                {
                    s = value.ToString();
                }
            }
            else if (value is long)
            {
                if (required || (!required && (long)value != 0))
                {
                    s = value.ToString();
                }
            }
            else if (value is DateTime)
            {
                s = Utils.ToDateString(value);
            }
            else
            {
                if (value != null)
                {
                    s = value.ToString().Trim();
                }
                else
                {
                    s = "";
                }

                // '&' goes first so the '&' of entities added by the later replacements is not
                // escaped again.
                s = s.Replace("&", "&amp;");
                s = s.Replace("\"", "&quot;");
                s = s.Replace("'", "&apos;");
                s = s.Replace("<", "&lt;");
                s = s.Replace(">", "&gt;");
            }

            // Empty text skips the element unless it is required, in which case it becomes a
            // self-closing tag. So Add("P_1", 0m) writes nothing, while Add("P_1", 0m, true)
            // writes <P_1>0</P_1>.
            if (!required && s == "")
            {
                return;
            }

            if (s == "")
            {
                xml.AppendLine(space + "<" + name + Params(param1, value1, param2, value2, param3, value3, param4,
                                   value4) + " />");
                return;
            }

            xml.Append(space + "<" + name + Params(param1, value1, param2, value2, param3, value3, param4, value4) +
                       ">" + s + "</" + name + ">");
            xml.AppendLine();
        }

        public void Save(string fileName)
        {
            File.WriteAllText(fileName, ToString());
        }

        public Stream ToStream()
        {
            return Utils.ToStream(ToString());
        }

        public override string ToString()
        {
            if (this.isHeader)
            {
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" + xml.ToString();
            }
            else
            {
                return xml.ToString();
            }
        }

        public bool InsertBefore(string tag, string value)
        {
            string content = xml.ToString();
            // Inserts just after the first attribute-less "<tag>", so the text becomes the start
            // of that element's content; returns false when there is no such tag.
            int start = content.IndexOf("<" + tag + ">");
            if (start < 0)
            {
                return false;
            }

            xml.Insert(start + tag.Length + 2, value);
            return true;
        }

        public bool InsertAfter(string tag, string value)
        {
            string content = xml.ToString();
            // Inserts just before the first "</tag>", at the end of that element's content.
            int start = content.IndexOf("</" + tag + ">");
            if (start < 0)
            {
                return false;
            }

            xml.Insert(start, value);
            return true;
        }

        public bool IsHeader
        {
            get { return this.isHeader; }
            set { this.isHeader = value; }
        }
    }
}
