/*
 * Tree node for a macro row. Setting Row notifies the tree model so the view refreshes, and
 * MacroActionCompare orders macros by it. MacroActionNodesByCol exposes a table keyed by column
 * that callers fill.
 */
using System.Collections;
using Aga.Controls.Tree;
using System.Windows.Forms;
namespace JniorSupportTool
{
    class MacroNode : Node
    {
        private int row;
        private Hashtable macroActionNodesByCol = new Hashtable();
        public MacroNode(string text) : base(text) { }
        public string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        public Hashtable MacroActionNodesByCol
        {
            get { return macroActionNodesByCol; }
        }
  
        public int Row
        {
            get { return this.row; }
            set 
            {
                row = value;
                NotifyModel();
            }
        }
    }
}
