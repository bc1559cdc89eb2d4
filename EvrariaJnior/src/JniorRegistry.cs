/*
 * The client's copy of a unit's registry. A key is made the first time its name is asked for, and
 * gets an id that read requests carry and the unit echoes. Value stays null until the unit has sent
 * it. Names are full paths such as "/IpConfig/NTPServer"; folders end with "/".
 */
using System;
using System.Collections.Generic;

namespace Evraria.Jnior
{
    public class JniorRegistryKey
    {
        public string Value;

        public JniorRegistryKey(Int16 uniqueId, string key)
        {
            UniqueId = uniqueId;
            Key = key;
        }

        public Int16 UniqueId { get; private set; }
        public string Key { get; private set; }
        public string DefaultValue { get; set; }
    }

    public class JniorRegistry
    {
        private Dictionary<string, JniorRegistryKey> _keysByName = new Dictionary<string, JniorRegistryKey>();
        private Dictionary<Int16, JniorRegistryKey> _keysById = new Dictionary<Int16, JniorRegistryKey>();
        private Int16 _lastId;

        public JniorRegistryKey GetRegistryKeyByName(string name)
        {
            if (!name.StartsWith("/"))
                name = "/" + name;
            lock (this)
            {
                JniorRegistryKey key;
                if (!_keysByName.TryGetValue(name, out key))
                {
                    key = new JniorRegistryKey(++_lastId, name);
                    _keysByName[name] = key;
                    _keysById[key.UniqueId] = key;
                }
                return key;
            }
        }

        public JniorRegistryKey GetRegistryKeyById(Int16 uniqueId)
        {
            lock (this)
            {
                JniorRegistryKey key;
                return _keysById.TryGetValue(uniqueId, out key) ? key : null;
            }
        }

        public void RemoveKey(JniorRegistryKey key)
        {
            lock (this)
            {
                _keysByName.Remove(key.Key);
                _keysById.Remove(key.UniqueId);
            }
        }
    }
}
