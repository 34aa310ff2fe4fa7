/*
 * Looks up one nip for today's date at the address in the AdresBialejListy setting. It writes a
 * single value to a file: the statusVat value, the message from an error reply, or ERROR.
 */
using System;
using System.IO;

namespace Serwis
{
    class StatusVAT
    {
        public void Check(string fileName, string nip)
        {
            try
            {

                // showException is true, so an HTTP error still yields a body whose message can be
                // read.
                string responseText = new StreamReader( Internet.Request(serwis.AppSettingManager.GetApplicationSettingActual("AdresBialejListy") + "/api/search/nip/" + nip + "?date=" + DateTime.Now.ToString("yyyy-MM-dd"), "GET", null, null, "", true)).ReadToEnd();
                string status = "ERROR";

                if (responseText.IndexOf( "\"statusVat\":") > 0) 
                {
                    // The key text is 12 characters long, so +13 also skips the value's opening
                    // quote: from "statusVat":"ABC" the substring is ABC.
                    int begin = responseText.IndexOf("\"statusVat\":") + 13;
                    int end = responseText.IndexOf("\"", begin);

                    status = responseText.Substring(begin, end - begin);

                }
                else if (responseText.IndexOf("\"message\":\"") > 0) {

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
