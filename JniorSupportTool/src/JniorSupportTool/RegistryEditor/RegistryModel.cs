using System;
using System.Collections.Generic;
using System.Threading;
using Evraria;
using Evraria.Jnior;

namespace JniorSupportTool.RegistryEditor
{
    /// <summary>
    /// The registry of one device as the Registry Editor shows it: the keys and sub-folders of each folder listed so
    /// far. Folder names end with "/" and the root is "/". A listing runs on a thread of its own (it waits for a reply
    /// that the connection hands over on the thread pool) and raises ModelUpdated with its folder; a key is written
    /// at once, and its folder is listed again. Listings (and the reads of the ModelUpdated handlers) run one at a
    /// time: a list reply does not name its folder, and a listing clears the values of the keys it lists so that
    /// they are read again.
    /// </summary>
    public class RegistryModel
    {
        public delegate void ModelUpdatedHandler(object sender, string registryNode);
        public event ModelUpdatedHandler ModelUpdated;

        private readonly JniorConnection _jniorConnection;
        private readonly Dictionary<string, List<KeyValuePair<string, JniorRegistryKey>>> _folders = new Dictionary<string, List<KeyValuePair<string, JniorRegistryKey>>>();
        private readonly AutoResetEvent _listReceived = new AutoResetEvent(false);
        private string[] _listing;

        public RegistryModel(JniorConnection jniorConnection)
        {
            _jniorConnection = jniorConnection;
            _jniorConnection.ListRegistryResponseReceived += jniorConnection_ListRegistryResponseReceived;
        }

        private void jniorConnection_ListRegistryResponseReceived(object sender, PacketEventArgs args)
        {
            _listing = ((JniorListRegistryResponse)args.GetPacket().Packet).RegistryNodeChildren;
            _listReceived.Set();
        }

        public string GetHost()
        {
            return _jniorConnection.Host;
        }

        public void Reset()
        {
            lock (_folders)
                _folders.Clear();
        }

        public void ListFolder(string folder)
        {
            new Thread(delegate()
            {
                lock (_listReceived)
                {
                    List(folder);
                    ModelUpdatedHandler handler = ModelUpdated;
                    if (handler != null)
                        handler(this, folder);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Lists a folder on the device; the caller holds _listReceived. A failed listing keeps what was listed before.
        /// </summary>
        private IEnumerable<KeyValuePair<string, JniorRegistryKey>> List(string folder)
        {
            _listReceived.Reset();
            // the device lists "" for the root and a folder by its name without the last "/"
            if (_jniorConnection.SendCommand(new JniorListRegistry(folder.Trim('/'))) && _listReceived.WaitOne(10000))
            {
                List<KeyValuePair<string, JniorRegistryKey>> keys = new List<KeyValuePair<string, JniorRegistryKey>>();
                foreach (string name in _listing)
                {
                    JniorRegistryKey registryKey = _jniorConnection.Registry.GetRegistryKeyByName(name);
                    if (!name.EndsWith("/"))
                        registryKey.Value = null;
                    keys.Add(new KeyValuePair<string, JniorRegistryKey>(registryKey.Key, registryKey));
                }
                keys.Sort((a, b) => StringComparer.OrdinalIgnoreCase.Compare(a.Key, b.Key));
                lock (_folders)
                    _folders[folder] = keys;
            }
            else
                AppLog.Error("Registry folder " + folder + " could not be listed on " + GetHost());
            return GetKeys(folder);
        }

        public IEnumerable<KeyValuePair<string, JniorRegistryKey>> GetKeys(string folder)
        {
            lock (_folders)
            {
                List<KeyValuePair<string, JniorRegistryKey>> keys;
                if (_folders.TryGetValue(folder, out keys))
                    return new List<KeyValuePair<string, JniorRegistryKey>>(keys);
                return new List<KeyValuePair<string, JniorRegistryKey>>();
            }
        }

        public void WriteRegistryKey(string key, string value)
        {
            Write(key, value);
            ListFolder(GetFolder(key));
        }

        /// <summary>
        /// Writes the key's value; an empty value removes the key.
        /// </summary>
        public void UpdateRegistryKey(JniorRegistryKey registryKey)
        {
            WriteRegistryKey(registryKey.Key, registryKey.Value);
        }

        /// <summary>
        /// Removes a folder by removing each of its keys, those of its sub-folders too.
        /// </summary>
        public void RemoveFolder(string folder)
        {
            new Thread(delegate()
            {
                lock (_listReceived)
                    RemoveKeys(folder);
                ListFolder(GetFolder(folder));
            }) { IsBackground = true }.Start();
        }

        private void RemoveKeys(string folder)
        {
            foreach (KeyValuePair<string, JniorRegistryKey> pair in List(folder))
            {
                if (pair.Key.EndsWith("/"))
                    RemoveKeys(pair.Key);
                else
                    Write(pair.Key, "");
            }
        }

        private void Write(string key, string value)
        {
            try
            {
                if (!_jniorConnection.WriteRegistryKey(key, value))
                    AppLog.Error("Registry key " + key + " was not written on " + GetHost());
            }
            catch (Exception ex)
            {
                AppLog.Error("Registry key " + key + " was not written on " + GetHost(), ex);
            }
        }

        /// <summary>
        /// The folder that holds a key or folder.
        /// </summary>
        private static string GetFolder(string key)
        {
            return key.Substring(0, key.TrimEnd('/').LastIndexOf('/') + 1);
        }
    }
}
