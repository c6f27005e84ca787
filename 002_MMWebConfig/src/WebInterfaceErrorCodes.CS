using System;

namespace MMWebConfig
{
	/// <summary>
	/// Summary description for Console Error Codes.
	/// </summary>
	public class WebInterfaceErrorCodes 
	{
		/// <summary>
		/// The interface specified in the rpc_if_handle is not supported by the server 
		/// manager (RPC_S_UNKNOWN_IF)
		/// </summary>
		public const long RPC_S_UNKNOWN_IF = 1717;
	}
}
