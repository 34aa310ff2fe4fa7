/*
 * Asks whether an account belongs to a nip, using the address in the AdresBialejListy setting. It
 * writes TAK, NIE, an error message or ERROR to the given file.
 */
using System;
using System.IO;

namespace Serwis
{
    class WhiteList
    {
        public void Check(string fileName, string nip, string account)
        {
            try
            {

                string responseText = new StreamReader( Internet.Request(serwis.AppSettingManager.GetApplicationSettingActual("AdresBialejListy") + "/api/check/nip/" + nip + "/bank-account/" + account, "GET", null, null, "", true)).ReadToEnd();
                string status = "ERROR";

                // Only the quoted values TAK and NIE are recognized. Anything else falls through
                // to the message check and otherwise stays ERROR.
                if (responseText.IndexOf( "\"accountAssigned\":\"TAK\"") > 0)
                    status = "TAK";
                else if (responseText.IndexOf("\"accountAssigned\":\"NIE\"") > 0)
                    status = "NIE";
                else if (responseText.IndexOf("\"message\":\"") > 0) {
                    // The 11 skipped characters are the key and the value's opening quote, so only
                    // the message text is kept.
                    int begin = responseText.IndexOf("\"message\":\"") + 11;
                    int end = responseText.IndexOf("\"", begin);

                    status = responseText.Substring(begin, end - begin);

                }
            
                File.WriteAllText(fileName, status);

            }
            catch (Exception)
            {
                File.WriteAllText(fileName, "ERROR");
            }
            

        }
       
    }

}
