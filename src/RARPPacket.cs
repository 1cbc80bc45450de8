/*
 * Builds a 42-byte Ethernet RARP request asking which IP address belongs to a given MAC address,
 * then sends it through a raw NDIS driver and waits for a reply. The constructor fills the frame
 * from the local adapter's MAC address, found through WMI, and from the host's first DNS address.
 * SendRARP transmits the frame and polls reads until a reply arrives or the timeout passes. After
 * SendRARP, TargetIPAddress and TimedOut report the outcome.
 */
using System;
using System.Net;
using System.Windows.Forms;
using System.Management;
using System.Text.RegularExpressions;

namespace N3tShark
{
	class RARPPacket
	{
		private byte [] vbPacket;
		private byte [] vbSourceMACAddress;
		private byte [] vbSourceIPAddress;
		private byte [] vbTargetMACAddress;
		private byte [] vbTargetIPAddress;
		private bool bTimedOut;

        public RARPPacket(byte[] vbTargetMACAddress)
        {
            this.bTimedOut = false;
            this.vbPacket = new byte[42];
            this.vbTargetMACAddress = vbTargetMACAddress;

            // Every adapter configuration with a MacAddress overwrites the field, so the last one
            // enumerated becomes the sender address; if none has one, the field stays null and
            // indexing it below throws NullReferenceException.
            ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection objMOC = objMC.GetInstances();

            foreach (ManagementObject objMO in objMOC)
            {
                if ((objMO != null) && (objMO["MacAddress"] != null))
                {
                    this.vbSourceMACAddress = this.Mac2Byte((objMO["MacAddress"].ToString()));
                }
                objMO?.Dispose();
            }
            objMOC.Dispose();
            objMC.Dispose();

            IPHostEntry IPHOST = Dns.GetHostByName(Dns.GetHostName());
            
            this.vbSourceIPAddress = BitConverter.GetBytes(IPHOST.AddressList[0].Address);
            // Ethernet header: broadcast destination 0-5, sender hardware 6-11, type RARP 12-13.
            for (int i = 0; i < 6; i++)
            {
                this.vbPacket[i] = 0xFF;
                this.vbPacket[i + 6] = vbSourceMACAddress[i];
            }
            this.vbPacket[12] = 0x80; // type = RARP
            this.vbPacket[13] = 0x35; // type = RARP
            this.vbPacket[14] = 0x00; // hardware type = ethernet
            this.vbPacket[15] = 0x01; // hardware type = ethernet
            this.vbPacket[16] = 0x08; // protocol type
            this.vbPacket[17] = 0x00; // protocol type
            this.vbPacket[18] = 0x06; // length on MAC address
            this.vbPacket[19] = 0x04; // length on IP address
            this.vbPacket[20] = 0x00; // opcode
            this.vbPacket[21] = 0x03; // opcode RARP-Request
            // Layout after the header: sender hardware 22-27, sender IP 28-31, target hardware
            // 32-37, target IP 38-41 (left zero for the reply to fill).
            int current = 0;

            for (int i = 22; i < 28; i++)
            {
                this.vbPacket[i] = vbSourceMACAddress[current];
                current++;
            }
            current = 0;
            for (int i = 28; i < 32; i++)
            {
                this.vbPacket[i] = vbSourceIPAddress[current];
                current++;
            }
            current = 0;
            for (int i = 32; i < 38; i++)
            {
                this.vbPacket[i] = vbTargetMACAddress[current];
                current++;
            }
            for (int i = 38; i < 42; i++)
            {
                this.vbPacket[i] = 0x00;
            }
        }
		
		/// <summary>
		/// Returns null after showing a message box if the driver cannot be opened or the first
		/// adapter cannot be bound; otherwise returns the receive buffer, which holds the reply or,
		/// on timeout, whatever the last read left there or zeros.
		/// </summary>
		public byte [] SendRARP(TimeSpan tsTimeout)
		{
			// The wait is measured from here, so opening and binding the driver count against
			// tsTimeout.
			DateTime dtBeginWaitingTime = DateTime.Now;
			RawEthernet ethcard = new RawEthernet();
			if(ethcard.IsDriverOpen == false)
			{
				MessageBox.Show("NDIS Driver could not be opened!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
            AdaptersInfo[] adapters = ethcard.EnumerateAdapters();
            // Only the first enumerated adapter is used; an empty adapter list makes this index
            // throw.
            if (ethcard.BindAdapter(adapters[0].AdapterID) == false)
            {
                MessageBox.Show("Could not bind to the adapter!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ethcard.CloseDriver();
                return null;
            }
            else
            {
                ethcard.DoWrite(this.vbPacket);
                bool bResponsePacket = false;
                byte[] Received_Packet = new byte[this.vbPacket.Length];

                while ((!bResponsePacket) && (DateTime.Now - dtBeginWaitingTime <= tsTimeout))
                {
                    if (ethcard.DoRead(Received_Packet))
                    {
                        // A reply carries opcode 0x0004 (RARP reply) in bytes 20-21; only these
                        // two bytes decide whether a frame read counts as the reply.
                        if ((Received_Packet[20] == 0) && (Received_Packet[21] == 0x04))
                        {
                            bResponsePacket = true;
                        }
                    }
                }
                if (bResponsePacket)
                {
                    this.vbTargetIPAddress = new byte[4];
                    // The reply's target IP sits at bytes 38-41.
                    int current = 38;
                    for (int i = 0; i < vbTargetIPAddress.Length; i++)
                    {
                        this.vbTargetIPAddress[i] = Received_Packet[current];
                        current++;
                    }
                }
                else
                {
                    // TargetIPAddress stays null in this case.
                    this.bTimedOut = true;
                }
                ethcard.CloseDriver();
                ethcard = null;
                return Received_Packet;
            }
		}

		public byte [] TargetIPAddress
		{
			get
			{
				return vbTargetIPAddress;
			}
		}

		public bool TimedOut
		{
			get
			{
				return bTimedOut;
			}
		}

		/// <summary>
		/// Converts a MAC address in a string form to a byte array form.
		/// MAC address must be in the form 00-00-5E-00-53-FF
		/// </summary>
		private byte [] Mac2Byte(string strMacAddress)
		{
			string		strMac;
			byte []		vbMac = new byte[6];

			// Stripping non-hex characters lets any separator work: 00-00-5E-00-53-FF and
			// 00:00:5E:00:53:FF both become 00005E0053FF.
			strMac = Regex.Replace(strMacAddress, "[^0-9A-Fa-f]", "");

			if(strMac.Length != 12)
				throw new ArgumentException("Mac Adress must be " + 12 + 
					"digits of 0-9, A-F, a-f characters in length.");

			// Each pair of digits becomes one byte, e.g. 5E parses to 0x5E (94).
			for(int i = 0; i < vbMac.Length; i++)
			{
				char [] vcHex = new char[2];
				vcHex[0] = strMac[i*2];
				vcHex[1] = strMac[i*2+1];
				string strHex = new string(vcHex);
				vbMac[i] = byte.Parse(strHex, System.Globalization.NumberStyles.HexNumber);
			}

			return vbMac;
		}
	}
}
