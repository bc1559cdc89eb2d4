/*
 * A "Memory - ip" tab: the free memory that one device announces over the beacon, charted over time
 * and appended to <serial number>.csv under Constants.MEMORY_LOGS (time, total and free bytes). While
 * the tab is open it asks the device to announce itself every QUERY_INTERVAL ms.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Evraria;
using JniorSupportTool.BeaconService;

namespace JniorSupportTool
{
    /// <summary>
    /// A "Memory - ip" tab: the memory that one device reports over the beacon.
    /// </summary>
    public class BeaconMemoryTab : UserControlWithMainMenu
    {
        /// <summary>
        /// The delay between queries, in milliseconds, for a Windows Forms timer whose Tick runs on
        /// the UI thread.
        /// </summary>
        private const int QUERY_INTERVAL = 5000;
        /// <summary>
        /// At one reading every 5 s, 720 readings cover an hour. Announcements that other queries
        /// prompt from this device add readings too.
        /// </summary>
        private const int MAX_READINGS = 720;

        private readonly IPAddress _ipAddress;
        private readonly int _serialNumber;
        /// <summary>
        /// The beacon's receiving thread adds readings and the UI thread paints them, so every
        /// access is made under a lock on this list.
        /// </summary>
        private readonly List<KeyValuePair<DateTime, long>> _freeMemory = new List<KeyValuePair<DateTime, long>>();
        private string _status;
        private ContextMenuStrip contextMenuStrip;
        private Timer _queryTimer = new Timer();

        public BeaconMemoryTab(IPAddress ipAddress, int serialNumber)
        {
            _ipAddress = ipAddress;
            _serialNumber = serialNumber;

            BackColor = Color.White;
            DoubleBuffered = true;
            ResizeRedraw = true;
            _status = "Waiting for " + ipAddress + " to announce its memory";
            contextMenuStrip = new ContextMenuStrip();
            contextMenuStrip.Items.Add("Close", null, (sender, e) => RemoveTab());
            ContextMenuStrip = contextMenuStrip;

            _queryTimer.Interval = QUERY_INTERVAL;
            _queryTimer.Tick += (sender, e) => Beacon.SendQuery(_ipAddress);
            _queryTimer.Start();
            // The first query goes out now, so the tab does not wait 5 s for its first reading.
            Beacon.SendQuery(_ipAddress);
        }

        public override ContextMenuStrip GetMenuStrip()
        {
            return contextMenuStrip;
        }

        public void Beacon_JniorMemory(object sender, BeaconEventArgs e)
        {
            // Every device's announcement reaches this handler, so only the one whose serial
            // number and address both match is kept.
            if (e.JniorInfo.SerialNumber != _serialNumber || e.JniorInfo.IPAddress != _ipAddress.ToString())
                return;

            DateTime now = DateTime.Now;
            lock (_freeMemory)
            {
                _freeMemory.Add(new KeyValuePair<DateTime, long>(now, e.FreeMemory));
                // Adding comes before trimming, so the list holds at most 720 readings and the
                // oldest are dropped first.
                if (_freeMemory.Count > MAX_READINGS)
                    _freeMemory.RemoveAt(0);
            }
            try
            {
                // A failed write is logged and not thrown, so the reading is still charted and
                // shown.
                File.AppendAllText(Path.Combine(Constants.MEMORY_LOGS, _serialNumber + ".csv"),
                    now.ToString("yyyy-MM-dd HH:mm:ss") + "," + e.TotalMemory + "," + e.FreeMemory + "\r\n");
            }
            catch (Exception ex)
            {
                AppLog.Error("Memory log of " + _serialNumber + " not written", ex);
            }

            // Integer division rounds down to whole KB: 3,145,728 free bytes show as 3,072 KB.
            _status = string.Format("Free memory {0:N0} KB of {1:N0} KB at {2}", e.FreeMemory / 1024, e.TotalMemory / 1024, now.ToLongTimeString());
            // This runs on the beacon thread, so the repaint is posted to the UI thread. Before a
            // handle exists the reading is kept and drawn at the first paint.
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(Invalidate));
        }

        /// <summary>
        /// The latest reading, and the free memory readings as a line scaled between the lowest and highest.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.DrawString(_status, Font, Brushes.Black, 4, 4);
            KeyValuePair<DateTime, long>[] readings;
            lock (_freeMemory)
                readings = _freeMemory.ToArray();
            // The margins leave 90 px on the left for the KB labels, 30 px at the top for the
            // status line and room below for the time labels.
            Rectangle area = new Rectangle(90, 30, Width - 110, Height - 60);
            // DrawLines needs at least two points, and a tab too small for the chart draws only
            // the status line.
            if (readings.Length < 2 || area.Width <= 0 || area.Height <= 0)
                return;

            long low = long.MaxValue, high = long.MinValue;
            foreach (KeyValuePair<DateTime, long> reading in readings)
            {
                low = Math.Min(low, reading.Value);
                high = Math.Max(high, reading.Value);
            }
            // A span of at least 1 KB avoids a division by zero: if every reading is 500,000, high
            // becomes 501,024 and the line runs along the bottom.
            high = Math.Max(high, low + 1024);
            // At least one second is used, so readings that share a timestamp do not divide by
            // zero.
            double seconds = Math.Max(1, (readings[readings.Length - 1].Key - readings[0].Key).TotalSeconds);
            PointF[] points = new PointF[readings.Length];
            for (int i = 0; i < readings.Length; i++)
            {
                // x is in proportion to the time since the first reading, and y grows upward from
                // the lowest value. For example, with Bottom 300, Height 200, low 400,000 and high
                // 600,000, a reading of 500,000 gives y = 200.
                points[i] = new PointF((float)(area.Left + area.Width * (readings[i].Key - readings[0].Key).TotalSeconds / seconds),
                    (float)(area.Bottom - area.Height * (double)(readings[i].Value - low) / (high - low)));
            }

            g.DrawRectangle(Pens.Gray, area);
            g.DrawString((high / 1024).ToString("N0") + " KB", Font, Brushes.Black, 2, area.Top);
            g.DrawString((low / 1024).ToString("N0") + " KB", Font, Brushes.Black, 2, area.Bottom - Font.Height);
            g.DrawString(readings[0].Key.ToLongTimeString(), Font, Brushes.Black, area.Left, area.Bottom + 2);
            string last = readings[readings.Length - 1].Key.ToLongTimeString();
            // The last time is measured so that it ends at the chart's right edge.
            g.DrawString(last, Font, Brushes.Black, area.Right - g.MeasureString(last, Font).Width, area.Bottom + 2);
            using (Pen pen = new Pen(Color.Green, 2))
                g.DrawLines(pen, points);
        }

        /// <summary>
        /// Stops listening to the beacon and removes the tab.
        /// </summary>
        public void RemoveTab()
        {
            // The timer stops first, so no further queries go out for a closed tab.
            _queryTimer.Stop();
            // Without this, the static event would keep calling this tab after it is removed.
            BeaconService.Beacon.JniorMemory -= Beacon_JniorMemory;
            TabPage tabPage = Parent as TabPage;
            // The tab page is removed from its tab control, if it has one.
            if (tabPage != null && tabPage.Parent != null)
                tabPage.Parent.Controls.Remove(tabPage);
        }
    }
}
