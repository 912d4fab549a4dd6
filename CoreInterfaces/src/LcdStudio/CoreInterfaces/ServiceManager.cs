using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Configuration;


namespace LcdStudio.CoreInterfaces 
{
	public sealed class ServiceManager
	{

		// Backing field 
		static ArrayList ServiceTable = new ArrayList();
		/// <summary>
		/// Building this instance runs LoadCoreServices, so all core services load the first time
		/// the class is touched.
		/// </summary>
		static ServiceManager _ServiceManager = new ServiceManager();

		/// <summary>
		/// Calling this only forces the static fields, and with them the core services, to be
		/// created.
		/// </summary>
		public static void Initialize()
		{
			// stop the compiler from optimizing away the static initialization
		}
		static void LoadCoreServices() 
		{
			FileInfo file = new System.IO.FileInfo(Application.ExecutablePath);
			if(file == null) 
			{
				Console.WriteLine("Error locating exe...");
			}
			Console.WriteLine("Creating license service....");
			// The license service is created by name from the LicenseService assembly and is added
			// before any other service.
			ILicenseService service = (ILicenseService) Activator.CreateInstance(Type.GetType("LcdStudio.Core.Services.LicenseService, LicenseService"));
			Console.WriteLine("done....");
			if(service == null) 
			{
				Console.WriteLine("But its null...");
				return;
			}
			Console.WriteLine("Adding lic service....");
			// this will intialize it
			AddService(service as ILcdService);
			// Loads License.xml beside the executable, and while that fails lets the user browse
			// for one; giving up ends the load with only the license service registered.
			while(!service.Load(file.DirectoryName + @"\License.xml")) 
			{
				if(!service.Browse(file.DirectoryName + @"\License.xml")) 
				{
					MessageBox.Show("Unable to locate or read your license file, exiting...","Error",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
					
					//User was unable to find summit
					return;
				}
			}
			// it is valid , has the license expired ?
			if(service.Loaded) 
			{
				if(! service.Verified) 
				{
					MessageBox.Show("Invalid License file , exiting....","Error",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
					//Invalid lcs file 
					return;
				}
				if(service.Expired) 
				{
					MessageBox.Show("License Expired at :" + service.ExpireDate.ToString(),"Error",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
					// have the user go find one
					// delete this on for now only beta licenses expire
					try 
					{
						// An expired license file is deleted so that the next start asks the user
						// for a new one; failure to delete is ignored.
						File.Delete(file.DirectoryName + @"\License.xml");
					}
					catch {}
					return;
				}
				// Add the services, 
				Console.WriteLine("Adding Configuration service....");
				// Order matters: configuration, then events, then the core service, which adds
				// optional services, then plugins last.
				AddService((ILcdService)Activator.CreateInstance(Type.GetType("LcdStudio.Core.Services.ConfigurationService, CoreLib")));
				Console.WriteLine("Adding EventService ...");
				AddService((ILcdService)Activator.CreateInstance(Type.GetType("LcdStudio.Core.Services.EventService, CoreLib")));
				// Add the final core service, this will add any optional services the core has
				Console.WriteLine("Adding CoreService....");
				AddService((ILcdService)Activator.CreateInstance(Type.GetType("LcdStudio.Core.Services.CoreService, CoreLib")));
				// Plugin service, this is okay to put here
				// The frame still has no gui and isn't even open
				Console.WriteLine("Adding PluginService service....");
				AddService((ILcdService)Activator.CreateInstance(Type.GetType("LcdStudio.Core.Services.PluginService, CoreLib")));				
			}
		}
		private ServiceManager() 
		{
			// Only created once, by the static field, to load all core services
			Console.WriteLine("Service magager ctor");
			LoadCoreServices();
		}
		/// <summary>
		/// The plugin service is unloaded first because plugins may host core services; the rest
		/// are then unloaded newest first, the reverse of the order they were added.
		/// </summary>
		public static void UnloadAllServices(bool reloadCore) 
		{
			// Because the plugin service may place plugins that host core services
			// We should unload the plugin service first
			ILcdService service = (ILcdService)GetService(typeof(IPluginService));
			if(service != null) 
			{
				service.Unload();
				ServiceTable.Remove(service);
			}
			while(ServiceTable.Count > 0) 
			{

				ILcdService svc = (ILcdService)ServiceTable[ServiceTable.Count - 1];
				Console.WriteLine("Unloading " + svc.Description);
				try 
				{
					// Errors from a single Unload are ignored so that the remaining services still
					// get unloaded.
					svc.Unload();
				}
				catch 
				{}
				ServiceTable.Remove(svc);
			}
			// Passing true runs the full license check and core service load again.
			if(reloadCore)
				LoadCoreServices();
		}
		public static ILcdService[] GetServices() 
		{
			ILcdService[] ret = new ILcdService[ServiceTable.Count];
			for (int i = 0 ; i < ServiceTable.Count; i ++) 
			{
				ret[i] = (ILcdService)ServiceTable[i];
			}
			return ret;
		}
		public static void RemoveService(ILcdService service) 
		{
			// The check runs outside the lock; a service not in the table throws.
			if(ServiceTable.Contains(service)) 
			{
				lock(ServiceTable) 
				{
					service.Unload();
					ServiceTable.Remove(service);
				}
			}
			else 
			{
				throw new Exception("Unkown service");
			}
		}
		public static bool AddService(ILcdService service) 
		{
			// Contains compares instances, so two instances of one service type both pass this
			// check.
			if(ServiceTable.Contains(service)) 
			{
				throw new LcdServiceException("This type is already registered with the service manager, you can only enlist types once");
			}
			else 
			{
				// Initialize runs before the service is added to the table, so a service cannot
				// find itself through GetService while it initializes.
				service.Initialize();
				lock(ServiceTable) 
				{
					ServiceTable.Add(service);
				}
			}
			return true;
		}
		/// <summary>
		/// Matches the exact runtime type or any interface it implements; the first match in order
		/// of adding wins, and null is returned when none matches.
		/// </summary>
		public static object GetService(Type serviceType) 
		{
			lock(ServiceTable) 
			{
				foreach(Object o in ServiceTable) 
				{
					if(o.GetType() == serviceType) return o;
					// or are any of it's interfaces 
					foreach(Type t in o.GetType().GetInterfaces()) 
					{
						if(t == serviceType) return o;
					}
				}
			}
			return null;
		}
	}
}
