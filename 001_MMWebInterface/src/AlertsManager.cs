/*
 * Reads the array's alerts from the native console manager and turns them into managed MMAlert
 * objects. GetAllAlerts gets a native array and its count through out pointers. Each element then
 * goes through MMAlert's implicit operator, which copies every field: strings with new string, the
 * trigger time with TimetToDateTime.
 */
using System;
using LantaLia.RPCClient;
using LantaLia.MailMarshal.DataAccess;

namespace MMWebInterface
{
	public partial class AlertsManager
	{
		///<summary>
		///The alerts of the array; only those still active when activeOnly is set. Null on failure.
		///</summary>
		public unsafe MMAlert[] GetAllAlerts( bool activeOnly )
		{
			AlertInfo* alerts;
			uint count;
			// Any failure of the native call ends here with null; no array is built.
			if( !m_pCM->GetAllAlerts( activeOnly, &alerts, &count, m_pErrorString ) )
				return null;
			MMAlert[] result = new MMAlert[count];
			// &alerts[i] is an AlertInfo*, so assigning it runs the implicit operator below for
			// each element.
			for( uint i = 0; i < count; i++ )
				result[i] = &alerts[i];
			return result;
		}
	}

	public partial class MMAlert
	{
		public static unsafe implicit operator MMAlert( AlertInfo* pCopyFrom )
		{
			MMAlert alert = new MMAlert();
			alert.m_alertType		= pCopyFrom->m_alertType;
			alert.m_triggered		= DateTimeUtils.TimetToDateTime( pCopyFrom->m_triggered );
			alert.m_description		= new string( pCopyFrom->m_wStrDescription );
			alert.m_nodeName		= new string( pCopyFrom->m_wStrNodeName );
			alert.m_source			= new string( pCopyFrom->m_wStrSource );
			alert.m_strAlertType	= new string( pCopyFrom->m_wStrAlertType );
			// The native flag is an integer; any nonzero value counts as active.
			alert.m_active			= pCopyFrom->m_active != 0;
			alert.m_serverId		= pCopyFrom->m_serverId;
			return alert;
		}
	}
}
