/*
 * Asks the units to announce themselves: the command name, then the serial numbers of the units that
 * should stay quiet (those already known, for a query of new units only).
 */
using System.Collections.Generic;
using System.Net;

namespace Evraria.Beacon.Messages
{
    public class Query : BeaconMessage
    {
        public Query(ICollection<int> knownSerialNumbers)
        {
            WriteString(bw, "QUERY");

            bw.Write(IPAddress.HostToNetworkOrder((short)knownSerialNumbers.Count));
            foreach (int serialNumber in knownSerialNumbers)
                bw.Write(IPAddress.HostToNetworkOrder(serialNumber));
        }
    }
}
