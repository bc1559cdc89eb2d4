using System.Collections.Generic;
using Evraria.Jnior;

namespace JniorSupportTool.RegistryEditor
{
    /// <summary>
    /// The registry of one device as the Registry Editor shows it.
    /// </summary>
    public class RegistryModel
    {
        public delegate void ModelUpdatedHandler(object sender, string registryNode);
        public event ModelUpdatedHandler ModelUpdated;

        private readonly JniorConnection _jniorConnection;

        public RegistryModel(JniorConnection jniorConnection)
        {
            _jniorConnection = jniorConnection;
        }

        public string GetHost()
        {
            return _jniorConnection.Host;
        }

        public void Reset()
        {
        }

        public void ListFolder(string folder)
        {
        }

        public IEnumerable<KeyValuePair<string, JniorRegistryKey>> GetKeys(string folder)
        {
            return new KeyValuePair<string, JniorRegistryKey>[0];
        }

        public void WriteRegistryKey(string key, string value)
        {
        }

        public void UpdateRegistryKey(JniorRegistryKey registryKey)
        {
        }

        public void RemoveFolder(string folder)
        {
        }
    }
}
