using System;
using System.Collections.Generic;
using System.IO;

namespace Serwis.Tests
{
    /// <summary>
    /// A throw-away certificate with its private key in a throw-away Mono store (XDG_CONFIG_HOME of
    /// the runs), made as the README says: openssl, then certmgr.
    /// </summary>
    public sealed class Certyfikat
    {
        public readonly Dictionary<string, string> Srodowisko;
        public readonly string NumerSeryjny;

        public Certyfikat()
        {
            string katalog = Pomoc.Katalog();
            Srodowisko = new Dictionary<string, string> { { "XDG_CONFIG_HOME", Path.Combine(katalog, "config") } };
            string k = Path.Combine(katalog, "klucz.pem"), c = Path.Combine(katalog, "cert.pem"), der = Path.Combine(katalog, "cert.cer"), pfx = Path.Combine(katalog, "cert.pfx");
            Pomoc.Polecenie("openssl", "req -x509 -newkey rsa:2048 -nodes -days 30 -subj \"/CN=Jan Testowy/O=Warsztat Test\" -keyout " + k + " -out " + c);
            Pomoc.Polecenie("openssl", "x509 -in " + c + " -outform der -out " + der);
            Pomoc.Polecenie("openssl", "pkcs12 -export -in " + c + " -inkey " + k + " -out " + pfx + " -passout pass:test -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            NumerSeryjny = new System.Security.Cryptography.X509Certificates.X509Certificate2(der).SerialNumber;
            Pomoc.Polecenie("certmgr", "-add -c My " + der, Srodowisko);
            Pomoc.Polecenie("certmgr", "-importKey -c -p test My " + pfx, Srodowisko);
            // certmgr writes the store "My", the program opens "MY".
            string magazyn = Path.Combine(katalog, "config", ".mono", "certs");
            Directory.Move(Path.Combine(magazyn, "My"), Path.Combine(magazyn, "MY"));
        }
    }
}
