/*
 * List view that paints its own rows and can briefly colour a whole row. Flash recolours every
 * cell of a row and records a FlashWait, keyed by the row's text, that expires after one second; a
 * 100 ms UI timer restores the saved colours once expired and repaints. DrawItem fills each cell's
 * rectangle from Locate, shades a chosen column, applies selection colours and draws the text with
 * the column's alignment. m_flashLock guards the table shared by Flash and the timer.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using JniorSupportTool;
using System.Collections;
using System.Collections.Generic;

public class SampleListView : OwnerDrawnListView
{

    //stuff for creating memory dcs and bitblting them. lets us draw on a second screen (memory)
    //while the first is being updated. useful for flicker free animations like sorting

    [DllImport("gdi32.dll", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
    static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);
    const int SRCCOPY = (0x00CC0020);
    private StringFormat _format;
    private readonly Font _font;

    private System.Drawing.Rectangle myRect;

    /// <summary>
    /// A value below zero turns the column shading off; DrawItem only shades when it is 0 or more.
    /// </summary>
    public int selectedColumn = -1;

    private int itmIdx = 1;
    private int colNum = 2;

    /// <summary>
    /// This is a Forms timer, so ticks run on the UI thread and a flash clears within about 100 ms
    /// of expiring.
    /// </summary>
    private System.Windows.Forms.Timer m_timerClearFlash = new System.Windows.Forms.Timer();
    /// <summary>
    /// Keyed by item text, so rows with equal text share one entry and only one of them can flash
    /// at a time.
    /// </summary>
    private Hashtable m_flashers = new Hashtable();

    private object m_flashLock = new object();

    public class FlashWait
    {
        public System.Windows.Forms.ListViewItem m_lvi;
        public System.Drawing.Color prevBack;
        public System.Drawing.Color prevFore;

        public long m_expires;

        public FlashWait(System.Windows.Forms.ListView lvw, System.Windows.Forms.ListViewItem lvi, int interval, System.Drawing.Color back, System.Drawing.Color fore)
        {
            // DateTime ticks are 100 ns, so milliseconds are multiplied by 10000: 1000 ms is
            // 10,000,000 ticks.
            m_expires = System.DateTime.Now.Ticks + (interval * 10000);
            m_lvi = lvi;
            this.prevBack = back;
            this.prevFore = fore;
        }
    }

    public SampleListView()
    {
        _format = new StringFormat();
        _format.Alignment = StringAlignment.Center;
        _format.LineAlignment = StringAlignment.Center;
        // Captured once, so later Font changes do not reach the drawn text.
        _font = this.Font;
        this.ResizeRedraw = true;
        m_timerClearFlash.Tick += new EventHandler(m_timerClearFlash_Tick);
        m_timerClearFlash.Interval = 100;
        m_timerClearFlash.Enabled = true;
        AllowColumnReorder = true;
        DoubleBuffered = true;


    }

    //Flash highlights an entire row
    public void Flash(ListViewItem lvi, Color c)
    {
        lock (m_flashLock)
        {



            // The row's current colours are saved before recolouring; they are restored to every
            // cell on expiry.
            FlashWait fw = new FlashWait(this, lvi, 1000, lvi.BackColor, lvi.ForeColor);

            // A row already flashing is left alone, which keeps the flash colour from being saved
            // as its original colour and does not extend the expiry.
            if (m_flashers.ContainsKey(lvi.Text))
                return;

            foreach (ListViewItem.ListViewSubItem listViewSubItem in lvi.SubItems)
            {
                // Only the background changes; the foreground is restored from the saved value
                // anyway.
                listViewSubItem.BackColor = c;
            }

            try
            {
                if (!m_flashers.ContainsKey(lvi.Text))
                    m_flashers.Add(lvi.Text, fw);
            }
            catch (Exception e)
            {
            }





        }
    }

    public void GetRect()
    {

        myRect = Locate(itmIdx, colNum);
    }

    private Rectangle Locate(int itm, int col)
    {
        // The cell's own bounds: LVFindItem.GetSubItemRect sends a user32 message that Mono does not have.
        return Items[itm].SubItems[col].Bounds;
    }

    //owner draw a subitem
    protected override void DrawItem(System.Drawing.Graphics g, int index)
    {


        SolidBrush brush = null;
        SolidBrush textBrush = null;

        ListViewItem lvi = Items[index];

        // Shading is drawn once, with row 0, from the selected column's left edge down the full
        // control height; later cells that fill their own background cover it.
        if ((index == 0) & (selectedColumn >= 0))
        {
            RectangleF rect = new RectangleF();
            Rectangle r = Locate(index, selectedColumn);
            rect.X = r.X;
            rect.Y = r.Y;
            rect.Width = r.Width;
            rect.Height = this.Height;

            brush = new SolidBrush(Color.FromArgb(236, 236, 236));

            g.FillRectangle(brush, rect);


        }



        for (int i = 0, loopTo = lvi.SubItems.Count - 1; i <= loopTo; i++)
        {
            RectangleF rect = new RectangleF();
            Rectangle r = Locate(index, i);
            rect.X = r.X;
            rect.Y = r.Y;
            rect.Width = r.Width;
            rect.Height = r.Height;

            // A fresh format is made per cell; cells beyond the column count keep the default near
            // alignment.
            _format = new StringFormat();

            if (i < lvi.ListView.Columns.Count)
            {
                if (lvi.ListView.Columns[i].TextAlign == HorizontalAlignment.Center)
                    _format.Alignment = StringAlignment.Center;
                else if (lvi.ListView.Columns[i].TextAlign == HorizontalAlignment.Left)
                    _format.Alignment = StringAlignment.Near;
                else if (lvi.ListView.Columns[i].TextAlign == HorizontalAlignment.Right)
                    _format.Alignment = StringAlignment.Far;
            }


            // A cell of the shaded column whose colour matches the control's is not filled with
            // its own colour, so the shading shows through.
            if ((i != selectedColumn) | (!lvi.SubItems[i].BackColor.Equals(this.BackColor)))
            {
                brush = new SolidBrush(lvi.SubItems[i].BackColor);
            }
            // Selection overrides both colours; the system brushes are cloned so the Dispose calls
            // below release copies, not the shared ones.
            if (Items[index].Selected == true)
            {
                textBrush = (SolidBrush)(SystemBrushes.HighlightText.Clone());
                brush = (SolidBrush)(SystemBrushes.Highlight.Clone());

            }
            else
            {
                textBrush = new SolidBrush(lvi.SubItems[i].ForeColor);
            }

            if (brush != null)
            {
                g.FillRectangle(brush, rect);
                brush.Dispose();
                brush = null;
            }


            g.DrawString(lvi.SubItems[i].Text, _font, textBrush, rect, _format);
            textBrush.Dispose();
        }
    }

    //The times for flashed text to expire
    private void m_timerClearFlash_Tick(object sender, EventArgs e)
    {
        // Stopping the timer keeps DoEvents below from running this handler again mid-pass; it
        // restarts at the end even after an error.
        m_timerClearFlash.Stop();
        try
        {
            List<string> keyDeleteList = new List<string>();
            lock (m_flashLock)
            {


                // Expired keys are collected first because a Hashtable cannot be changed while it
                // is being enumerated.
                System.Collections.IDictionaryEnumerator x = m_flashers.GetEnumerator();

                while (x.MoveNext())
                {
                    FlashWait fw = (FlashWait)x.Value;

                    if (System.DateTime.Now.Ticks > fw.m_expires)
                    {
                        foreach (ListViewItem.ListViewSubItem listViewSubItem in fw.m_lvi.SubItems)
                        {
                            listViewSubItem.BackColor = fw.prevBack;
                            listViewSubItem.ForeColor = fw.prevFore;
                        }
                        keyDeleteList.Add(fw.m_lvi.Text);

                    }
                }


            }
            if (keyDeleteList.Count > 0)
            {
                foreach (string key in keyDeleteList)
                {
                    m_flashers.Remove(key);
                    // Invalidate plus DoEvents repaints the restored colours right away.
                    this.Invalidate();
                    System.Windows.Forms.Application.DoEvents();
                }
            }


        }
        catch (Exception err)
        {


        }
        m_timerClearFlash.Start();
    }
}
