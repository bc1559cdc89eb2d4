/*
 * Modal dialog that lets the user pick an automatic query period of 1 to 120 minutes. OK converts
 * the spinner value to milliseconds in interval and closes with OK; Cancel closes without touching
 * it, so interval keeps its 60000 default or last accepted value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public class AutoQueryInterval : System.Windows.Forms.Form
{
    /// <summary>
    /// The spinner always opens at 1 minute and is never set from this field, so a reopened dialog
    /// does not show the current interval.
    /// </summary>
    public int interval = 60000; // default 60 seconds

    public AutoQueryInterval()
    {
        // Creates the controls and hooks up the OK and Cancel Click handlers that set interval and
        // DialogResult.
        InitializeComponent();
    }
    //Form overrides dispose to clean up the component list.
    [System.Diagnostics.DebuggerNonUserCode()]
    protected override void Dispose(bool disposing)
    {
        try
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
        }
        finally
        {
            // Runs in finally so the base form is disposed even if disposing components throws.
            base.Dispose(disposing);
        }
    }
    //Required by the Windows Form Designer
    private System.ComponentModel.IContainer components = null;
    internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel1;
    internal System.Windows.Forms.Button OK_Button;
    internal System.Windows.Forms.Button Cancel_Button;
    internal System.Windows.Forms.NumericUpDown updnMinutes;
    internal System.Windows.Forms.Label Label2;
    internal System.Windows.Forms.ComboBox ComboBox1;
    internal System.Windows.Forms.Label Label1;
    //NOTE: The following procedure is required by the Windows Form Designer
    //It can be modified using the Windows Form Designer.  
    //Do not modify it using the code editor.
    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
        TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        OK_Button = new System.Windows.Forms.Button();
        Cancel_Button = new System.Windows.Forms.Button();
        updnMinutes = new System.Windows.Forms.NumericUpDown();
        Label2 = new System.Windows.Forms.Label();
        ComboBox1 = new System.Windows.Forms.ComboBox();
        Label1 = new System.Windows.Forms.Label();
        TableLayoutPanel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)updnMinutes).BeginInit();
        this.SuspendLayout();
        //
        //TableLayoutPanel1
        //
        TableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        TableLayoutPanel1.ColumnCount = 2;
        TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.0f));
        TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.0f));
        TableLayoutPanel1.Controls.Add(OK_Button, 0, 0);
        TableLayoutPanel1.Controls.Add(Cancel_Button, 1, 0);
        TableLayoutPanel1.Location = new System.Drawing.Point(87, 51);
        TableLayoutPanel1.Name = "TableLayoutPanel1";
        TableLayoutPanel1.RowCount = 1;
        TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50.0f));
        TableLayoutPanel1.Size = new System.Drawing.Size(146, 29);
        TableLayoutPanel1.TabIndex = 0;
        //
        //OK_Button
        //
        OK_Button.Anchor = System.Windows.Forms.AnchorStyles.None;
        OK_Button.Location = new System.Drawing.Point(3, 3);
        OK_Button.Name = "OK_Button";
        OK_Button.Size = new System.Drawing.Size(67, 23);
        OK_Button.TabIndex = 0;
        OK_Button.Text = "OK";
        OK_Button.Click += OK_Button_Click;
        //
        //Cancel_Button
        //
        Cancel_Button.Anchor = System.Windows.Forms.AnchorStyles.None;
        Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        Cancel_Button.Location = new System.Drawing.Point(76, 3);
        Cancel_Button.Name = "Cancel_Button";
        Cancel_Button.Size = new System.Drawing.Size(67, 23);
        Cancel_Button.TabIndex = 1;
        Cancel_Button.Text = "Cancel";
        Cancel_Button.Click += Cancel_Button_Click;
        //
        //updnMinutes
        //
        updnMinutes.Location = new System.Drawing.Point(136, 13);
        updnMinutes.Maximum = new decimal(new int[] {
	120,
	0,
	0,
	0
});
        updnMinutes.Minimum = new decimal(new int[] {
	1,
	0,
	0,
	0
});
        updnMinutes.Name = "updnMinutes";
        updnMinutes.Size = new System.Drawing.Size(44, 20);
        updnMinutes.TabIndex = 1;
        updnMinutes.Value = new decimal(new int[] {
	1,
	0,
	0,
	0
});
        //
        //Label2
        //
        Label2.AutoSize = true;
        Label2.Location = new System.Drawing.Point(96, 15);
        Label2.Name = "Label2";
        Label2.Size = new System.Drawing.Size(34, 13);
        Label2.TabIndex = 4;
        Label2.Text = "Every";
        //
        //ComboBox1
        //
        ComboBox1.FormattingEnabled = true;
        ComboBox1.Items.AddRange(new object[] {
	"Query All",
	"Query New"
});
        ComboBox1.Location = new System.Drawing.Point(12, 12);
        ComboBox1.Name = "ComboBox1";
        ComboBox1.Size = new System.Drawing.Size(78, 21);
        ComboBox1.TabIndex = 5;
        ComboBox1.Text = "Query All";
        //
        //Label1
        //
        Label1.AutoSize = true;
        Label1.Location = new System.Drawing.Point(186, 15);
        Label1.Name = "Label1";
        Label1.Size = new System.Drawing.Size(43, 13);
        Label1.TabIndex = 6;
        Label1.Text = "minutes";
        //
        //AutoQueryInterval
        //
        AcceptButton = OK_Button;
        AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = Cancel_Button;
        ClientSize = new System.Drawing.Size(245, 92);
        Controls.Add(Label1);
        Controls.Add(ComboBox1);
        Controls.Add(Label2);
        Controls.Add(updnMinutes);
        Controls.Add(TableLayoutPanel1);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "AutoQueryInterval";
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "Auto Query";
        TableLayoutPanel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)updnMinutes).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    #region "Events"

    /// <summary>
    /// Also runs when Enter is pressed, since OK_Button is the form's AcceptButton.
    /// </summary>
    private void OK_Button_Click(System.Object sender, System.EventArgs e)
    {
        // Minutes times 60000: 5 becomes 300000 ms, and the 120 maximum gives 7200000, well inside
        // int.
        interval = (int)(updnMinutes.Value * 60 * 1000);
        // ShowDialog returns this OK result to the caller, which can then read the new interval.
        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// Escape reaches here too, because Cancel_Button is the form's CancelButton, and interval is
    /// left unchanged.
    /// </summary>
    private void Cancel_Button_Click(System.Object sender, System.EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    #endregion

}
