using System;
namespace CoreInterfaces
{
	public class LcdDebug
	{
		/// <summary>
		/// The LogDetails app setting is read on every get; a missing or non-integer value yields
		/// 0.
		/// </summary>
		public static int LogLevel 
		{
			get 
			{
				try 
				{
					System.Configuration.AppSettingsReader ar = new System.Configuration.AppSettingsReader();
					return (int) ar.GetValue("LogDetails",typeof(int));
				}
				catch 
				{
					return 0;
				}
			}
		}
	}
	/// <summary>
	/// Used to tag the widget class with the appropriate editor 
	/// So that when the widget is dropped the core knows which designer to 
	/// Launch 
	/// </summary>
	public class LcdStudioWidgetEditorAttribute : Attribute
	{
		Type _EditorType;
		public LcdStudioWidgetEditorAttribute(Type editor)
		{
			_EditorType = editor;
		}
		public Type EditorType 
		{
			get { return this._EditorType;}
		}
	}
}
