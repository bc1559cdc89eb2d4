/*
 * Downloads the public release list and parses it into a JObject, returning null after logging
 * when the download yields nothing or parsing fails.
 */
using System;
using Newtonsoft.Json.Linq;
using Evraria;
using Microsoft.Win32;

public class ReleasedFiles
{
    public static JObject GetReleasedFileInformation()
    {
        try
        {
            string url = GetReleasesUrl("http://releases.example/releases/public/") + "all-releases.json";
            HttpGet getter = new HttpGet();
            getter.Do(url);
            // Echoes the raw body to the console.
            Console.WriteLine(getter.Content);

            if (!string.IsNullOrEmpty(getter.Content))
            {
                return JObject.Parse(getter.Content);
            }

        }
        catch (Exception ex)
        {
            AppLog.Error("Error getting release information", ex);
        }
        return null;
    }

    /// <summary>
    /// The folder that holds the release list and the released files: the registry value ReleasesUrl under the
    /// tool's key when it is set (a server on this machine, say), else defaultUrl.
    /// </summary>
    public static string GetReleasesUrl(string defaultUrl)
    {
        RegistryKey regKey = Registry.CurrentUser.OpenSubKey(JniorSupportTool.Constants.JniorSupportToolKey);
        object releasesUrl = regKey != null ? regKey.GetValue("ReleasesUrl") : null;
        return releasesUrl != null ? releasesUrl.ToString() : defaultUrl;
    }
}
