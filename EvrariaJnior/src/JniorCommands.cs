/*
 * The commands JniorConnection sends. SendCommand writes the public fields in the order declared
 * here, so they are the wire layout: the first is the command byte, numbers are big-endian and
 * strings are a 7-bit length followed by their bytes. A list carries its count in front.
 */
using System;

namespace Evraria.Jnior
{
    public class JniorLogin
    {
        public byte Command = (byte)JniorPacketsTypes.SendLogin;
        public string UserName;
        public string Password;

        public JniorLogin(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }
    }

    public class NonceRequest
    {
        public byte Command = (byte)JniorPacketsTypes.NonceRequest;
    }

    /// <summary>
    /// Asks the unit to secure the connection; it answers with a TextualResponse, on which the
    /// client starts TLS.
    /// </summary>
    public class UpgradeTLS
    {
        public byte Command = (byte)JniorPacketsTypes.TextualResponse;
    }

    /// <summary>
    /// Operation 1 closes, 2 opens and 3 toggles the output channel (1-based); the unit answers
    /// with a monitor packet.
    /// </summary>
    public class JniorCommand
    {
        public byte Command = (byte)JniorPacketsTypes.Command;
        public byte Operation;
        public byte Channel;

        public JniorCommand(int operation, int channel)
        {
            Operation = (byte)operation;
            Channel = (byte)channel;
        }
    }

    public class JniorListRegistry
    {
        public byte Command = (byte)JniorPacketsTypes.ListRegistry;
        public string RegistryNode;

        public JniorListRegistry(string registryNode)
        {
            RegistryNode = registryNode;
        }
    }

    public class JniorListRegistryResponse
    {
        public string[] RegistryNodeChildren;
    }

    public class JniorReadRegistryKey
    {
        public Int16 UniqueId;
        public string Key;

        public JniorReadRegistryKey(Int16 uniqueId, string key)
        {
            UniqueId = uniqueId;
            Key = key;
        }
    }

    public class JniorReadRegistryKeys
    {
        public byte Command = (byte)JniorPacketsTypes.ReadRegistry;
        public Int16 Count;
        public JniorReadRegistryKey[] Keys;

        public JniorReadRegistryKeys(JniorReadRegistryKey[] keys)
        {
            Count = (Int16)keys.Length;
            Keys = keys;
        }
    }

    public class JniorWriteRegistryKey
    {
        public string Key;
        public string Value;

        public JniorWriteRegistryKey(JniorRegistryKey key)
        {
            Key = key.Key.TrimStart('/');
            Value = key.Value ?? "";
        }
    }

    public class JniorWriteRegistryKeys
    {
        public byte Command = (byte)JniorPacketsTypes.WriteRegistry;
        public Int16 Count;
        public JniorWriteRegistryKey[] Keys;

        public JniorWriteRegistryKeys(JniorRegistryKey[] keys)
        {
            Count = (Int16)keys.Length;
            Keys = Array.ConvertAll(keys, key => new JniorWriteRegistryKey(key));
        }
    }
}
