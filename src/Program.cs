/*
 * Runs one of three LAN jobs named by a two-word command line: an ARP lookup printing the MAC
 * address for an IP address, a RARP lookup printing the IP address for a MAC address plus a dump
 * of the reply, or a Wake-on-LAN send. Exit code 1 marks wrong usage, an unparsable address or no
 * RARP reply.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace N3tShark
{
	class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			try
			{
				if((args.Length == 2) && (args[0] == "arp"))
				{
					Console.WriteLine(new ArpPacket(IPAddress.Any, IPAddress.Parse(args[1])).SendARP());
				}
				else if((args.Length == 2) && (args[0] == "rarp"))
				{
					RARPPacket rarp = new RARPPacket(PhysicalAddress.Parse(args[1]).GetAddressBytes());
					byte [] vbReply = rarp.SendRARP(TimeSpan.FromSeconds(3));
					// A null reply exits 1 with nothing printed.
					if(vbReply == null)
						return 1;
					if(rarp.TimedOut)
					{
						Console.WriteLine("No RARP reply came.");
						return 1;
					}
					Console.WriteLine(new IPAddress(rarp.TargetIPAddress));
					Console.Write(new BytesFormatter(vbReply).ToFormattedString());
				}
				else if((args.Length == 2) && (args[0] == "wol"))
				{
					WakeOnLan.WakeUp(PhysicalAddress.Parse(args[1]).GetAddressBytes());
					Console.WriteLine("Magic packet sent.");
				}
				else
				{
					Console.WriteLine("Usage: Security.exe arp IP-ADDRESS | rarp MAC-ADDRESS | wol MAC-ADDRESS");
					return 1;
				}
			}
			catch(FormatException e)
			{
				Console.WriteLine(e.Message);
				return 1;
			}
			return 0;
		}
	}
}
