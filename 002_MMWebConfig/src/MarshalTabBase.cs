/*
 * Provides a shared base for configuration tab pages: derived tabs override OnEnter and
 * SaveSettings and call the protected validators on their text boxes before saving. Each validator
 * returns true only when the text passes, and clears or sets a message on the shared error
 * provider. On failure it also moves focus back to the box. The main form registers a callback
 * through SetHandler, and SetModified stores the modified flag and then runs that callback if one
 * is set. Validation messages appear only after InitializeError has created the provider.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using MMWebLibrary;

namespace MMWebConfig
{
	public class MarshalTabBase : System.Windows.Forms.TabPage
	{
		#region Common Variables
		public static string CONFIG_CAPTION = "BrimeMex Web Components Configuration";

		// Common items
		protected System.Windows.Forms.ErrorProvider controlError = null;

		// Common state
		public bool m_isInitialized = false;
		public bool m_isModified = false;
		
		// Interface to Main Form
		private Delegate_UpdateApply CallMainForm = null;
		#endregion

		#region Class functions (common)
		public MarshalTabBase() {}

		/// <summary>
		/// MarshalTabBase::InitializeError
		/// This function initializes the default error provider
		/// </summary>
		protected void InitializeError()
		{
			// Handle common error provider items
			controlError = new ErrorProvider();
			controlError.BlinkRate = 1000;
			controlError.BlinkStyle = ErrorBlinkStyle.NeverBlink;
		}


		/// <summary>
		/// The base versions of OnEnter and SaveSettings do nothing and return false; derived tabs
		/// override them.
		/// </summary>
		public virtual bool OnEnter()
		{
			return false;
		}


		public virtual bool SaveSettings(bool showMsgBox)
		{
			return false;
		}


		public void SetHandler( Delegate_UpdateApply formFunctn )
		{
			CallMainForm = formFunctn;
		}


		/// <summary>
		/// The flag is assigned before the callback runs, so the callback reads the new value.
		/// </summary>
		protected void SetModified( bool setValue )
		{
			m_isModified = setValue;
			if (CallMainForm != null) 
			{
				CallMainForm();
			}	
		}
		#endregion

		#region Control validation routines
		/// <summary>
		/// Accepts whole numbers from 1 to 9999 inclusive.
		/// </summary>
		protected bool ValidateMailsPerPage( TextBox validateControl )
		{
			bool isValid = false;
			int newValue = 0;

			// When parsing throws, newValue stays 0, so the range check below always fails and
			// replaces the catch block's message. For example, "abc" throws FormatException and
			// ends with the 1–9999 message, "42" passes, and "10000" fails on range.
			try 
			{
				newValue = Convert.ToInt32( validateControl.Text );
			}
			catch (ArgumentNullException)		
			{
				if (controlError != null)
					controlError.SetError(validateControl, "Cannot be empty");
				validateControl.Focus();
			}
			catch (FormatException)
			{
				if (controlError != null)
					controlError.SetError(validateControl, "Can only be a number");
				validateControl.Focus();
			} 
			catch (OverflowException)
			{
				if (controlError != null)
					controlError.SetError(validateControl, "Can only be a number");
				validateControl.Focus();
			} 

			if ((newValue > 0) && (newValue <= 9999))
			{
				if (controlError != null)
					controlError.SetError(validateControl, "");
				isValid = true;  	
			}
			else 
			{
				if (controlError != null)
					controlError.SetError(validateControl, "Can only be a number between 1 and 9999");			
				validateControl.Focus();
			}

			return isValid;
		}


		/// <summary>
		/// Checks only the length, so a box holding just spaces passes.
		/// </summary>
		protected bool ValidateNotEmpty( TextBox validateControl )
		{
			bool isValid = false;
			if ( validateControl.Text.Length == 0 )
			{
				if (controlError != null) 
					controlError.SetError( validateControl, "Cannot be empty" );
				validateControl.Focus();				
			}
			else
			{
				if (controlError != null) 
					controlError.SetError( validateControl, "" );
				isValid = true;
			}
			return isValid;
		}


		/// <summary>
		/// Accepts 1 to 65535. A failed parse leaves portValue at 0, which the range check rejects.
		/// For example, "3000000000" overflows, stays 0 and is rejected, and "65536" parses but
		/// fails on range.
		/// </summary>
		protected bool ValidatePort( TextBox validateControl )
		{
			bool isValid = false;
			int portValue = 0;

			try 
			{
				portValue = Convert.ToInt32( validateControl.Text );
			}
			catch (ArgumentNullException)		
			{
				if (controlError != null) 
					controlError.SetError( validateControl, "Cannot be empty" );
				validateControl.Focus();
			}
			catch (FormatException)
			{
				if (controlError != null) 
					controlError.SetError( validateControl, "Can only be a number between 1-65535" );
				validateControl.Focus();
			} 
			catch (OverflowException)
			{
				if (controlError != null) 
					controlError.SetError( validateControl, "Can only be a number between 1-65535" );
				validateControl.Focus();
			} 

			if ((portValue > 0) && (portValue < 65536))
			{
				if (controlError != null) 
					controlError.SetError( validateControl, "" );
				isValid = true;  	
			}
			else 
			{
				if (controlError != null) 
					controlError.SetError( validateControl, "Can only be a number between 1-65535" );
				validateControl.Focus();
			}

			return isValid;
		}


		/// <summary>
		/// Checks in order: empty, then longer than 255 characters, then characters outside the
		/// allowed set. Only the first failing check reports.
		/// </summary>
		protected bool ValidateServer( TextBox validateControl ) 
		{
			bool isValid = false;

			if ( validateControl.Text.Length == 0 )
			{
				if (controlError != null) 
					controlError.SetError(validateControl, "Cannot be empty" );
				validateControl.Focus();					
			}
			else if ( validateControl.Text.Length > 255 )
			{
				if (controlError != null) 
					controlError.SetError(validateControl, "Max 255 characters" );
				validateControl.Focus();					
			}
			else
			{	
				// Matches any character other than a hyphen, a digit, an ASCII letter or a dot, so
				// "a-b.c" passes while "a_b" or "a b" fails.
				System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex ("[^-0-9a-zA-Z.]");
				if( re.IsMatch(validateControl.Text,0) == true ) 
				{
					if (controlError != null) 
						controlError.SetError (validateControl, "Contains illegal characters");
					// Only the illegal-character case selects the whole text, so the user can
					// retype it at once.
					validateControl.SelectAll();
					validateControl.Focus();	
				}
				else
				{
					if (controlError != null) 
						controlError.SetError (validateControl, "");
					isValid = true;  
				}
			}
			return isValid;
		}


		/// <summary>
		/// Uses the same 1–255 length limits as ValidateServer, but only a small set of characters
		/// is forbidden.
		/// </summary>
		protected bool ValidateURL( TextBox validateControl ) 
		{
			bool isValid = false;

			if ( validateControl.Text.Length == 0 )
			{
				if (controlError != null) 
					controlError.SetError(validateControl, "Cannot be empty" );
				validateControl.Focus();					
			}
			else if ( validateControl.Text.Length > 255 )
			{
				if (controlError != null) 
					controlError.SetError(validateControl, "Max 255 characters" );
				validateControl.Focus();					
			}
			else
			{	
				// Rejects text containing any of &, +, @ or %. All other characters, spaces
				// included, are allowed.
				System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex ("[&+@%]");
				if( re.IsMatch(validateControl.Text,0) == true ) 
				{
					if (controlError != null) 
						controlError.SetError (validateControl, "Contains illegal characters");
					validateControl.SelectAll();
					validateControl.Focus();	
				}
				else
				{
					if (controlError != null) 
						controlError.SetError (validateControl, "");
					isValid = true;  
				}
			}
			return isValid;
		}


		/// <summary>
		/// Allows at most 20 characters, a tighter limit than the 255 used for servers and URLs.
		/// </summary>
		protected bool ValidateUser( TextBox validateControl ) 
		{
			bool isValid = false;

			if ( validateControl.Text.Length == 0 )
			{
				if (controlError != null) 
					controlError.SetError(validateControl, "Cannot be empty" );
				validateControl.Focus();					
			}
			else if ( validateControl.Text.Length > 20 )
			{
				if (controlError != null) 
					controlError.SetError(validateControl, "Max 20 characters" );
				validateControl.Focus();					
			}
			else
			{				
				// The character class rejects [ ] \ / " | : @ < > + = ; , ? and *. For example,
				// "a;b" fails while "a.b" passes.
				System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex ("[[\\]\\\\/\"|:@<>+=;,?*]");
				if( re.IsMatch(validateControl.Text,0) == true ) 
				{
					if (controlError != null) 
						controlError.SetError (validateControl, "Contains illegal characters");
					validateControl.SelectAll();
					validateControl.Focus();	
				}
				else
				{
					if (controlError != null) 
						controlError.SetError (validateControl, "");
					isValid = true;  
				}
			}
			return isValid;
		}
		#endregion

	}
}
