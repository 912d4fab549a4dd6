/*
 * Defines a contract through which an editor receives an updated data object.
 */
namespace CoreInterfaces
{
	public interface IFriendlyEditor
	{
		void UpdateData(object o);
	}
}
