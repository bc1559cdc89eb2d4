/*
 * A tool window that covers a chosen control while long work runs. Call SetParent before showing
 * it, so that OnLoad can size it to that control. Worker threads can call the log, percentage and
 * style setters at any time; each one reposts itself through BeginInvoke to the window's thread
 * and returns before the change is made. Pressing Cancel only raises Canceled, and stopping the
 * work and closing the window are left to its handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// A progress window laid over a control while work runs: a log, a progress bar and, if Cancelable, a Cancel button.
    /// AppendLog, SetPercentage and SetProgressStyle may be called from any thread.
    /// </summary>
    public class LogOverlayForm : Form
    {
        private TextBox txtLog = new TextBox();
        private ProgressBar progressBar = new ProgressBar();
        private Button btnCancel = new Button();
        private Control _parent;

        public event EventHandler Canceled;

        public LogOverlayForm()
        {
            txtLog.Multiline = true;
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = ScrollBars.Vertical;
            btnCancel.Text = "Cancel";
            btnCancel.Visible = false;
            // The button only raises the event: it neither closes the form nor stops anything.
            btnCancel.Click += (sender, e) => { if (Canceled != null) Canceled(this, EventArgs.Empty); };

            txtLog.SetBounds(12, 12, 400, 200);
            txtLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            progressBar.SetBounds(12, 221, 319, 23);
            progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            btnCancel.SetBounds(337, 221, 75, 23);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            ClientSize = new Size(424, 256);
            Controls.AddRange(new Control[] { txtLog, progressBar, btnCancel });
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
        }

        public bool Cancelable
        {
            get { return btnCancel.Visible; }
            set { btnCancel.Visible = value; }
        }

        /// <summary>
        /// The control that the window covers when shown.
        /// </summary>
        public void SetParent(Control parent)
        {
            _parent = parent;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Without a parent, or before the parent has a handle, the window keeps CenterParent.
            if (_parent != null && _parent.IsHandleCreated)
            {
                // With Manual, the bounds set on the next line are used as they are.
                StartPosition = FormStartPosition.Manual;
                // The window takes the parent's client area in screen coordinates, so it covers
                // the control exactly; the anchors stretch the log and the bar to fit.
                Bounds = _parent.RectangleToScreen(_parent.ClientRectangle);
            }
        }

        public void AppendLog(string text)
        {
            if (InvokeRequired)
            {
                // The call is queued and this method returns at once; calls from one thread are
                // carried out in the order they were made.
                BeginInvoke(new MethodInvoker(() => AppendLog(text)));
                return;
            }
            // A line break is added unless the text already ends with "\n", so "Done" is logged as
            // "Done\r\n".
            txtLog.AppendText(text.EndsWith("\n") ? text : text + "\r\n");
        }

        public void SetPercentage(int percentage)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => SetPercentage(percentage)));
                return;
            }
            // ProgressBar.Value throws outside its range, which is 0..100 by default, so the value
            // is clamped: 150 becomes 100 and -5 becomes 0.
            progressBar.Value = Math.Max(0, Math.Min(100, percentage));
        }

        public void SetProgressStyle(ProgressBarStyle style)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => SetProgressStyle(style)));
                return;
            }
            // Marquee, for example, shows activity when no percentage is known.
            progressBar.Style = style;
        }
    }
}
