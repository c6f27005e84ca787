/*
 * Supplies one strategy object per address-list kind, picked by ChooseAction from a string code:
 * "1" never block, "2" alternate, "3" always block, "4" delegate, anything else error. Pages take
 * the validator pattern and message from the chosen object and call AddAddress or DeleteAddress to
 * persist through the session's DataSource. The never-block and always-block actions write to the
 * list of Session["CurrentUser"] and fall back to the user argument when it is unset. This lets a
 * delegate edit a delegater's list. The alternate and delegate actions always act on the user
 * argument. The base class supplies the defaults: an email pattern, an "Error!" label and add and
 * delete that do nothing.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Web.SessionState;
using System.Web;

namespace MMWebMail
{
	/// <summary>
	/// Summary description for AddressAction.
	/// </summary>
	public class AddressAction
	{		
		/// <summary>
		/// Subclasses override this to return the caption shown above the address box. The user
		/// argument is ignored by every version shown.
		/// </summary>
		public virtual string MessageText(string user)
		{
			return "Error!";
		}
		public virtual void AddAddress(string user, string newAddress, HttpSessionState session)
		{	
		}
		public virtual void DeleteAddress(string user, string deleteAddress, HttpSessionState session)
		{	
		}
		/// <summary>
		/// For example, "3" yields AlwaysBlockAddressAction, while null, "" or "5" yields
		/// ErrorAddressAction, whose add and delete change nothing.
		/// </summary>
		public static AddressAction ChooseAction(string requestString)
		{	
			if(requestString == null)
				return new ErrorAddressAction();

			switch (requestString)
			{
				case "1":	//allow
					return new NeverBlockAddressAction();
				case "2":	//alternate
					return new AlternateAddressAction();
				case "3":	//block
					return new AlwaysBlockAddressAction();
				case "4":	//delegate
					return new DelegateAddressAction();
				default:
					return new ErrorAddressAction();
                }
			}

		public virtual string ValidationExpression()
		{
			return "^(([^.\"<>(),;:\\\\][A-Za-z0-9-+.!#$%&'\\*/=?^_`{}|~]+[^.\"<>(),;:\\\\])|([A-Za-z0-9]+))@(\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*)$";
		}

		public virtual string ValidationMessage()
		{
			return "Please enter a valid email address.";
		}

		/// <summary>
		/// Only AlternateAddressAction returns true, matching its add step, which requests a
		/// confirmation mail.
		/// </summary>
		public virtual bool RequiresEmailMessage()
		{
			return false;
		}

   }

	public class DelegateAddressAction : AddressAction
	{
		public override string MessageText(string user )
		{
			return "Allow this person to manage my blocked email:";
		}
		/// <summary>
		/// The new address is passed as the delegate for the user, letting that person manage the
		/// user's blocked mail.
		/// </summary>
		public override void AddAddress(string user, string newAddress, HttpSessionState session)
		{	
			DataSource source = DataSource.GetDataSource(session);
			source.DelegateUser(user, newAddress);		
		}

		public override void DeleteAddress(string user, string deleteAddress, HttpSessionState session)
		{	
			DataSource source = DataSource.GetDataSource(session);
			source.DeleteDelegate(user, deleteAddress);		
		}

		public override string ValidationExpression()
		{
			// either this is NT or Auth
			if(Authenticator.IsWindowsAuthentication(System.Web.HttpContext.Current.User.Identity))
			{
				return "[-a-zA-Z0-9_@!#$%&().]+\\\\[-a-zA-Z0-9_!#$%&().]+";
			}
			else
			{
				return "^(([^.\"<>(),;:\\\\][A-Za-z0-9-+.!#$%&'\\*/=?^_`{}|~]+[^.\"<>(),;:\\\\])|([A-Za-z0-9]+))@(\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*)$";
			}
		}

		public override string ValidationMessage()
		{
			// either this is NT or Auth
			if(Authenticator.IsWindowsAuthentication(System.Web.HttpContext.Current.User.Identity))
			{
				return "Please enter a valid user in the form: domain\\user";
			}
			else
			{
				return "Please enter a valid email address.";
			}

		}


    }

	public class AlternateAddressAction : AddressAction
	{
		public override string MessageText(string user )
		{
			return "Alternate email address:";
		}
		public override void AddAddress(string user, string newAddress, HttpSessionState session)
		{	
			DataSource source = DataSource.GetDataSource(session);
			// The confirmation link is the configured site URL plus "/confirm.aspx". With siteURL
			// unset it becomes just "/confirm.aspx".
			source.RequestAliasAssociation(user, newAddress, SiteName() + "/confirm.aspx");			
		}

		public override void DeleteAddress(string user, string deleteAddress, HttpSessionState session)
		{	
			DataSource source = DataSource.GetDataSource(session);
			source.DeleteAlias(user, deleteAddress);
		}

		public override string ValidationExpression()
		{
			return "^(([^.\"<>(),;:\\\\][A-Za-z0-9-+.!#$%&'\\*/=?^_`{}|~]+[^.\"<>(),;:\\\\])|([A-Za-z0-9]+))@(\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*)$";
		}

		public override string ValidationMessage()
		{
			return "Please enter a valid email address.";
		}

		public override bool RequiresEmailMessage()
		{
			return true;
		}
        private string SiteName()
		{
			// This retrieves the NameValueCollection associated with the location key in web.config.
            
			NameValueCollection appSettings = ConfigurationSettings.AppSettings;
			string siteURL = appSettings.Get("siteURL");
			// A missing or empty siteURL setting both give an empty string, so callers never
			// receive null.
			if(siteURL!=null && siteURL.Length!=0)
			return siteURL;
			else
			return "";
		}

    }

	public class NeverBlockAddressAction : AddressAction
	{
		public override string MessageText(string user )
		{
			return "Never block this address:";
		}
		public override void AddAddress(string user, string newAddress, HttpSessionState session)
		{	
			DataSource source = DataSource.GetDataSource(session);
			// For example, with Session["CurrentUser"] set to a delegater "alice@x" while user is
			// "bob@x", the address goes onto alice's whitelist.
			string currentUser = (string)session["CurrentUser"];
			if (currentUser == null)
				currentUser = user;
			source.AddAddressToWhiteList(currentUser, newAddress);		
		}

		public override void DeleteAddress(string user, string deleteAddress, HttpSessionState session)
		{	
			DataSource source = DataSource.GetDataSource(session);
			string currentUser = (string)session["CurrentUser"];
			if (currentUser == null)
				currentUser = user;
			source.DeleteAddressFromWhitelist(currentUser, deleteAddress);
		}

		public override string ValidationExpression()
		{
			// Unlike the base pattern, this one has an extra "*" alternative before the @, so a
			// whole domain can be entered. The "or domain" message refers to this.
			return "^(([^.\"<>(),;:\\\\][A-Za-z0-9-+.!#$%&'\\*/=?^_`{}|~]+[^.\"<>(),;:\\\\])|(\\*)|([A-Za-z0-9]+))@(\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*)$";
		}

		public override string ValidationMessage()
		{
			return "Please enter a valid email address or domain.";
		}
    }

	public class AlwaysBlockAddressAction : AddressAction
	{
		public override string MessageText(string user )
		{
			return "Always block this address:";
		}
		public override void AddAddress(string user, string newAddress, HttpSessionState session)
		{	
			DataSource source = DataSource.GetDataSource(session);
			// This resolves the target list the same way as the never-block action, preferring the
			// session's current user over the login name.
			string currentUser = (string)session["CurrentUser"];
			if (currentUser == null)
				currentUser = user;
			source.AddAddressToBlockedList(currentUser, newAddress);		
		}

		public override void DeleteAddress(string user, string deleteAddress, HttpSessionState session)
		{	
			DataSource source = DataSource.GetDataSource(session);
			string currentUser = (string)session["CurrentUser"];
			if (currentUser == null)
				currentUser = user;
			source.DeleteAddressFromBlockedList(currentUser, deleteAddress);
		}

		public override string ValidationExpression()
		{
			return "^(([^.\"<>(),;:\\\\][A-Za-z0-9-+.!#$%&'\\*/=?^_`{}|~]+[^.\"<>(),;:\\\\])|(\\*)|([A-Za-z0-9]+))@(\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*)$";
		}

		public override string ValidationMessage()
		{
			return "Please enter a valid email address or domain.";
		}

	}

	/// <summary>
	/// ChooseAction returns this for null or unknown codes. It keeps the base validation and makes
	/// add and delete no-ops, so a bad code changes no data.
	/// </summary>
	public class ErrorAddressAction : AddressAction
	{
		public override string MessageText(string user )
		{
			return "Error!";
		}
		public override void AddAddress(string user, string newAddress, HttpSessionState session)
		{	
		}

		public override void DeleteAddress(string user, string deleteAddress, HttpSessionState session)
		{	
		}
	}

}
