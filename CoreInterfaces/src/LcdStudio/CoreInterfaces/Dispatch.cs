/*
 * Holds a callback, an optional state object and a due time for later execution. The constructors
 * fix the due time either as a given DateTime or as DateTime.Now plus a TimeSpan or a millisecond
 * count, so a relative delay counts from construction. SetExecuteFlag marks it Executing, and
 * Execute runs the callback, writes any exception to the console and then marks it Finished.
 */
using System;

namespace LcdStudio.CoreInterfaces
{
	/// <summary>
	/// This is used to execute methods in the GUI context
	/// </summary>
	public class Dispatch
	{
		private DateTime _TimeOfExecution;
		private DispatchCallback _Callback;
		private object _State;
		/// <summary>
		/// Starts as Waiting, the enum's default value, because no constructor sets it.
		/// </summary>
		private DispatchState _CurrentState;

		public DispatchState CurrentState 
		{
			get { return this._CurrentState; }
		}
		#region Constructors
		public DateTime TimeOfExecution
		{
			get {return this._TimeOfExecution;}
		}

		public Dispatch(TimeSpan Span,DispatchCallback callback, object state)
		{
			
			this._TimeOfExecution = DateTime.Now.Add(Span);
			this._Callback = callback;
			this._State = state;	
		}
		public Dispatch(DateTime TimeOfExecution,DispatchCallback callback, object state)
		{
			this._TimeOfExecution = TimeOfExecution;
			this._Callback = callback;
			this._State = state;	
		}
		public Dispatch(long Milliseconds, DispatchCallback callback, object state)
		{
			this._TimeOfExecution = DateTime.Now.AddMilliseconds(Milliseconds);
			this._Callback = callback;
			this._State = state;	
		}

		public Dispatch(TimeSpan Span,DispatchCallback callback)
		{
			
			this._TimeOfExecution = DateTime.Now.Add(Span);
			this._Callback = callback;
			this._State = null;	
		}
		public Dispatch(DateTime TimeOfExecution,DispatchCallback callback)
		{
			this._TimeOfExecution = TimeOfExecution;
			this._Callback = callback;
			this._State = null;	
		}
		public Dispatch(long Milliseconds, DispatchCallback callback)
		{
			this._TimeOfExecution = DateTime.Now.AddMilliseconds(Milliseconds);
			this._Callback = callback;
			this._State = null;	
		}
		#endregion

		public void SetExecuteFlag() 
		{
			this._CurrentState = DispatchState.Executing;
		}
		/// <summary>
		/// The argument is ignored; the callback receives the stored state instead.
		/// </summary>
		public void Execute(object o) 
		{
			// To be executed by the gui context
			try 
			{
				this._Callback.Invoke(this._State);
			}
			catch(Exception e) 
			{
				System.Console.WriteLine("Error during dispatch :" + e.ToString());
			}
			finally 
			{
				_CurrentState = DispatchState.Finished;
			}
		}

	}
}
