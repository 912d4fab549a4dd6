// STAND-IN for the licence service that ServiceManager loads by name ("LcdStudio.Core.Services.LicenseService,
// LicenseService"). The real service is not part of this repository. This one always refuses: no licence
// file is ever loaded, found, verified or current, so ServiceManager keeps only this service.
using System;
using LcdStudio.CoreInterfaces;

namespace LcdStudio.Core.Services
{
	public class LicenseService : ILicenseService, ILcdService
	{
		public bool Verified { get { return false; } }
		public bool Loaded { get { return false; } }
		public string Email { get { return string.Empty; } }
		public LicenseType LicenseType { get { return default(LicenseType); } }
		public string LicenseId { get { return string.Empty; } }
		public bool Translator { get { return false; } }
		public bool Expired { get { return true; } }
		public DateTime ExpireDate { get { return DateTime.MinValue; } }
		public bool Developer { get { return false; } }
		public string InstallationId { get { return string.Empty; } }

		/// <summary>No licence file is accepted.</summary>
		public bool Load(string filename)
		{
			return false;
		}

		/// <summary>No licence file can be found.</summary>
		public bool Browse(string filename)
		{
			return false;
		}

		public void Initialize()
		{
		}

		public void Unload()
		{
		}

		public string Description { get { return "License service (stand-in, always refuses)"; } }
	}
}
