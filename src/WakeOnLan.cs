/*
 * Sends a Wake-on-LAN magic packet, six 0xFF bytes followed by sixteen copies of the six-byte MAC,
 * broadcast over UDP to port 40000.
 */
using System.Net.Sockets;

namespace N3tShark
{
	class WakeOnLan
	{
		public static void WakeUp(byte[] mac)
		{
			UdpClient client = new UdpClient();
			client.Connect(System.Net.IPAddress.Broadcast, 40000);

			byte[] packet = new byte[17*6];

			for(int i = 0; i < 6; i++)
				packet[i] = 0xFF;

			for(int i = 1; i <= 16; i++)
				for(int j = 0; j < 6; j++)
					packet[i*6 + j] = mac[j];

			client.Send(packet, packet.Length);
			client.Close();
		}

	}
}
