using Newtonsoft.Json.Linq;

namespace JniorSupportTool
{
    /// <summary>
    /// A local file or folder listed on the Upload tab.
    /// </summary>
    public class LocalObject
    {
        public string FullName;

        public LocalObject(string fullName)
        {
            FullName = fullName;
        }

        public JObject GetJson()
        {
            JObject jObj = new JObject();
            jObj["Name"] = FullName;
            return jObj;
        }
    }

    /// <summary>
    /// One upload done from the Upload tab.
    /// </summary>
    public class HistoryObject
    {
        public string Date;
        public string FullName;
        public long Size;
        public string Version;
        public string RemoteHost;
        public string RemoteFolder;

        public JObject GetJson()
        {
            JObject jObj = new JObject();
            jObj["Date"] = Date;
            jObj["FullName"] = FullName;
            jObj["Size"] = Size;
            jObj["Version"] = Version;
            jObj["RemoteHost"] = RemoteHost;
            jObj["RemoteFolder"] = RemoteFolder;
            return jObj;
        }
    }
}
