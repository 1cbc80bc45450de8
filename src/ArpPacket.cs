/*
 * Resolves the hardware address for an IPv4 address through the Windows SendARP call, keeping the
 * six-byte result in a buffer that MACAddress exposes and SendARP also returns as hyphenated hex
 * text.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
namespace N3tShark
{
	class ArpPacket
	{
		private IPAddress ipaSource;
		private IPAddress ipaDestination;
		private byte [] vbMACAddress;
		private int iPhysicAddressLength;

		[DllImport("iphlpapi.dll", ExactSpelling=true)]
		static extern int SendARP(Int32 iDestinationIP, Int32 iSourceIP, [Out] byte[] vbMacAddress, ref Int32 iPhysicAddressLength);

		public ArpPacket(IPAddress ipaSource, IPAddress ipaDestination)
		{
			this.ipaSource = ipaSource;
			this.ipaDestination = ipaDestination;
			vbMACAddress = new byte[6];
			// SendARP reads this length as the buffer size and can write it back.
			iPhysicAddressLength = vbMACAddress.Length;
		}

        public string SendARP()
        {
            SendARP((int)ipaDestination.Address, (int)ipaSource.Address, vbMACAddress, ref iPhysicAddressLength);

            return BitConverter.ToString(this.vbMACAddress, 0, 6);
        }

		public byte [] MACAddress
		{
			get
			{
				return vbMACAddress;
			}
		}
	}
}
