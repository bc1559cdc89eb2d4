/*
 * Finds and measures list-view items by sending native list-view messages through SendMessage to
 * the control's window handle. LVFnd fills an LVFINDINFO with a search string and flags, then
 * selects and focuses the match. GetSubItemRect packs the subitem index and rectangle type into a
 * RECT and reads back the subitem's client coordinates.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JniorSupportTool
{
    public class LVFindItem
    {
        private const int LVM_FIRST = 0x1000;
        private const int LVM_GETSUBITEMRECT = LVM_FIRST + 56;
        private const int LVM_FINDITEM = (LVM_FIRST + 83);

        public const int LVIR_BOUNDS = 0;
        public const int LVIR_ICON = 1;
        public const int LVIR_LABEL = 2;
        public const int LVIR_SELECTBOUNDS = 3;

        public const int LVFI_PARAM = 0x0001;
        public const int LVFI_STRING = 0x0002;
        public const int LVFI_PARTIAL = 0x0008;
        public const int LVFI_WRAP = 0x00000020;
        public const int LVFI_NEARESTXY = 0x00000040;

        /// <summary>
        /// Sequential layout with the Auto charset matches the native structure, so psz is
        /// marshalled as a pointer to a platform string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct LVFINDINFO    // Internal Structure (Usable in Interop and in code)
        {
            // Specify Flags
            public uint flags;
            // or some string
            [MarshalAs(UnmanagedType.LPTStr)]
            public string psz;
            public IntPtr lParam;
            // compare cliend point else use [NearestXY] position
            public POINT pt;
            public uint vkDirection;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr inWindow, uint inMsg, int wParam, ref LVFINDINFO lParam);

        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr inWindow, uint inMsg, int wParam, ref RECT lParam);

        public void LVFnd(ref ListView lv, string ss, int flag = LVFI_PARTIAL)
        {
            LVFINDINFO lvfds;
            lvfds = new LVFINDINFO();
            lvfds.flags = (uint)flag;
            lvfds.psz = ss; // string to match in listview
            // A wParam of -1 starts the search from the first item. The reply is the matching
            // index or -1, so nothing is selected when no item matches; with the default
            // LVFI_PARTIAL, "Rel" matches an item whose text begins with it.
            int index = SendMessage(lv.Handle, (uint)LVM_FINDITEM, -1, ref lvfds);
            if (index > -1)
            {
                lv.Items[index].Selected = true;
                lv.Items[index].Focused = true;
            }
        }

        public Rectangle GetSubItemRect(ref ListView lv, int iItem, int sItem, int flag=LVIR_BOUNDS)
        {
            RECT r = new RECT();
            // On input the message reads the subitem index from top and the LVIR_ flag from left,
            // and the same struct carries back the rectangle.
            r.top = sItem;
            r.left = flag;
            int result = SendMessage(lv.Handle, (uint)LVM_GETSUBITEMRECT, iItem, ref r);

            // if failed
            if (result == 0)
            {
                return new Rectangle(0,0,0,0);
            }
            else  // succeeded
            {
                return Rectangle.FromLTRB(r.left, r.top, r.right, r.bottom);
            }    
        }
    }
}
