/*
 * Holds a form field's name, taken from the last segment of a path, and a display title that
 * starts equal to it, and builds a label that may put the field's number before the title.
 */
using System.IO;

namespace Serwis
{
    using System;

    internal class Field
    {
        string name;
        string title;
        readonly bool jpk;

        public Field(string path, bool jpk)
        {
            // ':' becomes '/' so the name is the text after the last ':' or '/', e.g. "Sekcja:P_12
            // " gives "P_12".
            this.name = Path.GetFileName(path.Replace(':', '/')).Trim();
            this.title = this.name;
            this.jpk = jpk;
        }

        public string Name
        {
            get => this.name;
            set => this.name = value;
        }

        public string Title
        {
            get => this.title;
            set => this.title = value;
        }

        public string Designation
        {
            get
            {
                // With name "P_12" and title "Kwota" this gives "12. Kwota". Without jpk, a name
                // that is not a non-zero int once K_ and P_ are removed gets only the title. With
                // jpk, the whole name is the prefix.
                string s = this.name;
                s = s.Replace("K_", "");
                s = s.Replace("P_", "");
                if (Utils.ToInt(s) == 0 && !jpk)
                {
                    s = "";
                }
                else if (jpk)
                {
                    s = this.name;
                }

                if (s != "")
                {
                    if (this.title != "")
                    {
                        return s + ". " + this.title;
                    }
                    else
                    {
                        return s;
                    }
                }
                else
                {
                    if (this.title != "")
                    {
                        return this.title;
                    }
                    else
                    {
                        return this.name;
                    }
                }
            }
        }
    }
}
