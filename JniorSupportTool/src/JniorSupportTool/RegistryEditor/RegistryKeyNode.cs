using System.Drawing;
using Aga.Controls.Tree;
using Evraria.Jnior;

namespace JniorSupportTool.RegistryEditor
{
    /// <summary>
    /// A registry key or folder in the Registry Editor's tree, made from its full name and shown by its last part.
    /// </summary>
    public class RegistryKeyNode : Node
    {
        // Blank placeholders for the folder and key images.
        private static readonly Image FolderIcon = new Bitmap(16, 16), KeyIcon = new Bitmap(16, 16);

        public RegistryKeyNode(string text) : base(text.TrimEnd('/').Substring(text.TrimEnd('/').LastIndexOf('/') + 1))
        {
            TextColor = Color.Black;
        }

        public JniorRegistryKey RegistryKey { get; set; }

        /// <summary>
        /// The key's full name; a folder's ends with "/" and the device's is "/".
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
            get { return RegistryKeyName.EndsWith("/") ? FolderIcon : KeyIcon; }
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
