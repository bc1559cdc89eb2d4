/*
 * A fixed dialog with two date-and-time pickers. BeginTime and EndTime read and write the pickers
 * directly. Nothing here checks that the begin time comes before the end time, so callers must.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Asks for a range of time, from BeginTime to EndTime.
    /// </summary>
    public class ViewRange : Form
    {
        private DateTimePicker dtpBegin = new DateTimePicker();
        private DateTimePicker dtpEnd = new DateTimePicker();

        public ViewRange()
        {
            Label lblBegin = new Label();
            Label lblEnd = new Label();
            Button btnOk = new Button();
            Button btnCancel = new Button();

            Text = "View Range";
            lblBegin.Text = "From:";
            lblEnd.Text = "To:";
            dtpBegin.Format = DateTimePickerFormat.Custom;
            // The format shows minutes only, but Value still carries any seconds that were in the
            // value set.
            dtpBegin.CustomFormat = "MM/dd/yyyy HH:mm";
            dtpEnd.Format = DateTimePickerFormat.Custom;
            dtpEnd.CustomFormat = "MM/dd/yyyy HH:mm";
            btnOk.Text = "OK";
            btnCancel.Text = "Cancel";
            btnOk.DialogResult = DialogResult.OK;
            btnCancel.DialogResult = DialogResult.Cancel;

            lblBegin.SetBounds(9, 15, 45, 17);
            dtpBegin.SetBounds(60, 12, 150, 20);
            lblEnd.SetBounds(9, 41, 45, 17);
            dtpEnd.SetBounds(60, 38, 150, 20);
            btnOk.SetBounds(54, 72, 75, 23);
            btnCancel.SetBounds(135, 72, 75, 23);

            ClientSize = new Size(222, 107);
            Controls.AddRange(new Control[] { lblBegin, dtpBegin, lblEnd, dtpEnd, btnOk, btnCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public DateTime BeginTime
        {
            get { return dtpBegin.Value; }
            // DateTimePicker throws ArgumentOutOfRangeException for a value outside its
            // MinDate..MaxDate range.
            set { dtpBegin.Value = value; }
        }

        public DateTime EndTime
        {
            get { return dtpEnd.Value; }
            set { dtpEnd.Value = value; }
        }
    }
}
