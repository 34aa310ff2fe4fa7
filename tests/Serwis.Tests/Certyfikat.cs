using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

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
            // Mono's key store loses a private key with a part shorter than usual (now and then
            // openssl makes one), so such a key is made again.
            do
                Pomoc.Polecenie("openssl", "genrsa -out " + k + " 2048");
            while (!PelnyKlucz(Pomoc.Polecenie("openssl", "rsa -in " + k + " -noout -text")));
            Pomoc.Polecenie("openssl", "req -x509 -key " + k + " -days 30 -subj \"/CN=Jan Testowy/O=Warsztat Test\" -out " + c);
            Pomoc.Polecenie("openssl", "x509 -in " + c + " -outform der -out " + der);
            Pomoc.Polecenie("openssl", "pkcs12 -export -in " + c + " -inkey " + k + " -out " + pfx + " -passout pass:test -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            NumerSeryjny = new System.Security.Cryptography.X509Certificates.X509Certificate2(der).SerialNumber;
            Pomoc.Polecenie("certmgr", "-add -c My " + der, Srodowisko);
            Pomoc.Polecenie("certmgr", "-importKey -c -p test My " + pfx, Srodowisko);
            // certmgr writes the store "My", the program opens "MY".
            string magazyn = Path.Combine(katalog, "config", ".mono", "certs");
            Directory.Move(Path.Combine(magazyn, "My"), Path.Combine(magazyn, "MY"));
        }

        static bool PelnyKlucz(string tekst)
        {
            var dlugosci = Regex.Matches(tekst, @"(\w+):\s*\n((?:[ \t]+[0-9a-f:]+\n)+)").Cast<Match>().ToDictionary(
                m => m.Groups[1].Value, m => m.Groups[2].Value.Split(new[] { ':', ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries).SkipWhile(b => b == "00").Count());
            int n = dlugosci["modulus"];
            return dlugosci["privateExponent"] == n && new[] { "prime1", "prime2", "exponent1", "exponent2", "coefficient" }.All(c => dlugosci[c] == n / 2);
        }
    }
}
