/*
 * StepNode is one step's row in an update tree. Setting Checked, Status, Elapsed or Progress calls
 * NotifyModel so the tree learns of the change, while Property and ForeColor don't.
 * ToolTipProvider shows a step's LoadProperty text as the row's tooltip.
 */
using System;
using System.Windows.Forms;

using JniorUpdateLibrary;
using JniorUpdateLibrary.LoaderTypes;

using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;



namespace JniorSupportTool
{
  internal class StepNode : Node
  {
    private string m_status;
    private string m_elapsed;
    private string m_progress;
    private bool m_checked=true;
    private System.Drawing.Color _foreColor = System.Drawing.Color.Black;

    private LoadProperty m_property;
    public StepNode(string name):base(name)
    {
    }

    public bool Checked { get{return m_checked;} set{m_checked=value;NotifyModel();}}
    /// <summary>
    /// Only the text before the first carriage return is kept, so "Done\r\nretry" becomes "Done"; a
    /// null value throws.
    /// </summary>
    public string Status{get{return m_status;} set{if(value.Contains("\r"))m_status=value.Substring(0,value.IndexOf('\r'));else m_status=value;NotifyModel();}}
    public string Elapsed{get{return m_elapsed;} set{m_elapsed=value;NotifyModel();}}
    public string Progress{get{return m_progress;} set{m_progress=value;NotifyModel();}}
    public LoadProperty Property{get{return m_property;} set{m_property=value;}}
    public System.Drawing.Color ForeColor { get { return _foreColor; } set { _foreColor = value; } }

  }

  internal class ToolTipProvider : IToolTipProvider
  {
    public string GetToolTip(TreeNodeAdv node, NodeControl nodeControl)
    {
      StepNode stepNode = (StepNode)node.Tag;
      if (stepNode!=null && stepNode.Property!=null)
      {
        return stepNode.Property.ToString();
      }
      // Rows without a step or property get an empty tooltip.
      return "";
    }
  }



}
