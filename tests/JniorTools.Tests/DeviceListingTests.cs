/*
 * Logs in to a StandInDevice over telnet and lists a folder that holds a file with a space in its
 * name and a subfolder. It then checks that TelnetFileInfo.GetFileInfo reads the name, size and
 * folder flag from an "ls -l" listing, and treats no entry as a folder in a plain "ls" listing.
 */
using System.IO;
using System.Linq;
using Evraria.Telnet;
using JniorUpdateLibrary;
using Xunit;

namespace JniorTools.Tests
{
    public class DeviceListingTests
    {
        // The stand-in device lists its folder in the form TelnetFileInfo reads, as the Logs and Snapshot tabs read it.
        [Fact]
        public void TelnetListingOfTheDeviceFolderParses()
        {
            using (StandInDevice device = new StandInDevice("127.0.0.3"))
            {
                Directory.CreateDirectory(Path.Combine(device.Root, "flash", "www"));
                // The space checks that a name is kept whole, and the five bytes give the size
                // asserted below.
                File.WriteAllText(Path.Combine(device.Root, "flash", "a b.txt"), "12345");
                using (TelnetConnection tc = new TelnetConnection(device.Address, 23))
                {
                    Assert.NotNull(tc.ReadTo(5000, "login:"));
                    Assert.True(tc.Login("jnior", "jnior"));
                    tc.WriteLine("ls -l /flash");
                    string listing = tc.ReadTo(5000, ">");
                    // The reply ends with the prompt line, so cutting at the last CRLF passes only
                    // the listing lines to the parser.
                    TelnetFileInfo[] files = TelnetFileInfo.GetFileInfo(listing.Substring(0, listing.LastIndexOf("\r\n")));

                    TelnetFileInfo file = files.Single(f => f.Name == "a b.txt");
                    Assert.Equal(5, file.Size);
                    Assert.False(file.IsDirectory);
                    Assert.True(files.Single(f => f.Name == "www").IsDirectory);

                    // A plain listing gives names only, none of them taken for a folder.
                    tc.WriteLine("ls /flash");
                    listing = tc.ReadTo(5000, ">");
                    files = TelnetFileInfo.GetFileInfo(listing.Substring(0, listing.LastIndexOf("\r\n")));
                    Assert.False(files.Single(f => f.Name == "a b.txt").IsDirectory);
                }
            }
        }
    }
}
