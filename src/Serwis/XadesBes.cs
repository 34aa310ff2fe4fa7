/*
 * Produces an enveloping XAdES-BES signature: the input XML is put inside a ds:Object of a fixed
 * template and signed with the RSA key of a certificate from the current user's store, chosen by
 * serial number. Sign fills the template's {n} markers by plain text replacement in a set order.
 * Each part is hashed only once everything inside it is filled: the object, then SignedProperties,
 * then SignedInfo, whose canonical SHA-256 digest is what gets signed. SignFile wraps this for a
 * file on disk.
 */
namespace Serwis
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;

    public class XadesBes
    {
        public void SignFile(string fileName, string serialNumber)
        {
            try
            {
                // Errors are not thrown; their message goes to a .error file in UTF-16. When no
                // certificate matches, Sign returns "" and the .xades file holds no signature.
                string input = File.ReadAllText(fileName, Encoding.UTF8);
                string signedXml = Sign(input, serialNumber);
                File.WriteAllText(fileName + ".xades", signedXml, Encoding.UTF8);
            }
            catch (Exception e)
            {
                File.WriteAllText(fileName + ".error", e.Message, Encoding.Unicode);
            }
        }

        public string Sign(string input, string serialNumber)
        {
            // A store opened by location alone is the personal (My) store. The serial comparison
            // is exact, so the text must match X509Certificate2.SerialNumber as upper-case hex.
            X509Store store = new X509Store(StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2 certificate = null;
            foreach (X509Certificate2 cert in store.Certificates)
            {
                if (cert.SerialNumber == serialNumber)
                {
                    certificate = cert;
                    break;
                }
            }

            if (certificate == null)
            {
                return "";
            }

            // Markers are literal "{n}" texts filled with string.Replace, not format items, so
            // other braces in the template are left as they are.
            string xmlSignatureTemplate = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ds:Signature Id=\"{1}\" xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\"><ds:SignedInfo Id=\"{2}\"><ds:CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\"/><ds:SignatureMethod Algorithm=\"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256\"/><ds:Reference Id=\"{3}\" URI=\"#{5}\"><ds:DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"/><ds:DigestValue>{15}</ds:DigestValue></ds:Reference><ds:Reference Id=\"{4}\" URI=\"#{6}\" Type=\"http://uri.etsi.org/01903#SignedProperties\"><ds:DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"/><ds:DigestValue>{16}</ds:DigestValue></ds:Reference></ds:SignedInfo><ds:SignatureValue Id=\"{7}\">{19}</ds:SignatureValue><ds:KeyInfo><ds:KeyValue><ds:RSAKeyValue><ds:Modulus>{17}</ds:Modulus><ds:Exponent>{18}</ds:Exponent></ds:RSAKeyValue></ds:KeyValue><ds:X509Data><ds:X509Certificate>{20}</ds:X509Certificate></ds:X509Data></ds:KeyInfo><ds:Object><xades:QualifyingProperties xmlns:xades=\"http://uri.etsi.org/01903/v1.3.2#\" Id=\"{8}\" Target=\"#{1}\"><xades:SignedProperties xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" xmlns:xades=\"http://uri.etsi.org/01903/v1.3.2#\" Id=\"{6}\"><xades:SignedSignatureProperties><xades:SigningTime>{11}</xades:SigningTime><xades:SigningCertificate><xades:Cert><xades:CertDigest><ds:DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"></ds:DigestMethod><ds:DigestValue>{14}</ds:DigestValue></xades:CertDigest><xades:IssuerSerial><ds:X509IssuerName>{12}</ds:X509IssuerName><ds:X509SerialNumber>{13}</ds:X509SerialNumber></xades:IssuerSerial></xades:Cert></xades:SigningCertificate></xades:SignedSignatureProperties><xades:SignedDataObjectProperties><xades:DataObjectFormat ObjectReference=\"#{3}\"><xades:Description></xades:Description><xades:MimeType>text/xml</xades:MimeType><xades:Encoding>http://www.w3.org/2000/09/xmldsig#base64</xades:Encoding></xades:DataObjectFormat></xades:SignedDataObjectProperties></xades:SignedProperties></xades:QualifyingProperties></ds:Object><ds:Object xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" Id=\"{5}\" MimeType=\"text/xml\">{0}</ds:Object></ds:Signature>";

            // The embedded document must not carry its own XML declaration, so the exact UTF-8
            // declaration is stripped. Declarations written any other way remain. The document
            // takes the place of {0} only for the digest and at the end, so that text of its own
            // that looks like a placeholder is not filled in.
            input = input.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");

            string ukey = "id-" + Guid.NewGuid().ToString();
            // The {5} id is kept in ukey because it serves both as the object's Id and in the
            // reference URI, and the object is looked up by it below. The issuer name loses the
            // space after each comma, and the serial is written in decimal because
            // X509SerialNumber holds an integer.
            string content2 = xmlSignatureTemplate.Replace("{1}", "id-" + Guid.NewGuid().ToString()).Replace("{2}", "id-" + Guid.NewGuid().ToString())
                .Replace("{3}", "id-" + Guid.NewGuid().ToString()).Replace("{4}", "id-" + Guid.NewGuid().ToString())
                .Replace("{5}", ukey).Replace("{6}", "id-" + Guid.NewGuid().ToString())
                .Replace("{7}", "id-" + Guid.NewGuid().ToString()).Replace("{8}", "id-" + Guid.NewGuid().ToString())
                .Replace("{11}", DateTime.UtcNow.ToString("s") + "Z").Replace("{12}", certificate.Issuer.Replace(", ", ","))
                .Replace("{13}", HexToDecimal(certificate.SerialNumber)).Replace("{14}",
                    Convert.ToBase64String(new SHA256Managed().ComputeHash(certificate.GetRawCertData())));

            // The parse keeps whitespace, and the element is found by local name and Id so
            // prefixes do not matter. The object's outer XML, with the document inside, is what
            // {15} digests.
            XmlReader objReader = XDocument.Parse(content2.Replace("{0}", input), LoadOptions.PreserveWhitespace)
                .XPathSelectElement("//*[local-name()='Object'][@*[local-name()='Id' and .='" + ukey + "']]")
                .CreateReader();
            objReader.MoveToContent();
            string objReady = objReader.ReadOuterXml();

            string content3 = content2.Replace("{15}", DigestValue(objReady, true));

            XmlReader xadesSignedPropertiesReader = XDocument.Parse(content3, LoadOptions.PreserveWhitespace)
                .XPathSelectElement("//*[local-name()='SignedProperties']")
                .CreateReader();
            xadesSignedPropertiesReader.MoveToContent();
            string xadesSignedPropertiesReady = xadesSignedPropertiesReader.ReadOuterXml();

            // Once {15} and {16} are set, SignedInfo is complete. Its text must not change after
            // this point, or the signature no longer matches it.
            string content4 = content3.Replace("{16}", DigestValue(xadesSignedPropertiesReady, true));

            // Only the public modulus and exponent are exported, for the KeyValue element.
            RSAParameters rsa = (certificate.PublicKey.Key as RSACryptoServiceProvider).ExportParameters(false);

            string content5 = content4.Replace("{17}", Convert.ToBase64String(rsa.Modulus))
                .Replace("{18}", Convert.ToBase64String(rsa.Exponent));

            XmlReader signedInfoReader = XDocument.Parse(content5, LoadOptions.PreserveWhitespace)
                .XPathSelectElement("//*[local-name()='SignedInfo']")
                .CreateReader();
            signedInfoReader.MoveToContent();
            string signedInfoReady = signedInfoReader.ReadOuterXml();

            // SignatureValue and KeyInfo lie outside SignedInfo, so filling {19} and {20}
            // afterwards leaves what was signed unchanged.
            string content6 = content5.Replace("{19}", SignatureValue(signedInfoReady, certificate));

            return content6.Replace("{20}", Convert.ToBase64String(certificate.GetRawCertData())).Replace("{0}", input);
        }

        private string SignatureValue(string value, X509Certificate2 certificate)
        {
            // SignedInfo is canonicalized and hashed with SHA-256, and that hash is signed with
            // PKCS#1 v1.5. The formatter takes the hash rather than the data, so the digest's
            // Base64 is decoded back to bytes.
            value = DigestValue(value, true);
            byte[] sigbyte = Convert.FromBase64String(value);
            var formatter = new RSAPKCS1SignatureFormatter((RSACryptoServiceProvider)certificate.PrivateKey);
            formatter.SetHashAlgorithm("SHA256");
            return Convert.ToBase64String(formatter.CreateSignature(sigbyte));
        }

        private string DigestValue(string value, bool useC14NTransform)
        {
            // Line endings are folded to "\n" as an XML parser folds them, so a verifier that
            // parses the output hashes the same bytes.
            value = value.Replace("\r\n", "\n");
            if (useC14NTransform)
            {
                value = C14n(value);
            }

            Stream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(value));
            var sha = new SHA256Managed();
            var hash = sha.ComputeHash(memoryStream);
            return Convert.ToBase64String(hash);
        }

        private string C14n(string xml)
        {
            using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                // Inclusive C14N 1.0 without comments, matching the CanonicalizationMethod named
                // in the template.
                var xt = new XmlDsigC14NTransform();
                xt.LoadInput(memoryStream);
                MemoryStream ms = xt.GetOutput() as MemoryStream;
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        private string HexToDecimal(string hex)
        {
            // Decimal digits are kept least significant first. Each hex digit multiplies the
            // number by 16 and adds itself, carrying into new places. For "1F": [1], then 1*16+15
            // = 31 gives [1,3], read back as "31". Empty input gives "0".
            var decimalNumber = new List<int> { 0 };

            foreach (var hexDigit in hex)
            {
                int carry = Convert.ToInt32(hexDigit.ToString(), 16);

                for (int i = 0; i < decimalNumber.Count; i++)
                {
                    int temp = decimalNumber[i] * 16 + carry;
                    decimalNumber[i] = temp % 10;
                    carry = temp / 10;
                }

                while (carry > 0)
                {
                    decimalNumber.Add(carry % 10);
                    carry /= 10;
                }
            }

            return new string(decimalNumber.Select(s => (char)('0' + s)).Reverse().ToArray());
        }
    }
}
