/*
 * Pairs a form type with a Guid for IGuiService dock registration.
 */
using System;

namespace LcdStudio.CoreInterfaces
{
	public class RegisteredDock
	{
		public Type Winform;
		public Guid Guid;
		public RegisteredDock(Type winform, Guid guid)
		{
			Winform = winform;
			Guid = guid;
		}
	}
}
