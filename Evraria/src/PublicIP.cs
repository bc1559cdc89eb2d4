/*
 * Returns the machine's public IP address as text by sending an HTTPS GET to the ipify service,
 * reading the whole response body and logging it.
 */
using System;
using System.IO;
using System.Net;

namespace Evraria
{
    public class PublicIP
    {
        public static string Get()
        {
            try
            {
                var sUrl = "https://api.ipify.org";

                var req = (HttpWebRequest)WebRequest.Create(sUrl);

                using (var hwr = (HttpWebResponse)req.GetResponse())
                using (var sr = new StreamReader(hwr.GetResponseStream()))
                {
                    var sIP = sr.ReadToEnd();

                    AppLog.Info("Public IP: " + sIP);

                    return sIP;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("Error getting public IP Address", ex);
                // Any failure, network or HTTP alike, is logged and returns an empty string
                // instead of throwing, so callers must check for it.
                return "";
            }
        }
    }
}
