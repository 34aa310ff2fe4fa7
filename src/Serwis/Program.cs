/*
 * Runs one action, chosen by the option in the first argument, and passes the remaining arguments
 * on, mostly as file names. Fewer than two arguments, or an unknown option, does nothing. Each
 * option returns right after its action.
 */
using System;
using System.Collections.Generic;

namespace Serwis
{
    sealed class Program
    {
        [STAThread]
        static void Main(string[] args)
        {

            if (args.Length < 2)
                return;
        
            // Writes the certificate list to the file named by args[1].
            if (args[0] == "-c") { // Certyfikaty
                Certificates certificate = new Certificates();
                certificate.Process(args[1]);
                return;
            }

            // SignFile signs a file and writes the result beside it; JPKSender signs its
            // InitUpload text with Sign.
            if (args[0] == "-s") { // Podpis
                XadesBes xadesBes = new XadesBes();
                xadesBes.SignFile(args[1], args[2]);
                return;
            }

            // This option, like -s, -e, -j and -p, also reads args[2]; -w reads up to args[3].
            if (args[0] == "-r") { // JPK + Podpis danymi autoryzującymi
                JPKSender jpkSender = new JPKSender();
                jpkSender.SendWithRevenue(args[1], args[2]);
                return;
            }


            // Writes fileName.initUpload.xml and fileName.aes. The -e option later sends them
            // together with an externally signed XML.
            if (args[0] == "-i") { // JPK Tylko zapisuje InitUpload oraz szyfrowane AES
                JPKSender jpkSender = new JPKSender();
                jpkSender.SaveInitUpload(args[1]);
                return;
            }

            if (args[0] == "-e") { // JPK + Podpis zewnętrzny InitUpload
                JPKSender jpkSender = new JPKSender();
                jpkSender.SendWithExternalSignature(args[1], args[2]);
                return;
            }

            if (args[0] == "-j") { // JPK + Podpis kwalifikowany
                JPKSender jpkSender = new JPKSender();
                jpkSender.SendWithQualifiedSignature(args[1], args[2]);
                return;
            }


            // -v and -t differ only in the flag passed to Validate.
            if (args[0] == "-v") { // Walidacja
                XMLValidator xmlValidator = new XMLValidator();
                xmlValidator.Validate(args[1], false);
                return;
            }

            if (args[0] == "-t") { // Walidacja
                XMLValidator xmlValidator = new XMLValidator();
                xmlValidator.Validate(args[1], true);
                return;
            }

            
            // args[2] and args[3] go to Check as nip and account, and the answer is written to the
            // file named by args[1].
            if (args[0] == "-w") { // White List
                WhiteList whiteList = new WhiteList();
                whiteList.Check(args[1], args[2], args[3]);
                return;
            }

            // args[2] is the nip, and the status is written to the file named by args[1].
            if (args[0] == "-p") { // Status VAT
                StatusVAT statusVAT = new StatusVAT();
                statusVAT.Check(args[1], args[2]);
                return;
            }


        }
    }
}
