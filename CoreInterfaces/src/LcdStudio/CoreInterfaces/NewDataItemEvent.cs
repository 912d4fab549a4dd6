/*
 * Key-carrying events for a data item; the removal event reuses the same shape, passing null as
 * CoreEvent's second argument.
 */
namespace LcdStudio.CoreInterfaces
{
	public class NewDataItemEvent : CoreEvent
	{
		string _key;
		public NewDataItemEvent(object sender, string key) : base(sender, null)
		{
			_key = key;
		}

		public string Key
		{
			get {return this._key;}
		}
	}
	public class RemoveDataItemEvent :NewDataItemEvent
	{
		public RemoveDataItemEvent(object sender, string key) : base(sender, key)
		{
		}
	}
}
