/*
 * Validates an XML file against an XSD schema and writes the outcome as text to a file named
 * fileName + ".txt", overwriting any earlier one. Validate reads the document, takes a namespace
 * from its first matching xmlns declaration and picks a schema by marker text found in the
 * document. It downloads that schema, saves it as fileName + ".xsd" and drives a validating
 * XmlReader whose ValidationXMLEvent handler appends numbered messages to the static result. When
 * translate is set and messages exist, Translate rewrites the first message into a field-oriented
 * sentence, using documentation text found in the schema. Because result and counter are static,
 * all instances share them, so Validate runs must not overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace Serwis
{
    public class XMLValidator
    {
        /// <summary>
        /// Collects the numbered messages of one Validate run; reset to empty at its start and
        /// written out afterwards, raw or translated.
        /// </summary>
        private static string result;
        /// <summary>
        /// Numbering prefix for each message, reset to 0 at the start of every run.
        /// </summary>
        private static int counter;

        /// <summary>
        /// Nothing is returned or thrown to the caller; every outcome, including exceptions, ends
        /// up as text in fileName + ".txt".
        /// </summary>
        public void Validate(string fileName, bool translate)
        {
            counter = 0;

            try
            {
                result = string.Empty;
                

                // PL: Pobieranie nazwy namespace
                string xml = File.ReadAllText(fileName);

                // Adding the prefix length points just past the opening quote. A missing prefix
                // gives -1 + 11 = 10, which is below 11 and triggers the fallback. Example: if
                // only "xmlns=\"" is present, at index 40, p1 = 47.
                int p1 = xml.IndexOf("xmlns:tns=\"")+11;
                if (p1 < 11)
                {
                    p1 = xml.IndexOf("xmlns:ns=\"")+10;
                    if (p1 < 10)
                        p1 = xml.IndexOf("xmlns=\"")+7;
                }
                // The next quote after p1 closes the attribute, so nameSpace is the attribute
                // value without quotes.
                int p2 = xml.IndexOf("\"", p1);
                string nameSpace = xml.Substring(p1, p2 - p1);               
            

                string cont = string.Empty;
                bool jpk = true;
                HttpWebRequest req;
                // The file names below are appended with no separator, so the setting itself must
                // supply any trailing slash.
                string adres = serwis.AppSettingManager.GetApplicationSettingActual("AdresSchematow");
                
                // PL: Pobieranie pliku schematu na podstawie przekazanej nazwy namespace
                if (xml.IndexOf("JPK_VAT (3)")>0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "jpk_vat.xsd");
                else if (xml.IndexOf("JPK_PKPIR (2)") > 0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "jpk_pkpir.xsd");
                else if (xml.IndexOf("JPK_EWP (3)") > 0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "jpk_ewp3.xsd");
                else if (xml.IndexOf("JPK_EWP (2)") > 0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "jpk_ewp2.xsd");
                else if (xml.IndexOf("JPK_EWP (1)") > 0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "jpk_ewp.xsd");
                else if (xml.IndexOf("JPK_FA (1)") > 0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "jpk_fa.xsd");
                else if (xml.IndexOf("JPK_FA (2)") > 0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "jpk_fa2.xsd");
                else if (xml.IndexOf("JPK_FA (3)") > 0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "jpk_fa3.xsd");
                else if (xml.IndexOf("JPK_FA (4)") > 0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "jpk_fa4.xsd");
                else if (xml.IndexOf("JPK_MAG (1)") > 0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "jpk_mag.xsd");
                else if (xml.IndexOf("JPK_V7M (1)") > 0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "jpk_v7m.xsd");
                else if (xml.IndexOf("JPK_V7K (1)") > 0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "jpk_v7k.xsd");
                else if (xml.IndexOf("JPK_V7M (2)") > 0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "jpk_v7m2.xsd");
                else if (xml.IndexOf("JPK_V7K (2)") > 0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "jpk_v7k2.xsd");
                else if (xml.IndexOf("kodSystemowy=\"FA (1)\"") > 0)
                    req = (HttpWebRequest)WebRequest.Create(adres + "fa1.xsd");
                else if (xml.IndexOf("Deklaracja") > 0) 
                { 
                    // The checks run in order and the first marker found wins; IndexOf > 0 ignores
                    // a marker at index 0. Declarations take their schema from their own
                    // namespace, and jpk = false is later passed to the Field constructor in
                    // Translate.
                    req = (HttpWebRequest)WebRequest.Create(nameSpace + "schemat.xsd"); 
                    jpk = false; 
                }
                else
                {
                    // No marker matched, so only a fixed message is written and no validation
                    // happens.
                    File.WriteAllText(fileName + ".txt", "Nie znaleziono schematu. Walidacja jest niemożliwa.");
                    return;
                }

                // Accepts gzip-compressed responses and decompresses them while reading.
                req.AutomaticDecompression = DecompressionMethods.GZip;

                // The whole schema is kept as text in cont because Translate later searches it as
                // a string.
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                {
                    using (Stream stream = resp.GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            cont = sr.ReadToEnd();
                        }
                    }
                }
               
                // PL: Zapisanie pliku schematu do weryfikacji
                string schemaFilePath = fileName + ".xsd";
                // If the file still exists after deletion, the run stops with a message instead of
                // validating against leftover content.
                File.Delete(schemaFilePath);

                if (File.Exists(schemaFilePath))
                {
                    File.WriteAllText(fileName + ".txt", "Nie można zweryfikować poprawności dokumentu ze schematem.");
                    return;
                }

                // Written to disk because Schemas.Add below loads the schema from a path.
                File.WriteAllText(schemaFilePath, cont);

                // PL: Właściwa weryfikacja - przekazanie schematu i wskazanego dokumentu
                XmlReaderSettings settings = new XmlReaderSettings();
                // The schema is registered under the extracted namespace, so it applies only to
                // elements in that namespace.
                settings.Schemas.Add(nameSpace, schemaFilePath);
                settings.ValidationType = ValidationType.Schema;
                // A null XmlResolver means external references are not fetched, even though DTD
                // parsing is enabled.
                settings.DtdProcessing = DtdProcessing.Parse;
                settings.XmlResolver = null;
                // With a handler attached, validation problems arrive as events instead of
                // exceptions, so reading continues and every problem is collected.
                settings.ValidationEventHandler += new ValidationEventHandler(ValidationXMLEvent);

                // The loop only drives the reader to the end; validation happens as a side effect.
                // Malformed XML still throws and ends in the catch block.
                using (XmlReader reader = XmlReader.Create(fileName, settings))
                    while (reader.Read()) ;

                // PL: Sprawdzanie wyniku weryfikacji i zapis pliku wynikowego z wynikiem weryfikacji
                if (result.Length > 0)
                {
                    // Only the first message survives translation, because Translate cuts its
                    // input at the first "\r\n".
                    if (translate)
                        result = Translate(result, cont, jpk);
                    // Messages are written as UTF-16, like the exception text, while "OK" uses the
                    // default encoding.
                    File.WriteAllText(fileName + ".txt", result, Encoding.Unicode);
                }
                else
                {
                    File.WriteAllText(fileName + ".txt", "OK");
                }

                // Reached only on success; if an exception occurs after the schema is written, the
                // .xsd file stays on disk.
                File.Delete(schemaFilePath);
            }
            catch (Exception ex)
            {
                // A missing file, network failure, schema load error or malformed XML all replace
                // the output with the exception message.
                File.WriteAllText(fileName + ".txt", "Wyjątek: " + ex.Message + "\r\n\r\n", Encoding.Unicode);
            }
        }

        // PL: Procedura obsługi zdarzenia walidacji dokumentu - przekazanie informacji o zidentyfikowanym błędzie
        private void ValidationXMLEvent(object sender, ValidationEventArgs e)
        {
            // Counts every event, so the numbers follow the order in which problems occur.
            counter++;
            if (e.Severity == XmlSeverityType.Warning)            
                result += counter.ToString() + ". Ostrzeżenie: " + e.Message + "\r\n\r\n";            
            else if (e.Severity == XmlSeverityType.Error)            
                result += counter.ToString() + ". Błąd: " +e.Message + "\r\n\r\n";
        }

        /// <summary>
        /// Linear search by exact name; the null result for an absent name lets Translate add each
        /// name only once.
        /// </summary>
        private Field GetField(IList<Field> fields, string name)
        {
            foreach (Field f in fields)
                if (f.Name == name)
                    return f;
            return null;
        }

        /// <summary>
        /// Extracts quoted names from the message, looks up their schema documentation, then
        /// chooses a message template by keyword.
        /// </summary>
        private string Translate(string input, string schema, bool jpk)
        {
            // Keeps only the first message. Example: "1. Błąd: x\r\n\r\n2. ..." becomes "1. Błąd:
            // x".
            int p = input.IndexOf("\r\n");
            if (p > 0)
                input = input.Substring(0, p);

            IList<Field> fields = new List<Field>();
                        
            // Each pair of single quotes delimits a token, which is split on commas. Example: "'a'
            // ... 'b,c' ... 'a'" yields a, b, c in first-seen order. An unpaired quote ends the
            // scan.
            int i = 0;
            while (true)
            {
                int j = input.IndexOf("'", i);

                if (j < 0) break;

                int k = input.IndexOf("'", j + 1);

                if (k < 0) break;

                string[] names = input.Substring(j + 1, k - j - 1).Split(',');
                foreach (string name in names)
                {
                    Field f = GetField(fields, name);
                    if (f == null)
                    {
                        fields.Add(new Field(name, jpk));
                    }
                }
                i = k + 1;
            }

            foreach (Field f in fields)
            {
                // Only an occurrence past index 0 counts as found; fields not found keep whatever
                // the Field constructor set.
                int i1 = schema.IndexOf("name=\"" + f.Name + "\"");
                if (i1 > 0)
                {
                    int i2 = schema.IndexOf("</xsd:element>", i1);
                    int i3 = schema.IndexOf("<xsd:element", i1);

                    // An element whose own closing tag comes before the next element opening is
                    // treated as having an inline body. Its documentation is used only if it
                    // appears before both.
                    if (i2 > 0 && i3 > 0 && i2 < i3)
                    {
                        int i4 = schema.IndexOf("<xsd:documentation>", i1);
                        if (i4 > 0 && i4 < i2 && i4 < i3)
                        {
                            int i5 = schema.IndexOf("</xsd:documentation>", i4);
                            string title = schema.Substring(i4 + 19, i5 - i4 - 19);
                            f.Title = title;
                        }
                    }
                    else
                    {
                        // Otherwise the element refers to a named type. 14 is the length of name="
                        // (6) plus " type=" (8), so i2 points at the type value. Replacing ':'
                        // with '/' and taking the file name strips the prefix: "tns:TTyp" becomes
                        // "TTyp".
                        i1 = schema.IndexOf("name=\"" + f.Name + "\" type=\"");

                        if (i1 > 0)
                        {
                            i2 = i1 + f.Name.Length + 14;
                            i3 = schema.IndexOf("\"", i2);
                            string l = schema.Substring(i2, i3 - i2);

                            l = Path.GetFileName(l.Replace(':', '/'));

                            // The first documentation after the type's declaration is taken as the
                            // title.
                            int i4 = schema.IndexOf("name=\"" + l + "\"");
                            if (i4 > 0)
                            {
                                int i5 = schema.IndexOf("<xsd:documentation>", i4);
                                if (i5 > 0)
                                {
                                    int i6 = schema.IndexOf("</xsd:documentation>", i5);
                                    string title = schema.Substring(i5 + 19, i6 - i5 - 19);
                                    f.Title = title;
                                }
                            }
                        }
                    }
                }

            }

            // The first keyword found picks the template. fields[0] is the first quoted name in
            // the message, and the indexes used below rely on the message's word order.
            string res2 = input;

            if (input.IndexOf("Pattern") >= 0)
                res2 = "Nieprawidłowy format danych w polu \"" + fields[0].Designation + "\".";

            else if (input.IndexOf("Enumeration") >= 0)
                res2 = "Niepoprawny element w polu \"" + fields[0].Designation + "\".";

            else if (input.IndexOf("TotalDigits") >= 0)
                res2 = "Za dużo cyfr w polu \"" + fields[0].Designation + "\".";

            else if (input.IndexOf("MaxLength") >= 0)
                res2 = "Za długi ciąg znaków w polu \"" + fields[0].Designation + "\".";

            else if (input.IndexOf("MinLength") >= 0)
                res2 = "Za krótki ciąg znaków w polu \"" + fields[0].Designation + "\".";

            else if (input.IndexOf("MaxInclusive") >= 0)
                res2 = "Za duża wartość w polu \"" + fields[0].Designation + "\".";

            else if (input.IndexOf("MinInclusive") >= 0)
                res2 = "Za mała wartość w polu \"" + fields[0].Designation + "\".";

            else if (input.IndexOf("SByte") >= 0)
                res2 = "Nieprawidłowe wskazanie w polu \"" + fields[0].Designation + "\".";

            else if (input.IndexOf("Integer") >= 0)
                res2 = "Nieprawidłowy format liczby całkowitej w polu \"" + fields[0].Designation + "\".";

            else if (input.IndexOf("Decimal") >= 0)
                res2 = "Nieprawidłowy format kwoty w polu \"" + fields[0].Designation + "\".";

            else if (input.IndexOf("niekompletną zawartość") >= 0)
                res2 = "Wymagane wypełnienie pola \"" + fields[2].Designation + "\".";

            else if (input.IndexOf("nieprawidłowy element podrzędny") >= 0)
            {
                // With exactly six names the fifth is reported. With more, the names from index 4
                // up to, but not including, the last are listed as alternatives.
                if (fields.Count == 6)
                {
                    res2 = "Wymagane wypełnienie pola \"" + fields[4].Designation + "\".";
                }
                else if (fields.Count > 6)
                {
                    // Tries to find the xsd:sequence that encloses the first quoted occurrence of
                    // the fifth name.
                    int i1 = schema.IndexOf("\"" + fields[4].Name + "\"");
                    // A name or sequence not found gives -1, which no search may start from.
                    int i2 = i1 < 0 ? -1 : schema.LastIndexOf("<xsd:sequence", i1);
                    int i3 = i1 < 0 ? -1 : schema.IndexOf("</xsd:sequence>", i1);
                    int i4 = i2 < 0 ? -1 : schema.LastIndexOf(">", i2);
                    int i5 = i3 < 0 ? -1 : schema.LastIndexOf(">", i3);
                    string section = "";
                    // The section title is used only when the name lies between the preceding
                    // sequence start and the following sequence end and the extra offset check
                    // holds. Otherwise section stays empty and the generic heading is used.
                    if ((i1 > i2) && (i1 < i3) && (i4 - i2 == i5 - i3))
                    {
                        // Takes the first documentation after the sequence start as the section
                        // title.
                        int i6 = schema.IndexOf("<xsd:documentation>", i2);
                        int i7 = schema.IndexOf("</xsd:documentation>", i2);
                        section = schema.Substring(i6 + 19, i7 - i6 - 19);
                    }

                    if (section.Length > 0)
                        res2 = "Wymagane wypełnienie jednego z pól w sekcji \"" + section + "\":\r\n\r\n";
                    else
                        res2 = "Wymagane wypełnienie jednego z pól:\r\n\r\n";
                    // Example: with 8 names, indexes 4, 5 and 6 are listed, joined by ",\r\n", and
                    // the list ends with ".".
                    for (int idx = 4; idx < fields.Count - 1; idx++)
                    {
                        if (idx > 4)
                            res2 += ",\r\n";
                        res2 += "\"" + fields[idx].Designation + "\"";
                    }


                    res2 += ".";
                }
            }

            else
                res2 = input;

            // Messages that match no keyword come back unchanged as the first line of the input.
            return res2;
        }
    }
}
