/*
 * Drives Program.Main as the command line would, capturing console output, and checks each job's
 * exit code and printout, including an unanswered RARP lookup and malformed input.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace N3tShark
{
	// Each job through Program.Main inside the test LAN (tests/lan).
	public class ProgramTests
	{
		private static int Run(out string strOutput, params string [] args)
		{
			// A fresh writer on each call keeps the output to this run's text; the console is not
			// restored afterwards.
			StringWriter sw = new StringWriter();
			Console.SetOut(sw);
			int iResult = Program.Main(args);
			strOutput = sw.ToString();
			return iResult;
		}

		[Fact]
		public void ArpFindsTheMacAddressOfHostB()
		{
			string strOutput;
			Assert.Equal(0, Run(out strOutput, "arp", "198.51.100.2"));
			Assert.Equal("00-00-5E-00-53-02", strOutput.Trim());
			// An unanswered address prints six zero bytes; its exit code is not checked.
			Run(out strOutput, "arp", "198.51.100.99");
			Assert.Equal("00-00-00-00-00-00", strOutput.Trim());
		}

		[Fact]
		public void RarpFindsTheIPAddressAndDumpsTheReply()
		{
			string strOutput;
			Assert.Equal(0, Run(out strOutput, "rarp", "00-00-5E-00-53-0A"));
			string [] vsLines = strOutput.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
			Assert.Equal("198.51.100.10", vsLines[0]);
			Assert.Equal("---- BEGIN DUMP ----", vsLines[1]);
			// The whole reply frame: Ethernet header to host A from host B, type RARP, then opcode 4.
			Assert.StartsWith("0000  00 00 5E 00 53 01 00 00 5E 00 53 02 80 35 00 01 ", vsLines[2]);
			// Protocol type 0x0800 and address lengths 6 and 4 come before the opcode.
			Assert.StartsWith("0010  08 00 06 04 00 04 ", vsLines[3]);
			Assert.StartsWith("0020  ", vsLines[4]);
			Assert.Equal("---- END DUMP ------", vsLines[5]);
		}

		[Fact]
		public void RarpWithoutReplyTimesOut()
		{
			string strOutput;
			Assert.Equal(1, Run(out strOutput, "rarp", "00-00-5E-00-53-0B"));
			Assert.Contains("No RARP reply", strOutput);
		}

		[Fact]
		public void WolBroadcastsTheMagicPacket()
		{
			// Listening starts before the send so the broadcast is caught; Receive throws after
			// five seconds without one.
			using(UdpClient client = new UdpClient(40000))
			{
				client.Client.ReceiveTimeout = 5000;
				string strOutput;
				Assert.Equal(0, Run(out strOutput, "wol", "00-00-5E-00-53-02"));
				IPEndPoint ep = null;
				byte [] vbPacket = client.Receive(ref ep);
				byte [] vbMac = { 0x00, 0x00, 0x5E, 0x00, 0x53, 0x02 };
				// Six 0xFF bytes, then the MAC address sixteen times, 102 bytes in all.
				Assert.Equal(Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(vbMac, 16).SelectMany(vb => vb)), vbPacket);
			}
		}

		[Fact]
		public void MalformedArgumentsFail()
		{
			string strOutput;
			// ZZ is no hex byte, so the parse throws FormatException, which Main turns into exit
			// 1.
			Assert.Equal(1, Run(out strOutput, "wol", "00-00-5E-00-53-ZZ"));
			Assert.Equal(1, Run(out strOutput, "arp"));
			Assert.StartsWith("Usage", strOutput);
		}
	}
}
