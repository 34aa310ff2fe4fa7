/*
 * Writes one text line per certificate in the current user's personal store to the given file,
 * replacing anything already in it. Each line holds a display name and the expiry date in
 * parentheses, then the subject and the serial number, separated by tabs.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.IO;

namespace Serwis
{
    public class Certificates
    {
        public void Process(string fileName)
        {
            StringBuilder sb = new StringBuilder();

            X509Store store = new X509Store(StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);

            foreach (X509Certificate2 certificate in store.Certificates)
            {

                string name;
                // A certificate without a friendly name falls back to its subject distinguished
                // name.
                if (certificate.FriendlyName.Length > 0)
                    name = certificate.FriendlyName;
                else
                    name = certificate.SubjectName.Name;

                string expirationDate = certificate.GetExpirationDateString();

                DateTime date;
                // The expiry text comes in the current culture's format. When it parses, it is
                // rewritten as yyyy-MM-dd; otherwise it is kept as given.
                if (DateTime.TryParse(expirationDate, out date))
                    expirationDate = date.ToString("yyyy-MM-dd");

                sb.AppendLine(name + " (" + expirationDate + ")\t" + certificate.Subject + "\t" + certificate.SerialNumber);
            }

            File.WriteAllText(fileName, sb.ToString());

            
        }
    }
}
