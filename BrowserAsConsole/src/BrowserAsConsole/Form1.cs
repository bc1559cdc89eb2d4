/*
 * Runs the terminal window: it opens a telnet or serial link, shows received bytes as ASCII text
 * in a coloured text box, and turns keystrokes into bytes sent back over that link. Connect and
 * SerialPort_Click each create one connection object, keep it in _connection and subscribe the
 * same five handlers. Those handlers and DisplayText pass their UI work to the UI thread through
 * Invoke or BeginInvoke before touching controls. Recent hosts live in JsonSettings, which is
 * written to config.json on each TCP connect and reloaded whenever a host menu opens or a start
 * connects to its host argument. After a drop
 * that was not graceful, the Disconnected and Error handlers retry every five seconds until a
 * successful connect clears the retry flag.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.IO;
using Console;
using System.Drawing;
using FastColoredTextBoxNS;
using System.Runtime.InteropServices;

namespace BrowserAsConsole
{
    public partial class Form1 : Form
    {
        #region Settings

        /// <summary>
        /// Host given before the form loads; Form1_Load connects to it on port 23 without TLS when
        /// it is not empty.
        /// </summary>
        string _ipAddress;
        const int WM_SETREDRAW = 11;
        const int WM_VSCROLL = 277; // Vertical scroll 
        const int WM_HSCROLL = 276; //Horizontal scroll 	
        /// <summary>
        /// Fills a Scrollinfo for the given window and bar; ReachedBottom is its caller.
        /// </summary>
        [DllImport("user32")]
        extern static int GetScrollInfo(IntPtr hwnd, int nBar, ref Scrollinfo scrollInfo);
        /// <summary>
        /// Sends a window message and waits for it to be handled; ScrollToBottom uses it to drive
        /// the text box's scroll bars.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

        /// <summary>
        /// Command codes passed as the wParam of scroll messages; horizontal and vertical names
        /// share values because the same code means "toward start" or "toward end" on either bar.
        /// </summary>
        public enum ScrollBarCommands
        {
            SB_LINEUP = 0,
            SB_LINELEFT = 0,
            SB_LINEDOWN = 1,
            SB_LINERIGHT = 1,
            SB_PAGEUP = 2,
            SB_PAGELEFT = 2,
            SB_PAGEDOWN = 3,
            SB_PAGERIGHT = 3,
            SB_THUMBPOSITION = 4,
            SB_THUMBTRACK = 5,
            SB_TOP = 6,
            SB_LEFT = 6,
            SB_BOTTOM = 7,
            SB_RIGHT = 7,
            SB_ENDSCROLL = 8
        }

        /// <summary>
        /// Field order and int sizes must match the native scroll-info record, since it is passed
        /// by reference to GetScrollInfo; cbSize has to hold the struct's marshalled size before
        /// the call.
        /// </summary>
        private struct Scrollinfo
        {
            public int cbSize;
            public int FMask;
            public int Min;
            public int max;
            public int nPage;
            public int nPos;
            public int nTrackPos;
        }

        internal void SetTelnetIpAddress(string ipAddress)
        {
            _ipAddress = ipAddress;
        }
        #endregion

        #region Variables
        /// <summary>
        /// The single active link, telnet or serial; every key handler sends through it, and a new
        /// object replaces it for each new connection.
        /// </summary>
        private Connection _connection = null;
        /// <summary>
        /// Settings document; its "IPList" array holds recent hosts as "host:port", with " *"
        /// appended for secure ones, oldest first.
        /// </summary>
        private JObject JsonSettings = new JObject();
        /// <summary>
        /// _reconnect turns on after the first successful connection; _reconnecting is set while a
        /// retry after a drop is pending and cleared once a connection succeeds.
        /// </summary>
        private bool _reconnect = false;
        private bool _reconnecting = false;
        /// <summary>
        /// Toggled by the status bar labels; _echo copies typed keys into the view, _sendLf
        /// makes Enter send CR LF instead of CR alone and _appendLf shows each received CR as CR LF.
        /// </summary>
        private bool _echo = false;
        private bool _sendLf = false;
        private bool _appendLf = false;
        /// <summary>
        /// End of the last text inserted by DisplayText, so received output keeps appending in one
        /// place even if the user moves the caret.
        /// </summary>
        private Range _textPosition = null;
        /// <summary>
        /// Colours used by SyntaxHighlight; each must be listed in its ClearStyle call so old
        /// colouring is removed before the patterns are reapplied.
        /// </summary>
        TextStyle CriticalErrorStyle = new TextStyle(Brushes.Salmon, null, FontStyle.Regular);
        TextStyle ErrorStyle = new TextStyle(Brushes.Orange, null, FontStyle.Regular);
        TextStyle WarningStyle = new TextStyle(new SolidBrush(ColorTranslator.FromHtml("#ffff40")), null, FontStyle.Regular);
        TextStyle GoodStyle = new TextStyle(Brushes.PaleGreen, null, FontStyle.Regular);
        TextStyle PromptStyle = new TextStyle(Brushes.Cyan, null, FontStyle.Regular);
        #endregion

        #region Form
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a modal prompt in code and returns which button closed it; value seeds the text
        /// box and receives its text afterwards, even when Cancel is pressed.
        /// </summary>
        public static DialogResult InputBox(string title, string promptText, ref string value)
        {
            Form form = new Form();
            Label label = new Label();
            TextBox textBox = new TextBox();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;
            buttonOk.Text = "OK";
            buttonCancel.Text = "Cancel";
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 23);
            buttonCancel.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            textBox.Anchor = textBox.Anchor | AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
            // Widens the dialog to fit the auto-sized label, with a floor of 300 pixels; a label
            // ending at 400 gives a width of 410.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();
            value = textBox.Text;
            return dialogResult;
        }
        #endregion

        #region Connection
        /// <summary>
        /// Replaces any current connection with a new telnet link, then records the host as most
        /// recent in config.json. Every handler is subscribed before Connect is called, so no event
        /// from the new link is missed.
        /// </summary>
        private void Connect(string hostname, int port, bool secure)
        {
            if (_connection != null)
                _connection.Disconnect();

            // Invoke blocks until the UI thread has shown the message, so it appears before any
            // output from the new link.
            this.Invoke(new MethodInvoker(delegate
            {
                DisplayText("Connecting to " + hostname + ":" + port + "\r\n\r\n");
                SetStatus("Connecting to " + hostname + ":" + port);
            }));

            // An address literal skips the lookup, and a name uses the first address DNS returns;
            // when DNS fails the error is shown and the raw hostname is used.
            string ip = hostname;
            try
            {
                IPAddress address = null;
                IPAddress.TryParse(hostname, out address);
                if (address == null)
                {
                    IPHostEntry hostEntry = Dns.GetHostEntry(hostname);
                    ip = hostEntry.AddressList[0].ToString();
                }
            }
            catch (Exception ex)
            {
                this.DisplayText("Error: " + ex.ToString() + "\r\n\r\n");
            }

            _connection = new TelnetSocket(ip, port, secure);
            _connection.Connected += _connection_Connected;
            _connection.Error += _connection_Error;
            _connection.Disconnected += _connection_Disconnected;
            _connection.ReceivedData += _connection_ReceivedData;
            _connection.Information += _connection_Information;
            _connection.Connect();

            try
            {
                if (JsonSettings["IPList"] == null)
                    JsonSettings.Add("IPList", new JArray());

                JArray ipList = (JArray)JsonSettings["IPList"];

                int index = -1;
                for (int i = 0; i < ipList.Count; i++)
                {
                    if (ipList[i].ToString().Equals(hostname + ":" + port + (secure == true ? " *" : "")))
                    {
                        index = i;
                        break;
                    }
                }
                if (!index.Equals(-1))
                {
                    ipList.RemoveAt(index);
                }
         
                ipList.Add(hostname + ":" + port + (secure == true ? " *" : ""));
                // Caps the list at 30 by dropping from the front, which holds the least recently
                // used hosts.
                while (ipList.Count > 30)
                    ipList.RemoveAt(0);

                // Write errors and a malformed IPList are swallowed, so a failed save never stops
                // the connection already started.
                File.WriteAllText("config.json", JsonSettings.ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows a status message from the link in the title, the status bar and the text view; the
        /// title names the link kind with its address or port name.
        /// </summary>
        private void _connection_Information(object sender, InformationArgs e)
        {
            this.BeginInvoke(new MethodInvoker(delegate
           {
               if (sender is TelnetSocket)
               {
                   TelnetSocket telnetClient = (TelnetSocket)sender;
                   this.Text = "Telnet (" + telnetClient.IPEndPoint.Address + ")  " + e.Information;
               }
               else if (sender is SerialPortConnection)
               {
                   SerialPortConnection spConnection = (SerialPortConnection)sender;
                   this.Text = "Serial Port (" + spConnection.PortName + ")  " + e.Information;
               }

               // SetStatus queues another BeginInvoke, so the status label updates after this
               // delegate finishes.
               SetStatus(this.Text);
               DisplayText(e.Information + "\r\n");
           }));
        }

        /// <summary>
        /// Queues the update rather than waiting for it, so callers on any thread are not blocked.
        /// </summary>
        private void SetStatus(string status)
        {
            this.BeginInvoke(new MethodInvoker(delegate
        {
            toolStripStatusLabel1.Text = status;
        }));
        }

        /// <summary>
        /// Shows the link's exception. While a retry is pending it waits five seconds on the
        /// calling thread and tries the same address, port and security again; a further failure
        /// comes back here, which gives repeated five-second retries.
        /// </summary>
        private void _connection_Error(object sender, EventArgs e)
        {
            TelnetSocket telnet = sender as TelnetSocket;

            this.Invoke(new MethodInvoker(delegate
           {
               SetStatus(((Connection)sender).Exception.Message);
               DisplayText("\r\n" + ((Connection)sender).Exception.ToString() + "\r\n\r\n\r\n");
           }));

            if (_reconnecting && telnet != null)
            {
                System.Threading.Thread.Sleep(5000);
                this.Connect(telnet.IPEndPoint.Address.ToString(), telnet.IPEndPoint.Port, telnet.IsSecure);
            }
        }

        /// <summary>
        /// Resets the menus and the title to the disconnected state. For telnet links it then
        /// starts retrying if a connection had succeeded earlier and the drop was not graceful.
        /// </summary>
        private void _connection_Disconnected(object sender, EventArgs e)
        {
            this.Invoke(new MethodInvoker(delegate
           {
               SetStatus("Disconnected");
               DisplayText("\r\nConnection Terminated.\r\n\r\n\r\n");

               disconnectToolStripMenuItem.Enabled = false;
               telnetToolStripMenuItem.Enabled = true;
               toolStripDisconnect.Enabled = false;
               toolStripConnect.Enabled = true;
               this.Text = "Console";
           }));

            if (sender is TelnetSocket)
            {
                TelnetSocket telnet = (TelnetSocket)sender;

                // _reconnecting is set so that an Error raised by the retry also retries, until
                // _connection_Connected clears it.
                if (_reconnect && !telnet.GracefulDisconnect)
                {
                    System.Threading.Thread.Sleep(5000);
                    _reconnecting = true;
                    this.Connect(telnet.IPEndPoint.Address.ToString(), telnet.IPEndPoint.Port, telnet.IsSecure);
                }
            }
        }

        /// <summary>
        /// Marks the link as up: it enables the disconnect controls, disables the connect controls
        /// and arms automatic reconnection for later drops.
        /// </summary>
        private void _connection_Connected(object sender, EventArgs e)
        {
            this.Invoke(new MethodInvoker(delegate
   {
       try
       {
           _reconnect = true;
           _reconnecting = false;
           disconnectToolStripMenuItem.Enabled = true;
           telnetToolStripMenuItem.Enabled = false;
           toolStripConnect.Enabled = false;
           toolStripDisconnect.Enabled = true;

           if (sender is TelnetSocket)
           {
               TelnetSocket telnetClient = (TelnetSocket)sender;
               this.Text = "Telnet (" + telnetClient.IPEndPoint.Address + ")";
               SetStatus(this.Text);
           }
           else if (sender is SerialPortConnection)
           {
               SerialPortConnection spConnection = (SerialPortConnection)sender;
               this.Text = spConnection.Description;
               SetStatus(this.Text);
           }
       }
       catch (Exception ex)
       {
           System.Console.WriteLine(ex.ToString());
       }
   }));
        }

        /// <summary>
        /// Bytes are decoded as ASCII, so each byte maps to one character and values above 127
        /// become '?'; with APPEND LF on, a line feed is added after each carriage return.
        /// </summary>
        private void _connection_ReceivedData(object sender, byte[] data, int receivedBytes)
        {
            string text = Encoding.ASCII.GetString(data, 0, receivedBytes);
            if (_appendLf) text = text.Replace("\r", "\r\n");
            DisplayText(text);
        }
        #endregion

        #region Text Handling

        /// <summary>
        /// Scrolls fully left, then to the bottom, so the newest output is in view.
        /// </summary>
        public void ScrollToBottom()
        {
            SendMessage(fastColoredTextBox1.Handle, WM_HSCROLL, (IntPtr)ScrollBarCommands.SB_PAGELEFT, IntPtr.Zero);
            SendMessage(fastColoredTextBox1.Handle, WM_VSCROLL, (IntPtr)ScrollBarCommands.SB_BOTTOM, IntPtr.Zero);
        }

        /// <summary>
        /// True when the vertical bar's track position plus its page size reaches the range
        /// maximum, so the last line is visible; with max 500, page 40 and position 460 it returns
        /// true.
        /// </summary>
        public static bool ReachedBottom(FastColoredTextBox tb)
        {
            Scrollinfo scrollInfo = new Scrollinfo();
            scrollInfo.cbSize = Marshal.SizeOf(scrollInfo);
            scrollInfo.FMask = 0x13;
            GetScrollInfo(tb.Handle, 1, ref scrollInfo);
            return scrollInfo.nTrackPos + scrollInfo.nPage >= scrollInfo.max;
        }

        /// <summary>
        /// Inserts text at the saved output position rather than at the user's caret, saves the end
        /// of the insert as the new position and scrolls down; Invoke makes callers on other
        /// threads wait until the text is in the box.
        /// </summary>
        private void DisplayText(string text)
        {
            this.Invoke(new MethodInvoker(delegate
   {
       var position = fastColoredTextBox1.Selection.Clone();

       // On the first call there is no saved position, so text goes wherever the caret is;
       // Form1_Load moves the caret to the end before that.
       if (_textPosition != null)
           fastColoredTextBox1.Selection = _textPosition.Clone();

        fastColoredTextBox1.InsertText(text, true);

       _textPosition = fastColoredTextBox1.Selection.Clone();

       ScrollToBottom();
   }));
        }
        #endregion

        #region Events 
        private void Form1_Load(object sender, EventArgs e)
        {
            fastColoredTextBox1.GoEnd();

            if (!string.IsNullOrEmpty(_ipAddress))
            {
                // Reads the saved hosts first, so Connect adds to them instead of replacing them.
                try
                {
                    JsonSettings = JObject.Parse(File.ReadAllText("config.json"));
                }
                catch (Exception)
                {
                }
                Connect(_ipAddress, 23, false);
            }
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string lastIP = "";

            if (JsonSettings["IPList"] != null)
                lastIP = ((string)((JArray)JsonSettings["IPList"])[((JArray)JsonSettings["IPList"]).Count - 1]).TrimEnd(' ', '*');

            DialogResult result = InputBox("Enter Connection Information", "Enter IP Address[:Port]", ref lastIP);
            if (result == DialogResult.OK)
            {
                string ip = lastIP;
                int port = 23;
                if (ip.Contains(":"))
                {
                    Int32.TryParse(ip.Substring(ip.IndexOf(":") + 1), out port);
                    ip = ip.Substring(0, ip.IndexOf(":"));
                }
                Connect(ip, port, false);
            }
        }

        #region Context Menu

        /// <summary>
        /// Rebuilds the recent-host items under Telnet from config.json each time the menu opens,
        /// keeping the first two fixed items. Each host is inserted at index 2, so sorted hosts a,
        /// b, c end up listed c, b, a.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            while (telnetToolStripMenuItem.DropDown.Items.Count > 2)
            {
                telnetToolStripMenuItem.DropDown.Items.RemoveAt(2);
            }

            try
            {
                List<string> ips = new List<string>();
                // This also replaces JsonSettings with the file's contents; a missing or
                // unreadable file leaves the list empty and the settings unchanged.
                JsonSettings = JObject.Parse(File.ReadAllText("config.json"));
                if (JsonSettings["IPList"] != null)
                {
                    foreach (string ip in JsonSettings["IPList"])
                    {
                        ips.Add(ip);
                    }
                    ips.Sort();

                    foreach (string ip in ips)
                    {
                        ToolStripMenuItem button = new ToolStripMenuItem(ip);
                        button.Click += TelnetClient_Click;
                        telnetToolStripMenuItem.DropDownItems.Insert(2, button);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Turns a recent-host label back into connection arguments. A trailing "*" means secure
        /// and is trimmed along with its space, and the part after ':' is the port, so "host:2323
        /// *" gives host, port 2323 and secure.
        /// </summary>
        private void TelnetClient_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;

            string ip = item.Text;
            int port = 23;
            bool secure = false;

            if (ip.EndsWith("*"))
            {
                secure = true;
                ip = ip.TrimEnd(' ', '*');
            }

            if (ip.Contains(":"))
            {
                Int32.TryParse(ip.Substring(ip.IndexOf(":") + 1), out port);
                ip = ip.Substring(0, ip.IndexOf(":"));
            }

            Connect(ip, port, secure);
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (fastColoredTextBox1.SelectedText.Length > 0)
                Clipboard.SetText(fastColoredTextBox1.SelectedText);
        }

        private void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _connection.Disconnect();
        }

        #endregion

        /// <summary>
        /// Each status label flips its flag and shows black when on, grey when off.
        /// </summary>
        private void toolStripStatusEcho_Click(object sender, EventArgs e)
        {
            _echo = !_echo;
            toolStripStatusEcho.ForeColor = _echo ? Color.Black : Color.Gray;
        }

        private void toolStripStatusSendLf_Click(object sender, EventArgs e)
        {
            _sendLf = !_sendLf;
            toolStripStatusSendLf.ForeColor = _sendLf ? Color.Black : Color.Gray;
        }

        private void toolStripStatusAppendLf_Click(object sender, EventArgs e)
        {
            _appendLf = !_appendLf;
            toolStripStatusAppendLf.ForeColor = _appendLf ? Color.Black : Color.Gray;
        }

        /// <summary>
        /// Same rebuild as the context menu, but for the status-strip TCP/IP menu. It keeps three
        /// fixed items and orders the hosts with IPAddressComparer before the reversing inserts at
        /// index 3.
        /// </summary>
        private void tCPIPToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            while (tCPIPToolStripMenuItem.DropDown.Items.Count > 3)
            {
                tCPIPToolStripMenuItem.DropDown.Items.RemoveAt(3);
            }

            try
            {
                List<string> ips = new List<string>();
                JsonSettings = JObject.Parse(File.ReadAllText("config.json"));
                if (JsonSettings["IPList"] != null)
                {
                    foreach (object ip in JsonSettings["IPList"])
                    {
                        ips.Add(ip.ToString());
                    }
                    ips.Sort(new IPAddressComparer());

                    foreach (string ip in ips)
                    {
                        ToolStripMenuItem button = new ToolStripMenuItem(ip);
                        button.Click += TelnetClient_Click;
                        tCPIPToolStripMenuItem.DropDownItems.Insert(3, button);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void toolStripDisconnect_Click(object sender, EventArgs e)
        {
            _connection.Disconnect();
        }

        private void newToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            string lastIP = "";

            try
            {
                if (JsonSettings["IPList"] != null)
                    lastIP = (string)((JArray)JsonSettings["IPList"])[((JArray)JsonSettings["IPList"]).Count - 1];

                if (lastIP.EndsWith("*"))
                    lastIP = lastIP.TrimEnd(' ', '*');
                lastIP = lastIP.EndsWith(":23") ? lastIP.Remove(lastIP.Length - 3) : lastIP;
            }
            catch (Exception)
            {
            }

            DialogResult result = InputBox("Enter Connection Information", "Enter IP Address[:Port]", ref lastIP);
            if (result == DialogResult.OK)
            {
                string ip = lastIP;
                int port = 23;
                if (ip.Contains(":"))
                {
                    Int32.TryParse(ip.Substring(ip.IndexOf(":") + 1), out port);
                    ip = ip.Substring(0, ip.IndexOf(":"));
                }

                Connect(ip, port, false);
            }
        }

        /// <summary>
        /// Sends keys that have no printable character as terminal bytes and suppresses them so the
        /// text box does not act on them. Unlisted keys return early and reach
        /// fastColoredTextBox1_KeyPressed instead.
        /// </summary>
        private void fastColoredTextBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (_connection != null)
            {
                switch (e.KeyValue)
                {
                    case 8: //back
                    case 9: //tab
                    case 10:
                        _connection.Send(new[] { (byte)e.KeyCode });
                        e.SuppressKeyPress = true;
                        break;
                    case 13: //CR
                        // With SEND LF on, Enter sends CR then LF; otherwise it sends the key code
                        // alone, which is 13.
                        _connection.Send(_sendLf ? new[] { (byte)13, (byte)10 } : new[] { (byte)e.KeyCode });
                        e.SuppressKeyPress = true;
                        break;
                    case 37://Left
                        // Arrow and editing keys are sent as multi-byte escape sequences that
                        // start with byte 27.
                        _connection.Send(new[] { (byte)27, (byte)91, (byte)68 });
                        e.SuppressKeyPress = true;
                        break;
                    case 38://Up
                        _connection.Send(new[] { (byte)27, (byte)91, (byte)65 });
                        e.SuppressKeyPress = true;
                        break;
                    case 39://Right
                        _connection.Send(new[] { (byte)27, (byte)91, (byte)67 });
                        e.SuppressKeyPress = true;
                        break;
                    case 40://Down
                        _connection.Send(new[] { (byte)27, (byte)91, (byte)66 });
                        e.SuppressKeyPress = true;
                        break;
                    case 46://Delete
                        _connection.Send(new[] { (byte)127 });
                        e.SuppressKeyPress = true;
                        break;
                    case 45://Insert
                        _connection.Send(new[] { (byte)27, (byte)91, (byte)50, (byte)126 });
                        e.SuppressKeyPress = true;
                        break;
                    case 36://Home
                        _connection.Send(new[] { (byte)27, (byte)91, (byte)49, (byte)126 });
                        e.SuppressKeyPress = true;
                        break;
                    case 35://End
                        _connection.Send(new[] { (byte)27, (byte)91, (byte)52, (byte)126 });
                        e.SuppressKeyPress = true;
                        break;
                    default:
                        return;
                }

                // Echo shows the key value as a character, so Enter echoes a carriage return.
                if (_echo) DisplayText(((char)e.KeyValue).ToString());
            }
        }

        /// <summary>
        /// Ctrl with C, X, V or Q sends one control byte to the link. The check requires Ctrl
        /// alone, so Ctrl+Shift+C sends nothing.
        /// </summary>
        private void fastColoredTextBox1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (_connection != null)
            {
                if (e.KeyCode == Keys.C)
                {
                    if (Control.ModifierKeys == Keys.Control)
                        _connection.Send(new[] { (byte)3 });
                }
                else if (e.KeyCode == Keys.X)
                {
                    if (Control.ModifierKeys == Keys.Control)
                        _connection.Send(new[] { (byte)24 });
                }
                else if (e.KeyCode == Keys.V)
                {
                    if (Control.ModifierKeys == Keys.Control)
                        _connection.Send(new[] { (byte)22 });
                }
                else if (e.KeyCode == Keys.Q)
                {
                    if (Control.ModifierKeys == Keys.Control)
                        _connection.Send(new[] { (byte)17 });
                }
            }
        }

        /// <summary>
        /// Printable characters go out one byte each while connected. Marking the event handled
        /// keeps them out of the text box, which then shows only what the link returns or what echo
        /// adds.
        /// </summary>
        private void fastColoredTextBox1_KeyPressed(object sender, KeyPressEventArgs e)
        {
            if (_connection != null && _connection.IsConnected)
            {
                _connection.Send(new[] { (byte)e.KeyChar });
                e.Handled = true;

                if (_echo) DisplayText(e.KeyChar.ToString());
            }
        }

        /// <summary>
        /// Same prompt as the TCP/IP "New" item, but it always connects with TLS.
        /// </summary>
        private void newSecureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string lastIP = "";

            if (JsonSettings["IPList"] != null)
                lastIP = (string)((JArray)JsonSettings["IPList"])[((JArray)JsonSettings["IPList"]).Count - 1];

            lastIP = lastIP.TrimEnd(' ', '*');
            lastIP = lastIP.EndsWith(":23") ? lastIP.Remove(lastIP.Length - 3) : lastIP;
            DialogResult result = InputBox("Enter Connection Information", "Enter IP Address[:Port]", ref lastIP);
            if (result == DialogResult.OK)
            {
                string ip = lastIP;
                int port = 23;
                if (ip.Contains(":"))
                {
                    Int32.TryParse(ip.Substring(ip.IndexOf(":") + 1), out port);
                    ip = ip.Substring(0, ip.IndexOf(":"));
                }
                
                Connect(ip, port, true);
            }
        }

        private void serialToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            OpenSerialMenu(serialToolStripMenuItem);
        }

        private void serialToolStripMenuItem1_DropDownOpening(object sender, EventArgs e)
        {
            OpenSerialMenu(serialToolStripMenuItem1);
        }

        /// <summary>
        /// Lists serial ports under the given menu and keeps its first two items; when no port is
        /// found, a disabled placeholder is added. Entries are inserted at index 2, so they appear
        /// in reverse enumeration order.
        /// </summary>
        private void OpenSerialMenu(ToolStripMenuItem menuItem)
        {
            Dictionary<string, string> ports = SerialPorts.Enumerate();

            while (menuItem.DropDownItems.Count > 2)
            {
                menuItem.DropDownItems.RemoveAt(2);
            }

            if (ports.Count == 0)
            {
                ToolStripItem button = menuItem.DropDownItems.Add("No Serial Ports");
                button.Enabled = false;
            }
            else
            {
                foreach (KeyValuePair<string, string> port in ports)
                {
                    ToolStripMenuItem button = new ToolStripMenuItem(port.Value);
                    button.Click += SerialPort_Click;
                    menuItem.DropDownItems.Insert(2, button);
                }
            }
        }

        /// <summary>
        /// Takes the port name from the label's "(COMn)" part: in "USB Serial (COM3)", "(COM" is at
        /// index 11, so the substring starts at 12 and drops the closing bracket, leaving "COM3".
        /// The full label is kept as the description shown in the title.
        /// </summary>
        private void SerialPort_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            string portName = item.Text;
            if (_connection != null)
                _connection.Disconnect();
            if (portName.Contains("COM"))
            {
                int index = portName.IndexOf("(COM") + 1;
                portName = portName.Substring(index, portName.Length - index - 1);
            }
            _connection = new SerialPortConnection(portName, item.Text);
            _connection.Connected += _connection_Connected;
            _connection.Error += _connection_Error;
            _connection.Disconnected += _connection_Disconnected;
            _connection.ReceivedData += _connection_ReceivedData;
            _connection.Information += _connection_Information;
            _connection.Connect();
        }

    #region Syntax Highlight
        private void fastColoredTextBox1_TextChangedDelayed(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Recolours only e.ChangedRange, on the UI thread that made the change, so no insert runs
        /// while the styles are set.
        /// </summary>
        private void fastColoredTextBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            SyntaxHighlight(e.ChangedRange);
        }

        /// <summary>
        /// Clears this file's styles from the range, then applies each pattern in turn. The leading
        /// and trailing ".*" make a match colour the whole line around the keyword, as in "Login
        /// failed for user" turning yellow.
        /// </summary>
        private void SyntaxHighlight(Range range)
        {
            range.ClearStyle(ErrorStyle, GoodStyle, WarningStyle, CriticalErrorStyle, PromptStyle);
            range.SetStyle(WarningStyle, "(.*WARN.*|.*failed.*|Login incorrect\\.|.*Unable to start.*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            range.SetStyle(GoodStyle, "(.*256-bit Encrypted Connection.*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            range.SetStyle(ErrorStyle, @"(.*exception.*|.*Error.*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            range.SetStyle(CriticalErrorStyle, @"(.*assertion.*|.*Terminating.*|.*dump\.log.*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // A prompt is any text, a space, then a run of word characters, slashes or plus signs,
            // then '>', matched case-sensitively, as in "shell /tmp>".
            range.SetStyle(PromptStyle, ".* [\\/\\w+]*>", System.Text.RegularExpressions.RegexOptions.None);
            range.SetStyle(PromptStyle, "(.*login:|.*password:)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
        #endregion

        #endregion
    }
}
