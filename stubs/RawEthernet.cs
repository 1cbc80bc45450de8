// Stand-in for the NDIS protocol driver and its wrapper classes, which need Windows: a Linux packet
// socket for RARP frames (AF_PACKET, SOCK_RAW, so frames are written and read whole, Ethernet header
// included, as through the driver).
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace N3tShark
{
	class AdaptersInfo
	{
		public string AdapterID;
	}

	class RawEthernet
	{
		private const int AF_PACKET = 17;
		private const ushort ETH_P_RARP_NETWORK_ORDER = 0x3580;
		private int iSocket;
		private byte [] vbAddress = new byte[20];

		[DllImport("libc")]
		static extern int socket(int iDomain, int iType, int iProtocol);
		[DllImport("libc")]
		static extern int bind(int iSocket, byte [] vbAddress, int iAddressLength);
		[DllImport("libc")]
		static extern IntPtr sendto(int iSocket, byte [] vbBuffer, IntPtr iLength, int iFlags, byte [] vbAddress, int iAddressLength);
		[DllImport("libc")]
		static extern IntPtr recv(int iSocket, byte [] vbBuffer, IntPtr iLength, int iFlags);
		[DllImport("libc")]
		static extern int close(int iSocket);
		[DllImport("libc")]
		static extern int if_nametoindex(string strName);

		public RawEthernet()
		{
			iSocket = socket(AF_PACKET, 3, ETH_P_RARP_NETWORK_ORDER);
		}

		public bool IsDriverOpen
		{
			get { return iSocket >= 0; }
		}

		public AdaptersInfo [] EnumerateAdapters()
		{
			return NetworkInterface.GetAllNetworkInterfaces()
				.Where(ni => ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
				.Select(ni => new AdaptersInfo { AdapterID = ni.Name }).ToArray();
		}

		public bool BindAdapter(string strAdapterID)
		{
			// sockaddr_ll: family, protocol, interface index; the rest stays zero, as SOCK_RAW takes
			// the destination from DoWrite's frame.
			int iIndex = if_nametoindex(strAdapterID);
			BitConverter.GetBytes((ushort)AF_PACKET).CopyTo(vbAddress, 0);
			BitConverter.GetBytes(ETH_P_RARP_NETWORK_ORDER).CopyTo(vbAddress, 2);
			BitConverter.GetBytes(iIndex).CopyTo(vbAddress, 4);
			return (iIndex != 0) && (bind(iSocket, vbAddress, vbAddress.Length) == 0);
		}

		public void DoWrite(byte [] vbPacket)
		{
			sendto(iSocket, vbPacket, (IntPtr)vbPacket.Length, 0, vbAddress, vbAddress.Length);
		}

		public bool DoRead(byte [] vbBuffer)
		{
			// MSG_DONTWAIT: returns at once when no frame is waiting.
			return (long)recv(iSocket, vbBuffer, (IntPtr)vbBuffer.Length, 0x40) > 0;
		}

		public void CloseDriver()
		{
			close(iSocket);
		}
	}
}
