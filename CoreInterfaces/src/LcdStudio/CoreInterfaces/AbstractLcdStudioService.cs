namespace LcdStudio.CoreInterfaces
{
	/// <summary>
	/// This class should be inherited by all services
	/// </summary>
	public class AbstractLcdStudioService : ILcdService
	{
		/// <summary>
		/// This is called typically when the core is shutting down, be sure to free any resources the services has
		/// allocated. 
		/// </summary>
		public virtual void Unload() 
		{
			
		}

		public virtual void Initialize() 
		{

		}

		public virtual string Description 
		{
			get 
			{
				// For example, a type named Foo.BarService gives "Foo.BarService Service".
				return GetType().ToString() + " Service";
			}
		}
		/// <summary>
		/// Overriden to provide the service onscreen 
		/// </summary>
		/// <returns>A string representation of the service</returns>
		public override string ToString()
		{
			return Description;
		}
	}
}
