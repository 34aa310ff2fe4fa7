/*
 * Sends an XML file to a gateway whose address is read from the AdresBramkiJPK setting. The file
 * is zipped, the zip is encrypted with a fresh AES-256 key and IV, and the key is wrapped with RSA
 * under an embedded certificate. An InitUpload XML describing all of these is then signed, given
 * encrypted authorization data, or saved for signing elsewhere. The private steps share state
 * through instance fields, so the public methods call them in a fixed order: post InitUpload,
 * upload the encrypted bytes to each target in the JSON reply, then call FinishUpload. Failures
 * end in a .error file rather than an exception.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO.Compression;

namespace Serwis
{
    /// <summary>
    /// One header name and value from the gateway's reply, copied into the upload request.
    /// </summary>
    [DataContract]
    class HeaderList
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Value { get; set; }
    }

    /// <summary>
    /// One upload target from the InitUpload reply: where and how to send the encrypted bytes, and
    /// the blob name later reported to FinishUpload.
    /// </summary>
    [DataContract]
    class RequestToUploadFile
    {
        [DataMember]
        public string BlobName { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string Url { get; set; }

        [DataMember]
        public string Method { get; set; }

        [DataMember]
        public HeaderList[] HeaderList { get; set; }
 
    }




    /// <summary>
    /// Reply to InitUpload. Its members are matched to JSON keys by name, and
    /// DataContractJsonSerializer matches that name with exact case.
    /// </summary>
    [DataContract]
    class InitUploadResponse
    {
        [DataMember]
        public string ReferenceNumber { get; set; }

        [DataMember]
        public int TimeoutInSec { get; set; }

        [DataMember]
        public RequestToUploadFile[] RequestToUploadFileList { get; set; }

    }

    /// <summary>
    /// Body of the FinishUpload call: the reference number from InitUpload and the blob names of
    /// all upload targets.
    /// </summary>
    [DataContract]
    class FinishUploadRequest
    {
        [DataMember]
        public string ReferenceNumber { get; set; }

        [DataMember]
        public string[] AzureBlobNameList { get; set; }
    }

    [DataContract]
    class StatusResponse
    {
        [DataMember]
        public int Code { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Upo { get; set; }

        [DataMember]
        public string Details { get; set; }

        [DataMember]
        public string Timestamp { get; set; }

    }

    public class JPKSender
    {
        /// <summary>
        /// Read once, when the class is first used. Every gateway call appends its own path to this
        /// address.
        /// </summary>
        private static readonly string JPK_URI = serwis.AppSettingManager.GetApplicationSettingActual("AdresBramkiJPK");

        private string fileName;
        private string name;
        private string inputFileContent;
        /// <summary>
        /// key is the 32-byte AES-256 key and iv the 16-byte IV, both from CreateKeysPair. rsa is
        /// key encrypted for the gateway, zip is the archive, and aes is the encrypted archive.
        /// Each is filled by one step and read by later ones.
        /// </summary>
        private byte[] key;
        private byte[] iv;
        private byte[] rsa;
        private byte[] zip;
        private byte[] aes;

        /// <summary>
        /// xmlInitUpload is the unsigned request. initUploadSigned is the text actually posted; it
        /// is produced by signing the request, by adding AuthData to it, or by reading it from a
        /// file.
        /// </summary>
        private XMLBuilder xmlInitUpload;
        private string initUploadSigned;
        private InitUploadResponse initUploadResponse;
        private FinishUploadRequest finishUploadRequest;

        private void Load(string fileName) {

            // fileName is set before the file is read, so SaveError can still place the .error
            // file beside it when reading fails.
            this.fileName = fileName;

            name = Path.GetFileName(fileName);
            inputFileContent = File.ReadAllText(fileName);
        }

        private void CreateKeysPair()   {

            // A cryptographic generator supplies a new, unpredictable key and IV on every run.
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                key = new byte[32];
                iv = new byte[16];

                random.GetBytes(key);
                random.GetBytes(iv);
            }
        }

        private void RSAEncrypt() {


            X509Certificate2 certificate = new X509Certificate2(Convert.FromBase64String("MIIFdDCCBFygAwIBAgIQCiVfqZqHu8aZTyn2bCbfpDANBgkqhkiG9w0BAQsFADCBijELMAkGA1UEBhMCUEwxIjAgBgNVBAoMGVVuaXpldG8gVGVjaG5vbG9naWVzIFMuQS4xJzAlBgNVBAsMHkNlcnR1bSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEuMCwGA1UEAwwlQ2VydHVtIERpZ2l0YWwgSWRlbnRpZmljYXRpb24gQ0EgU0hBMjAeFw0xOTA4MjIwNzM0NDdaFw0yMjA3MjgxMDQ3MDVaMIGkMQwwCgYDVQQDDANKUEsxHzAdBgNVBAoMFk1pbmlzdGVyc3R3byBGaW5hbnPDs3cxHzAdBgNVBAsMFk1pbmlzdGVyc3R3byBGaW5hbnPDs3cxETAPBgNVBAcMCFdhcnN6YXdhMRQwEgYDVQQIDAttYXpvd2llY2tpZTELMAkGA1UEBhMCUEwxHDAaBgkqhkiG9w0BCQEWDWpwa0BtZi5nb3YucGwwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQDIXS6datw11cZ+xfM+ATFhH2MfvjcKVljXAwjWBX34jJ7rJx16Iwr3zRAU5NEkLWNlpr1PUOhffRlt8gtpO5HJCsvYyxBGj1VjEcwbWBOGtsHk07lzouFuZogBqSVdh0UhElrBiB2V74B9lS7cLSb5PHu9MCa93OOt+PgmKnrv5K8Keio1hfDhcREjOHNA4lJQ9ivBdsBLWwWjBLklaVa9sft+ekCigIC5V7szQ0Mp90HcTGxXmwcwY2z6AwrjAQNRz0ubEvgjUZPdXEcU6XWBZjnWhXYyFCSgGBtlL29XWMaVEJXsnORdYcpxGl4I/+Zl5zNG9OhgNrVr9ffQovopAgMBAAGjggG4MIIBtDAMBgNVHRMBAf8EAjAAMDIGA1UdHwQrMCkwJ6AloCOGIWh0dHA6Ly9jcmwuY2VydHVtLnBsL2RpY2FzaGEyLmNybDBxBggrBgEFBQcBAQRlMGMwKwYIKwYBBQUHMAGGH2h0dHA6Ly9kaWNhc2hhMi5vY3NwLWNlcnR1bS5jb20wNAYIKwYBBQUHMAKGKGh0dHA6Ly9yZXBvc2l0b3J5LmNlcnR1bS5wbC9kaWNhc2hhMi5jZXIwHwYDVR0jBBgwFoAUP8pY6vHJCX5uM8EjrU6tPj1sRacwHQYDVR0OBBYEFAOTfRG5FvinhKPDE/a2U5aXP9/aMB0GA1UdEgQWMBSBEmRpY2FzaGEyQGNlcnR1bS5wbDAOBgNVHQ8BAf8EBAMCBPAwQgYDVR0gBDswOTA3BgwqhGgBhvZ3AgUBBg4wJzAlBggrBgEFBQcCARYZaHR0cHM6Ly93d3cuY2VydHVtLnBsL0NQUzAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwEQYJYIZIAYb4QgEBBAQDAgWgMBgGA1UdEQQRMA+BDWpwa0BtZi5nb3YucGwwDQYJKoZIhvcNAQELBQADggEBALICE2I3dUKP+GbufqyBwhMBeCT6oVMgN7eZ1Z+o2u0dpwmw8YH4LFWM6XlCIi5Ss8Qg2WadGWyBPeOTRrMxM1RT0rFO3Ay8V9xOdw6NJwZpIc2znRgteCvOuV/2mGXNWfkU3dxovLYedTs1X8Q0rXpO2gEUYZ7ckl7x7veKR6Guba1/9PgGdz1FnpqfC7XIpk4TBTElQSkUShYrtujPK7bZy7ZxoydgcgG0UkEN1KdT1lIJv5Lgu1qnnfLx98ZtXnF4s+6EWDYjcE6sxMVhhZayACNdZkWUJzHXPkgIuiLUCfzd1t2uA97pG3X7wgyQHq6w+OC/sEOqDUl60bStNAI="));
            // The local key shadows the field, hence this.key below. Passing false selects PKCS#1
            // v1.5 padding, which is what the EncryptionKey element declares.
            using (RSACryptoServiceProvider key = (RSACryptoServiceProvider)certificate.PublicKey.Key)
            {
                rsa = key.Encrypt(this.key, false);
            }

        }
        
        private void ZIPCompress() {

            MemoryStream memoryStream = new MemoryStream();

            // leaveOpen is true because the archive writes its central directory when it is
            // disposed. The bytes are therefore taken only after this using block ends, from the
            // still-open MemoryStream.
            using (ZipArchive zipArchive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
            {
                // The single entry takes the input's file name. StreamWriter writes the text as
                // UTF-8 without a byte order mark.
                using (Stream stream = zipArchive.CreateEntry(name).Open())
                using (StreamWriter sw = new StreamWriter(stream))
                {
                    sw.Write(inputFileContent);
                }
            }

            zip = memoryStream.ToArray();
        
        }

        private void AES256Encrypt() {

            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (RijndaelManaged aes = new RijndaelManaged())
                {

                    aes.KeySize = 256;
                    aes.BlockSize = 128;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Mode = CipherMode.CBC;

                    using (var cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(this.key, this.iv), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(zip, 0, zip.Length);
                        // Closing flushes the final padded block before ToArray. PKCS7 always adds
                        // 1 to 16 bytes, so a 100-byte zip becomes 112 bytes and a 96-byte zip
                        // also becomes 112.
                        cryptoStream.Close();
                    }

                    // this.aes names the field, because inside this block the local aes is the
                    // cipher object.
                    this.aes = memoryStream.ToArray();
 
                }
            }

        }

        /// <summary>
        /// Reads rsa, iv, aes and inputFileContent, so it runs after Load, RSAEncrypt and
        /// AES256Encrypt. Every Open here is paired with a Close of the same name, in reverse
        /// order, which nests the elements.
        /// </summary>
        private void CreateInitUpload() {

            xmlInitUpload = new XMLBuilder();
            xmlInitUpload.Open("InitUpload", "xmlns", "http://e-dokumenty.mf.gov.pl");

            xmlInitUpload.Add("DocumentType", "JPK");
            xmlInitUpload.Add("Version", "01.02.01.20160617");
            xmlInitUpload.Add("EncryptionKey", Convert.ToBase64String(rsa), "algorithm", "RSA", "encoding", "Base64", "mode", "ECB", "padding", "PKCS#1");
            xmlInitUpload.Open("DocumentList");

            xmlInitUpload.Open("Document");

            // The form code and its two attributes are copied from the KodFormularza element of
            // the input XML.
            xmlInitUpload.Add("FormCode", Utils.GetXMLTag(inputFileContent, "KodFormularza"),
                "systemCode", Utils.GetXMLAttribute(inputFileContent, "KodFormularza", "kodSystemowy"),
                "schemaVersion", Utils.GetXMLAttribute(inputFileContent, "KodFormularza", "wersjaSchemy"));

            xmlInitUpload.Add("FileName", name);
            // The length in UTF-8 bytes, the form in which the file is packed and hashed.
            xmlInitUpload.Add("ContentLength", Encoding.UTF8.GetByteCount(inputFileContent));

            // This hash and length describe the original file. The FileSignature block below
            // describes the encrypted zip that is actually uploaded.
            xmlInitUpload.Add("HashValue", Utils.SHA256(inputFileContent), "algorithm", "SHA-256", "encoding", "Base64");

            xmlInitUpload.Open("FileSignatureList", "filesNumber", "1" );

            xmlInitUpload.Open("Packaging");
            xmlInitUpload.Add("SplitZip","", true, "type", "split", "mode", "zip");
            xmlInitUpload.Close("Packaging");

            xmlInitUpload.Open("Encryption");

            // These attributes restate the cipher settings of AES256Encrypt: 256-bit key, 16-byte
            // block, CBC mode and PKCS#7 padding.
            xmlInitUpload.Open("AES", "size", "256", "block", "16", "mode", "CBC", "padding", "PKCS#7");

            xmlInitUpload.Add("IV", Convert.ToBase64String(iv), "bytes", "16", "encoding", "Base64");
            xmlInitUpload.Close("AES");

            xmlInitUpload.Close("Encryption");

            xmlInitUpload.Open("FileSignature");

            // There is one encrypted part, matching filesNumber above. Its length and MD5 are
            // taken from the same aes bytes that the upload targets receive.
            xmlInitUpload.Add("OrdinalNumber", 1);
            xmlInitUpload.Add("FileName", name + ".zip.aes");
            xmlInitUpload.Add("ContentLength", aes.Length);

            xmlInitUpload.Add("HashValue", Utils.MD5(aes), "algorithm", "MD5", "encoding", "Base64");

            xmlInitUpload.Close("FileSignature");

            xmlInitUpload.Close("FileSignatureList");

            xmlInitUpload.Close("Document");
            xmlInitUpload.Close("DocumentList");

            xmlInitUpload.Close("InitUpload");
        }

        private void SignXadesBes(string serialNumber) {
            XadesBes xadesBes = new XadesBes();
            // The XML text and the serial number are passed to XadesBes, and its result becomes
            // the text that SendInitUpload posts.
            initUploadSigned = xadesBes.Sign(xmlInitUpload.ToString(), serialNumber);
        }

        private void SendInitUpload() {

           // The signed XML is posted as application/xml, and the JSON reply is parsed into
           // InitUploadResponse, which the later steps read.
           Stream responseStream = Internet.Post(JPK_URI + "/api/Storage/InitUploadSigned", initUploadSigned, "application/xml");
           DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(InitUploadResponse));
           initUploadResponse = serializer.ReadObject(responseStream) as InitUploadResponse;

        }

        private void SendToAzureStorage() {

            // Every target receives the whole encrypted archive, with the headers and the method
            // the gateway listed for it.
            foreach (RequestToUploadFile requestToUpload in initUploadResponse.RequestToUploadFileList) {

                WebHeaderCollection header = new WebHeaderCollection();

                foreach (HeaderList item in requestToUpload.HeaderList) {

                    header.Add(item.Key, item.Value);
                }

                // A failed upload returns null; it stops the send before FinishUpload.
                if (Internet.Request(requestToUpload.Url, requestToUpload.Method, aes, header) == null)
                    throw new WebException("Nie przesłano pliku " + requestToUpload.FileName);
             }
        
        }

        private void FinishUpload() {

            // Blob names are copied in the order the targets arrived, one name per target.
            finishUploadRequest = new FinishUploadRequest();
            finishUploadRequest.ReferenceNumber = initUploadResponse.ReferenceNumber;
            finishUploadRequest.AzureBlobNameList = new string[initUploadResponse.RequestToUploadFileList.Length];

            for (int i = 0; i < finishUploadRequest.AzureBlobNameList.Length; i++) {
                finishUploadRequest.AzureBlobNameList[i] = initUploadResponse.RequestToUploadFileList[i].BlobName;
            }

            MemoryStream memory = new MemoryStream();

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FinishUploadRequest));
            serializer.WriteObject(memory, finishUploadRequest);
            // Rewinding lets the serialized JSON be read from its start as the request body.
            memory.Position = 0;

           // A rejected FinishUpload returns null; the reference number is then not saved.
           if (Internet.Post(JPK_URI + "/api/Storage/FinishUpload", memory, "application/json") == null)
               throw new WebException("Bramka nie przyjęła zakończenia wysyłki " + finishUploadRequest.ReferenceNumber);

        }

        private void SignWithRevenue(string authFileName) {

            // Encrypts the authorization file with the document's key and IV and the same cipher
            // settings as AES256Encrypt, so it must run after CreateKeysPair and CreateInitUpload.
            byte[] file = File.ReadAllBytes(authFileName);
            byte[] fileCrypt = null;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (RijndaelManaged aes = new RijndaelManaged())
                {

                    aes.KeySize = 256;
                    aes.BlockSize = 128;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Mode = CipherMode.CBC;

                    using (var cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(this.key, this.iv), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(file, 0, file.Length);
                        cryptoStream.Close();
                    }

                    fileCrypt = memoryStream.ToArray();

                }
            }

            // The encrypted data becomes an AuthData element inserted before the closing
            // InitUpload tag. This unsigned text is what SendInitUpload posts.
            initUploadSigned = xmlInitUpload.ToString().Replace("</InitUpload>","\r\n  <AuthData>" + Convert.ToBase64String(fileCrypt) + "</AuthData>\r\n</InitUpload>");

        }

        private void SaveError(Exception e) {
            // Encoding.Unicode writes UTF-16 with a byte order mark. Only the exception message is
            // kept.
            File.WriteAllText(fileName + ".error", e.Message, Encoding.Unicode);
        }

        /// <summary>
        /// Reached only when every earlier step succeeded, since any exception jumps straight to
        /// SaveError.
        /// </summary>
        private void SaveReferenceNumber() {
            File.WriteAllText(fileName + ".referenceNumber", finishUploadRequest.ReferenceNumber);
        }

        /// <summary>
        /// Signs nothing; the authorization file is encrypted into the request instead.
        /// </summary>
        public void SendWithRevenue(string fileName, string authFileName) {
            
            try {

                Load(fileName);

                CreateKeysPair();
                RSAEncrypt();

                ZIPCompress();
                AES256Encrypt();

                CreateInitUpload();
                SignWithRevenue(authFileName);

                SendInitUpload();
                SendToAzureStorage();

                FinishUpload();
                SaveReferenceNumber();

            }
            catch (Exception e){
                SaveError(e);
            }
        }

        /// <summary>
        /// Follows the same steps as SendWithRevenue, except that the InitUpload text is signed
        /// through XadesBes with serialNumber.
        /// </summary>
        public void SendWithQualifiedSignature(string fileName, string serialNumber)
        {

            try
            {

                Load(fileName);

                CreateKeysPair();
                RSAEncrypt();

                ZIPCompress();
                AES256Encrypt();

                CreateInitUpload();
                SignXadesBes(serialNumber);

                SendInitUpload();
                SendToAzureStorage();

                FinishUpload();
                SaveReferenceNumber();

            }
            catch (Exception e)
            {
                SaveError(e);
            }
        }
    
        /// <summary>
        /// Stops once the request is built. It writes the unsigned InitUpload to
        /// fileName.initUpload.xml and the encrypted archive to fileName.aes. The key survives only
        /// in RSA-wrapped form inside the XML, and the IV in plain form.
        /// </summary>
        public void SaveInitUpload(string fileName) {
            
            try {

                Load(fileName);

                CreateKeysPair();
                RSAEncrypt();

                ZIPCompress();
                AES256Encrypt();

                CreateInitUpload();

                xmlInitUpload.Save(fileName + ".initUpload.xml");

                File.WriteAllBytes(fileName + ".aes", aes);

            }
            catch (Exception e){
                SaveError(e);
            }
        }

        /// <summary>
        /// Needs the .aes file from the same SaveInitUpload run, because only its key matches the
        /// signed InitUpload.
        /// </summary>
        public void SendWithExternalSignature(string fileName, string initUploadFileName) {

            try
            {

                // Load is still needed so that fileName is set for the .error and .referenceNumber
                // files.
                Load(fileName);

                // The externally signed XML is posted exactly as read. The .aes name is the same
                // one SaveInitUpload writes.
                initUploadSigned = File.ReadAllText(initUploadFileName);
                aes = File.ReadAllBytes(fileName + ".aes");
               
                SendInitUpload();
                SendToAzureStorage();

                FinishUpload();
                SaveReferenceNumber();

            }
            catch (Exception e)
            {
                SaveError(e);
            }
        }
    
    }
}
