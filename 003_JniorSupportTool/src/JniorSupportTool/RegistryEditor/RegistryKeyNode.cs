using System.Drawing;
using Aga.Controls.Tree;
using Evraria.Jnior;

namespace JniorSupportTool.RegistryEditor
{
    /// <summary>
    /// A registry key or folder in the Registry Editor's tree.
    /// </summary>
    public class RegistryKeyNode : Node
    {
        public RegistryKeyNode(string text) : base(text)
        {
            TextColor = Color.Black;
        }

        public JniorRegistryKey RegistryKey { get; set; }

        /// <summary>
        /// The key's full name; a folder's ends with "/".
        /// </summary>
        public string RegistryKeyName
        {
            get { return RegistryKey != null ? RegistryKey.Key : Text; }
        }

        public string Value
        {
            get { return RegistryKey != null ? RegistryKey.Value : null; }
        }

        public Image Icon
        {
            get { return null; }
        }

        public Color TextColor { get; set; }
    }

    /// <summary>
    /// The root of one device's registry: the node that holds its connection and model.
    /// </summary>
    public class RegistryJniorNode : RegistryKeyNode
    {
        public RegistryJniorNode(string host) : base(host)
        {
        }

        public JniorConnection JniorConnection { get; set; }
        public RegistryModel RegistryModel { get; set; }
    }
}
