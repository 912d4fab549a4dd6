namespace LcdStudio.CoreInterfaces
{
	/// <summary>
	/// An item of the data service, named in its signatures only.
	/// </summary>
	public class LcdDataItem
	{
	}
}
