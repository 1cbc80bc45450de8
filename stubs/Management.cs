// Stand-in for WMI (System.Management), which needs Windows; Mono's own throws NotImplementedException.
// Each network interface of this host is one instance, whose "MacAddress" is its hardware address
// written as WMI writes it (00:00:5E:00:53:01), null where it has none. It holds nothing to release.
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace System.Management
{
	public class ManagementClass : IDisposable
	{
		public ManagementClass(string strPath)
		{
		}

		public ManagementObjectCollection GetInstances()
		{
			ManagementObjectCollection objMOC = new ManagementObjectCollection();
			foreach(NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				byte [] vbMac = ni.GetPhysicalAddress().GetAddressBytes();
				objMOC.Add(new ManagementObject(vbMac.Length == 0 ? null : BitConverter.ToString(vbMac).Replace('-', ':')));
			}
			return objMOC;
		}

		public void Dispose()
		{
		}
	}

	public class ManagementObjectCollection : List<ManagementObject>, IDisposable
	{
		public void Dispose()
		{
		}
	}

	public class ManagementObject : IDisposable
	{
		private string strMacAddress;

		public ManagementObject(string strMacAddress)
		{
			this.strMacAddress = strMacAddress;
		}

		public object this[string strName]
		{
			get { return strName == "MacAddress" ? strMacAddress : null; }
		}

		public void Dispose()
		{
		}
	}
}
