/*
 * Holds one configured action in a column: the device it targets, the action name and its data.
 * Setting Text derives DeviceType from a parenthesized suffix, and setting Device clears a stale
 * Action and Data. Setting Action splits a "name=data" form and fills default data for pulses and
 * alarms. Channel and Duration are read back from the device and data, ActionCompare orders nodes
 * by Col, and most setters call NotifyModel so the tree redraws.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Aga.Controls.Tree;
using System.Windows.Forms;
using System.Drawing;

namespace JniorSupportTool
{
    class ActionNode : Node
    {
        private DrawContext _context;
        private int col;
        private string device;
        private string deviceType;
        private string _fullAction;
        private string _action;
        private string data;
        private Color _dataColor;
        private bool _spaceFound = false;
        private string _help;

        public ActionNode(string text) : base(text) {}
        public string Text
        {
            get { return base.Text; }
            set 
            { 
                base.Text = value;
                // Takes the text between the last " (" and the last ")" and turns underscores into
                // spaces, e.g. "Relay 1 (Relay_Output)" gives DeviceType "Relay Output". Text with
                // no " (" after its first character leaves DeviceType unchanged.
                if (!string.IsNullOrEmpty(value) && value.IndexOf(" (") > 0)
                {
                    int start = value.LastIndexOf(" (") + 2;
                    int end = value.LastIndexOf(")");
                    this.DeviceType = value.Substring(start, end - start).Replace('_',' ');
                }
            }
        }

        public DrawContext Context
        {
            get { return this._context; }
            set { this._context = value; }
        }

        public int Col
        {
            get { return this.col; }
            set 
            {
                this.col = value;
                NotifyModel();
            }
        }

        /// <summary>
        /// Moves the column by one without calling NotifyModel, unlike the Col setter.
        /// </summary>
        public void ShiftColumnLeft()
        {
            col--;
        }

        public void ShiftColumnRight()
        {
            col++;
        }

        public string Device
        {
            get { return this.device; }
            set 
            {
                // Action and Data are cleared whenever the device differs or either value is null,
                // so setting the same device again keeps them. Action(null) also resets DataColor
                // to black.
                if (this.device == null || value == null || !value.Equals(this.device))
                {
                    this.Action = null;
                    this.Data = null;
                }
                this.device = value;
                NotifyModel();
            }
        }

        public string DeviceType
        {
            get { return this.deviceType; }
            set
            {
                this.deviceType = value;
            }
        }

        public string Action
        {
            get { return _action; }
            set 
            {
                // Each set starts from black; only the three fixed alarm presets turn the data
                // gray.
                DataColor = Color.Black;
                string val = value;
                string tempData = null;
                if (value != null)
                {
                    // A "name=data" value is split, and the name is trimmed of spaces and % signs,
                    // e.g. "%Soft Pulse%=2" stores the action "Soft Pulse"; _fullAction keeps the
                    // whole value only in this case.
                    int index = value.IndexOf("=");
                    if (index != -1)
                    {
                        _fullAction = value;
                        val = value.Substring(0, index).Trim(new char[] { ' ', '%' });
                        tempData = value.Substring(index + 1);
                    }
                    // Pulses and the custom alarm get default data only while Data is still null.
                    // The soft, medium and loud alarms always overwrite Data with their fixed
                    // values. Alarm names match without regard to case, pulse names only exactly.
                    if (val != null && (val.Equals("Close Pulse") || val.Equals("Soft Pulse")) && Data == null)
                    {
                        Data = "1";
                    }
                    else if (val != null && val.Equals("soft alarm", StringComparison.CurrentCultureIgnoreCase))
                    {
                        Data = "500 3 25";
                        DataColor = Color.Gray;
                    }
                    else if (val != null && val.Equals("medium alarm", StringComparison.CurrentCultureIgnoreCase))
                    {
                        Data = "500 3 50";
                        DataColor = Color.Gray;
                    }
                    else if (val != null && val.Equals("loud alarm", StringComparison.CurrentCultureIgnoreCase))
                    {
                        Data = "500 3 100";
                        DataColor = Color.Gray;
                    }
                    else if (val != null && val.Equals("custom alarm", StringComparison.CurrentCultureIgnoreCase) && Data == null)
                    {
                        Data = "500 3 50";
                    }
                        

                }
                this._action = val;
                NotifyModel();
            }
        }

        public string Data
        {
            get { return data; }
            set 
            {
                data = value;
                NotifyModel();
            }
        }

        public Color DataColor
        {
            get { return this._dataColor; }
            set
            {
                this._dataColor = value;
                NotifyModel();
            }
        }

        public string Channel
        {
            // Strips the device prefix to get the channel, e.g. "DIN3" gives "3" and "ROUT 12"
            // gives "12"; any other device gives "0", and a null device gives null.
            get
            {
                if (device == null)
                    return null;
                else if (device.StartsWith("DIN"))
                {
                    return device.Substring(3).Trim();
                }
                else if (device.StartsWith("ROUT"))
                {
                    return device.Substring(4).Trim();
                }
                else
                    return "0";
            }
        }

        public int Duration
        {
            get
            {
                // Only the two pulse actions have a duration, read from Data as a whole number;
                // data that is null or not a number yields 0, because TryParse sets the out value
                // to 0 on failure.
                if (_action == null)
                    return 0;

                else if (_action.Equals("Close Pulse") || _action.Equals("Soft Pulse"))
                {
                    int dur =0;
                    Int32.TryParse(data, out dur);
                    return dur;
                }
                else
                {
                    return 0;
                }
            }
        }

        public bool SpaceFound
        {
            get { return this._spaceFound; }
            set { this._spaceFound = value; }
        }

        public override string ToString()
        {
            return "Action: Text=" + this.Text + ", Col=" + this.Col;
        }

        public string Help
        {
            get { return "This is your help"; }
            set { _help = value; }
        }
    }

    class ActionCompare : IComparer
    {

        public int Compare(object x, object y)
        {
            if (x is ActionNode && y is ActionNode)
            {
                // Orders by ascending column, e.g. columns 2 and 5 give -3; a pair that is not two
                // ActionNodes compares as equal.
                return ((ActionNode)x).Col - ((ActionNode)y).Col;
            }
            else
            {
                return 0;
            }
        }
    }
}
