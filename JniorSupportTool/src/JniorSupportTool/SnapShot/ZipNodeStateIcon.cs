using System;
using System.Drawing;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;

namespace JniorSupportTool.SnapShot
{
    /// <summary>
    /// The snapshot tree's icon: the zip picture for a packaged snapshot, a folder or a page for the rest.
    /// </summary>
    public class ZipNodeStateIcon : NodeStateIcon
    {
        protected override Image GetIcon(TreeNodeAdv node)
        {
            Node n = node.Tag as Node;
            if (n != null && n.Text != null && n.Text.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                return Properties.Resources.Zip;
            return base.GetIcon(node);
        }
    }
}
