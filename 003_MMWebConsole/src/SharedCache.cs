/*
 * Exposes one static Hashtable field, null until assigned, shared assembly-wide.
 */
using System.Web;
using System.Web.Security;
using Microsoft.Win32;
using Microsoft.Web.UI.WebControls;

internal class SharedCache
{
	internal static System.Collections.Hashtable Table;
}
