namespace LcdInfo
{
	/// <summary>
	/// An applet that draws on one display: started with the display, stopped when it goes.
	/// </summary>
	public interface ILcdInfoApplet
	{
		bool Running { get; }
		void Run();
		void Stop();
	}
}
