using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Security;
using JniorSupportTool;


namespace JniorSupportTool
{
}
