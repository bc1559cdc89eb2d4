/*
 * Wraps an ActionNode as a timed step inside a macro and derives display strings from it: a label
 * without its device-type suffix, an mm:ss timing and a device, action and data description.
 * MacroActionCompare orders sibling steps by TotalSeconds and macros by Row, so a sorted tree
 * lists each macro's actions in time order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Aga.Controls.Tree;
using System.Windows.Forms;

namespace JniorSupportTool
{
    class MacroActionNode: Node
    {
        private bool timingError = false;
        private double totalSeconds;
        private ActionNode actionNode;

        /// <summary>
        /// Returns the linked action's text cut before its first " (", e.g. "Relay 1
        /// (Relay_Output)" gives "Relay 1"; a " (" at index 0 is kept, and with no linked action
        /// the result is null.
        /// </summary>
        public string Text
        {
            get 
            {
                if (actionNode != null)
                {
                    string val = actionNode.Text;
                    if (val.IndexOf(" (") > 0)
                        val = val.Substring(0, val.IndexOf(" ("));
                    return val;
                }
                return null;
            }
        }

        public double TotalSeconds
        {
            get { return totalSeconds; }
            set 
            {
                totalSeconds = value;
                NotifyModel();
            }
        }
        public bool TimingError
        {
            get { return timingError;}
            set {timingError = value;}
        }

        /// <summary>
        /// Shows whole minutes and seconds and drops the fraction: 125.7 seconds gives min 2, sec
        /// 5, so "02:05"; 6000 seconds gives "100:00" because 00 sets only a minimum width.
        /// </summary>
        public string Timing
        {
            get 
            {
                int min = (int)(totalSeconds / 60);
                int sec = (int)(totalSeconds % 60);
                return String.Format("{0:00}:{1:00}", min, (sec%60));
            }
        }

        public ActionNode ActionNode 
        {
            get { return actionNode; }
            set 
            {
                actionNode = value;
                NotifyModel();
            }
        }

        /// <summary>
        /// Reads and writes straight through to the linked ActionNode, so it expects ActionNode to
        /// be set.
        /// </summary>
        public string Action
        {
            get { return actionNode.Action; }
            set
            {
                actionNode.Action = value; 
            }
        }
        public string Description
        {
            get
            {
                // Joins device, action and data with spaces, e.g. ROUT 1, Close Pulse and 2 give
                // "ROUT 1 Close Pulse 2 sec(s)"; only pulse actions, whose data is a duration, get
                // the unit.
                string retVal = actionNode.Device + " " + actionNode.Action + " " + actionNode.Data;

                if (actionNode.Action != null && actionNode.Action.EndsWith("Pulse"))
                {
                    retVal += " sec(s)";
                }
                return retVal;
            }
        }
    }

    class MacroActionCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            try
            {
                // Action steps sort ascending by TotalSeconds and macros ascending by Row; mixed
                // or other types compare as equal, and any exception is written to the console and
                // treated as equal.
                if (x is MacroActionNode && y is MacroActionNode)
                {
                    MacroActionNode maX = x as MacroActionNode;
                    MacroActionNode maY = y as MacroActionNode;

                    if (maX.Parent != maY.Parent)
                        return 0; // Don't compare if not the same MacroNode
                    
                    if (maX.TotalSeconds > maY.TotalSeconds)
                        return 1;
                    else if (maX.TotalSeconds < maY.TotalSeconds)
                        return -1;

                    return 0;
                }

                else if (x is MacroNode && y is MacroNode)
                { 
                    MacroNode maX = x as MacroNode;
                    MacroNode maY = y as MacroNode;

                    if (maX.Row > maY.Row)
                        return 1;
                    else if (maX.Row < maY.Row)
                        return -1;
                    
                    return 0;
                }
            
                return 0;
            }
            catch (Exception Err)
            { Console.WriteLine(Err.ToString()); return 0; }
        }
    }
}
