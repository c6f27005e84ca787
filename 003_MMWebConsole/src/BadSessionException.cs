using System;

namespace MMWebConsole
{
	/// <summary>
	/// Summary description for BadSessionException.
	/// </summary>
	public class BadSessionException : System.ApplicationException
	{
		/// <summary>
		/// Caught by pages around construction of a console manager, which then send the user to
		/// the login page.
		/// </summary>
		public BadSessionException() : base() 
		{
		}
	}
}
