/*
 * Downloads a URL's body into a byte buffer, and turns controller firmware version strings into
 * System.Version values so they can be ordered. HttpGet.Do fills ContentBytes, which Content then
 * decodes, and callers read the body through those properties. JanosVersion parses once in its
 * constructor and compares the parsed values.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using Evraria;

public class HttpGet
{

    public byte[] ContentBytes { get; private set; }

    public string Content
    {
        // ASCII decoding turns any byte above 127 into '?'; before any successful download this
        // yields an empty string.
        get { return ContentBytes != null ? Encoding.ASCII.GetString(ContentBytes) : ""; }
    }
	
    public string Do(string url)
    {
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                using (Stream stream = response.GetResponseStream())
                {
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        // A negative ContentLength means the server sent no length, so the whole
                        // stream is copied instead of reading a fixed count.
                        if (response.ContentLength >= 0)
                            ContentBytes = reader.ReadBytes((int) response.ContentLength);
                        else
                        {
                            using (MemoryStream memory = new MemoryStream())
                            {
                                stream.CopyTo(memory);
                                ContentBytes = memory.ToArray();
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // On failure ContentBytes keeps its earlier value, which is null on a new instance.
            AppLog.Error("error durring httpget for '" + url + "'", ex);
        }

        return string.Empty;

    }
	
}

class JanosVersion : IComparable
{
    private Version _version;
    public JanosVersion(string version)
    {
        _version = ParseJanosVersion(version);

    }

    public int CompareTo(object obj)
    {
        JanosVersion other = (JanosVersion)obj;

        return _version.CompareTo(other._version);

    }

    private Version ParseJanosVersion(string version)
    {
        string ver = version;
        ver = ver.Trim("v".ToCharArray());
        if (ver.Split(".".ToCharArray()).Length == 2) ver = ver.Contains("-") ? ver.Replace("-", ".0-") : ver + ".0";
        if (ver.StartsWith("v")) ver = ver.Substring(1);

        if (ver.Contains("-a")) ver = ver.Replace("-a", ".0.");
        else if (ver.Contains("-b")) ver = ver.Replace("-b", ".1.");
        else if (ver.Contains("-rc")) ver = ver.Replace("-rc", ".2.");
        else // "v1.4"
            ver += ".300000";

        string[] verParts = ver.Split(".".ToCharArray());

        if (verParts.Length > 4) verParts[3] = verParts[3] + int.Parse(verParts[4]).ToString("00");
        if (verParts.Length > 5) verParts[3] = verParts[3] + int.Parse(verParts[5]).ToString("000");

        ver = verParts[0];
        for (int i = 1; i < Math.Min(verParts.Length, 4); i++)
        {
            ver += "." + verParts[i];
        }
        return new Version(ver);
    }

}
