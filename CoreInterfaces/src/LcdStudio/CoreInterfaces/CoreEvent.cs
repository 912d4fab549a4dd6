namespace LcdStudio.CoreInterfaces
{
	/// <summary>
	/// Base of the events that the event service posts to its callbacks.
	/// </summary>
	public class CoreEvent
	{
		object _sender;
		object _data;
		public CoreEvent(object sender, object data)
		{
			_sender = sender;
			_data = data;
		}

		public object Sender
		{
			get {return this._sender;}
		}

		public object Data
		{
			get {return this._data;}
		}
	}
}
