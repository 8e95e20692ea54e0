/*
 * Opens a one-off TCP connection to the server, sends a ClientSetup request and stores the single
 * deserialized reply in NezBomber.obj.
 */
using System.Net.Sockets;
using NezBomber.Library;

namespace NezBomber
{
    public class Client
    {
        public void Talk()
        {
            using(TcpClient client = new TcpClient())
            {
                client.Connect(NezBomber.serverIP, NezBomber.port);
                NezBomber.stream = client.GetStream();
                NezBomber.bfmt.Serialize(NezBomber.stream, new Request(RequestType.ClientSetup));
                System.Threading.Thread.Sleep(100);
                NezBomber.obj = NezBomber.bfmt.Deserialize(NezBomber.stream);
                client.Close();
            }
        }
    }
}
