using System.Drawing.Text;
using System.Windows.Forms;

namespace LayoutEngine
{
	/// <summary>
	/// How text that does not fit its region is trimmed.
	/// </summary>
	public enum TextTrimming
	{
		/// <summary>
		/// No trimming. Text will continue outside of the layout rectangle
		/// </summary>
		None				=0,	
		/// <summary>
		/// Trimming is done by word
		/// </summary>
		Word				=1,	
		/// <summary>
		/// Trimming is done by character
		/// </summary>
		Character			=2,
		/// <summary>
		/// Trimming is done with fade
		/// </summary>
		Fade				=3,
		/// <summary>
		/// Trimming is done by word, with an ellipsis where text was cut
		/// </summary>
		EllipsisWord		=4
	};
}
