/*
 * Holds one quarantined message as stored by DataSource: public fields carry the raw values used
 * to rebuild the server's message key, and read-only properties give display forms for data
 * binding and sorting. Sender and recipient are shortened only when read, blank subjects are
 * replaced, and the arrival time is shown as a short date and time. The class is Serializable, so
 * instances can be stored by serializing them.
 */
using System;

namespace MMWebMail
{
	[Serializable]
	public class EmailData
	{

		public string Sender
		{
			// Shortened to 35 characters on every read while the field keeps the full address; a
			// null sender makes Truncate throw.
			get { return DataSource.Truncate( sender, 35 ); }
		}

		public string Recipient
		{
			get { return DataSource.Truncate( recipient, 35 ); }
		}

		public string Subject
		{
			// A subject of only whitespace counts as empty and shows "[no subject]".
			get { return subject.Trim() != "" ? subject : "[no subject]"; }
		}

		public string TimeArrived
		{
			// Formatting uses the current culture, so this text is for display only; sorting uses
			// the timeArrived field.
			get { return timeArrived.ToShortDateString() + " " + timeArrived.ToShortTimeString(); }
		}

		public DateTime TimeLogged
		{
			get { return timeLogged; }
		}

		public int Size
		{
			get { return size; }
		}

		public string DisplaySize
		{
			get { return displaySize; }
		}

		public bool Selected
		{
			get { return selected; }
			set { selected = value; }
		}

		public bool HasAttachments
		{
			get { return hasAttachments; }
		}

		public string Body
		{
			get { return body; }
		}

		public long BlockNumber
		{
			get { return blockNumber; }
		}
		/// <summary>
		/// These public fields are set directly by DataSource and read back to build the message
		/// key for fetching the body, deleting and releasing.
		/// </summary>
		public bool selected;

		public string fileID;		//ulong
		public int serverID; 		//UShort
		public string sender;		
		public string subject;		
		public System.DateTime timeArrived;		
		public System.DateTime timeLogged;		
		public int size;		//ulong
		public string displaySize;		
		public string body;	
		public string edition;	
		public string recipient;		
		public int folderID;	//ulong
		public string messageName;		
		public bool hasAttachments;		
		public long blockNumber;	//ulong
	}
}
