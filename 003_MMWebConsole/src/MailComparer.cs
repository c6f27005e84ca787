/*
 * Orders MMWebInterface.Message objects by the column named in SortExpression, with SortAscending
 * choosing the direction.
 */
using System;
using System.Collections;

namespace MMWebConsole
{
	/// <summary>
	/// Summary description for MailComparer.
	/// </summary>
	public class MailComparer : IComparer
	{
		public string SortExpression;
		public bool SortAscending;

		public MailComparer( string sortExpression, bool sortAscending )
		{
			this.SortExpression = sortExpression;
			this.SortAscending = sortAscending;
		}

		public int Compare(Object x, Object y) 
		{
			MMWebInterface.Message msgX = (MMWebInterface.Message) x;
			MMWebInterface.Message msgY = (MMWebInterface.Message) y;
			int retval = 0;
			// Column names must match exactly, letter case included; any other value throws
			// ApplicationException on the first comparison.
			switch( SortExpression )
			{
				case "Date/Time":
					retval = msgX.TimeArrived.CompareTo( msgY.TimeArrived );
					break;
				case "Size":
					retval = msgX.Size.CompareTo( msgY.Size );
					break;
				case "Subject":
					// Text columns use string.CompareTo, which compares by the current culture.
					retval = msgX.Subject.CompareTo( msgY.Subject );
					break;
				case "Attachments":
					// For bool, false sorts before true, so messages without attachments come
					// first when ascending.
					retval = msgX.HasAttachments.CompareTo( msgY.HasAttachments );
					break;
				case "Sender":
					retval = msgX.Sender.CompareTo( msgY.Sender );
					break;
				case "Recipients":
					retval = msgX.Recipient.CompareTo( msgY.Recipient );
					break;
				case "Description":
					retval = msgX.Description.CompareTo( msgY.Description );
					break;
				case "Classification":
					retval = msgX.ClassificationName.CompareTo( msgY.ClassificationName );
					break;
				case "MsgName":
					retval = msgX.MessageName.CompareTo( msgY.MessageName);
					break;
				case "Folder":
					retval = msgX.FolderName.CompareTo( msgY.FolderName );
					break;
				default:
					throw new ApplicationException( "Unexpected SortExpression: " + SortExpression );
			}

			// Descending order negates the result: sizes 100 and 200 give a negative value when
			// ascending and a positive one when descending.
			if( !SortAscending ) { return -retval; }
			return retval;
		}

	}
}
