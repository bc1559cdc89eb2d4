/*
 * Downloads the public release list and parses it into a JObject, returning null after logging
 * when the download yields nothing or parsing fails.
 */
using System;
using Newtonsoft.Json.Linq;
using Evraria;

public class ReleasedFiles
{
    public static JObject GetReleasedFileInformation()
    {
        try
        {
            string url = "http://releases.example/releases/public/all-releases.json";
            HttpGet getter = new HttpGet();
            getter.Do(url);
            // Echoes the raw body to the console.
            Console.WriteLine(getter.Content);

            if (!string.IsNullOrEmpty(getter.Content))
            {
                JObject getReleaseFileInfo = JObject.Parse(getter.Content);
                return getReleaseFileInfo;
            }

        }
        catch (Exception ex)
        {
            AppLog.Error("Error getting release information", ex);
        }
        return null;
    }
}
