using LibDriverCoreClient.Messages.Responses;

namespace LibDriverCoreClient
{
	/// <summary>
	/// Extends the device list item by being able to create a session
	/// </summary>
	public class DCCClientDevice : DeviceListItem
	{
		/// <summary>
		/// Devices are identified by DisplayID alone, so two items with the same ID count as the
		/// same device in lists.
		/// </summary>
		public override int GetHashCode()
		{
 			return this.DisplayID;
		}

		public override bool Equals(object obj)
		{
			// Any object whose hash matches the display ID compares equal; a null argument throws.
			return obj.GetHashCode() == this.GetHashCode();
		}

		private DriverCoreClient _dcc;

		/// <summary>
		/// Create a session
		/// </summary>
		public DCCSession CreateSession(string AppDescription)
		{
			// The service creates the session first, and its returned ID is wrapped with this
			// device.
			return new DCCSession(_dcc, this,_dcc.CreateSession(this.DisplayID, AppDescription));
		}

		internal DCCClientDevice(DriverCoreClient dcc, DeviceListItem item) : base(item)
		{
			_dcc = dcc;
		}
	}
}
