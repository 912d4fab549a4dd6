using System;
using System.Collections.Generic;
using LibDriverCoreClient.Messages.Responses;
using System.Collections;

namespace LibDriverCoreClient
{
	/// <summary>
	/// Manage a list of devices
	/// </summary>
	public class DCCClientDeviceList
	{
		private List<DCCClientDevice> _list = new List<DCCClientDevice>();
		private DriverCoreClient _dcc;

		/// <summary>
		/// Number of devices in device list
		/// </summary>
		public int Count()
		{
			return _list.Count;
		}

		/// <summary>
		/// Enumerate devices in the list
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// Items are enumerated in the order the service listed them.
			for(int i = 0; i < _list.Count; i++)
			{
				yield return this._list[i];
			}
		}

		/// <summary>
		/// Get the device at an index
		/// </summary>
		/// <param name="index">Index of the device</param>
		public DCCClientDevice this[int index]
		{
			get  { return _list[index];	}
		}

		internal DCCClientDeviceList(DriverCoreClient dcc, DeviceList devices)
		{
			_dcc = dcc;
			// Each item is wrapped with the client so that sessions can be created from the list.
			_list = new List<DCCClientDevice>();
			foreach (DeviceListItem item in devices)
			{
				this._list.Add(new DCCClientDevice(dcc, item));
			}
		}

		/// <summary>
		/// An empty list, returned while not connected.
		/// </summary>
		internal DCCClientDeviceList()
		{
			_list = new List<DCCClientDevice>();
		}

		/// <summary>
		/// True if the deviuce list contains the given device
		/// </summary>
		public bool Contains(DCCClientDevice dev)
		{
			// Matching goes by display ID through DCCClientDevice.Equals.
			return _list.Contains(dev);
		}
	}
}
