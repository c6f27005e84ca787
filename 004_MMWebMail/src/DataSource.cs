/*
 * Gives the web pages one object for the Array Manager back end: connection settings come from the
 * session, and each public call connects a SpamManager or QuarantineManager before delegating to
 * it. Spam calls cover login, passwords, aliases, allow and block lists, and delegates; quarantine
 * calls cover folders, message lists, bodies, release and delete. Results come back in two ways:
 * some methods return a bool and leave the service error text in LastErrorMessage, while others
 * throw an Exception carrying that text. Message lists are mapped into EmailData, then sorted,
 * HTML-encoded and paged for display.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Security.Cryptography;
using System.Security;
using System.Web.SessionState; 
using MMWebInterface;

namespace MMWebMail
{
	public class DataSource
	{
        /// <summary>
        /// Used whenever the session port is missing, not a number, or outside the 0 to 65535 range
        /// of a ushort.
        /// </summary>
        private const int DEFAULT_PORT = 19001;

        /// <summary>
        /// Both manager fields are replaced by a new object on every connect call, so no connection
        /// is reused between calls on the same instance.
        /// </summary>
        private SpamManager spamManager;
        private QuarantineManager quarantineManager;

        private string  arrayMgrServer;
        private ushort  arrayMgrPort;
        private string  arrayMgrUser;
        private string  arrayMgrDomain;
        private string  arrayMgrPassword;
        protected string m_LastErrorMessage;

        /// <summary>
        /// Copies the connection settings out of the session once; later session changes do not
        /// reach an existing instance. A missing key gives a null string.
        /// </summary>
        public DataSource(HttpSessionState session)
        {
            arrayMgrServer = (string)session["arrayMgrServer"];
            string      port = (string)session["arrayMgrPort"];
            
            // UInt16.Parse throws on null, on non-numeric text and on values above 65535 (for
            // example "70000"); every such case falls back to the default port.
            try
            {
                arrayMgrPort    = System.UInt16.Parse(port);
            }
            catch (System.Exception)
            {
            	arrayMgrPort    = DataSource.DEFAULT_PORT;
            }
            
            arrayMgrUser = (string)session["arrayMgrUser"];
            arrayMgrDomain = (string)session["arrayMgrDomain"];
            arrayMgrPassword = (string)session["arrayMgrPassword"];
        }
        
        /// <summary>
        /// Holds the service error text from the most recent call that stores it; methods that
        /// throw leave it unchanged.
        /// </summary>
        public string LastErrorMessage
        {
        	get { return m_LastErrorMessage; }
        }

		public void LogErrorMessage()
		{
        }

        /// ConnectSpamManager() tries to construct SpamManager object
        /// and connect to ArrayManager through the SpamManager object.
        /// If the construction or the connection is not successful,
        /// an exception is thrown.
       private void ConnectSpamManager() {
            // The new manager is assigned before Connect, so after a failure the field still holds
            // the unconnected object and the exception stops the calling method.
            spamManager = new SpamManager();

            if ( spamManager.Connect( arrayMgrServer, arrayMgrPort, arrayMgrUser, arrayMgrDomain, arrayMgrPassword ) ) {
                return;
            } else
                throw new System.Exception("Unable to connect to Array Manager");
        }


        private void ConnectQuarantineManager() {
            quarantineManager = new QuarantineManager();

            if ( quarantineManager.Connect( arrayMgrServer, arrayMgrPort, arrayMgrUser, arrayMgrDomain, arrayMgrPassword ) ) {
                return;
            } else
                throw new System.Exception("Unable to connect to Array Manager");
        }

        /// <summary>
        /// Connects to the quarantine side and passes the URL straight to RegisterSSM; that call's
        /// return value is not checked.
        /// </summary>
        public void RegisterWithArrayManager( string ssmURL )
        {
            ConnectQuarantineManager();

            quarantineManager.RegisterSSM( ssmURL );
        }

        /// GetFolders() returns the entire list of folders contained
        /// in ArrayManager
        public MailFolder[] GetFolders() {
                      
            ConnectQuarantineManager();
            
            // A null result from the service becomes an empty array, so callers can loop without a
            // null check.
            MailFolder[] mailFolders = quarantineManager.GetAllFolders();
            if (mailFolders == null)
                return new MailFolder[0];
            else
                return mailFolders;
        }

        public MailFolder[] GetPublishedFolders()
        {
            ConnectQuarantineManager();
            
            MailFolder[] mailFolders = quarantineManager.GetPublishedFolders();
            if (mailFolders == null)
                return new MailFolder[0];
            else
                return mailFolders;
        }

        //      Get instance of the DataSource class.
        public static DataSource GetDataSource( HttpSessionState session )
        {
            // Builds a new instance on every call; nothing is cached in the session.
            return new DataSource( session );
        } 

		public SpamAlias[] GetAlternateAddresses(string emailAddress)
		{
			ConnectSpamManager();

			SpamAlias[] spamAliases = null;
			
			// The aliases come back through the ref argument; a false result keeps the error text
			// and returns an empty array instead of throwing.
			System.Boolean result = spamManager.GetAliases(emailAddress, ref spamAliases);
			if (result == false)
			{
				m_LastErrorMessage = spamManager.ErrorMsg;
				LogErrorMessage();
				return new SpamAlias[0];
			}
			// Success with no aliases also gives an empty array, so an empty result alone does not
			// show whether the call failed.
			if (spamAliases == null)
				return new SpamAlias[0];
			
			return spamAliases;
		}

        public String[] ConstructAllFolders( String user ) {
            String[]    delegaters    = GetDelegaters( user );
            MailFolder[]    folders         = GetFolders();
            String[]        allFolders      = new String[ ( delegaters.Length + 1) * folders.Length ];
            
            return allFolders;
        }
		

		/// <summary>
		/// Loads every message in the folder, sorts the whole list, HTML-encodes subjects and
		/// returns one page; availablePageCount is set through the ref argument. The page index is
		/// clamped to the last page, so a request past the end returns the final page. pageSize
		/// must be above zero, since it is used as a divisor.
		/// </summary>
		public System.Collections.ArrayList GetMailDataPage( 
			string emailAddress,
			int folderID,
			int pageSize,
			int pageIndex,
			ref int availablePageCount,
			string sortField,
			bool ascending,
			System.Web.HttpServerUtility server)
		{
			EmailData[] dataPage = GetMailData(emailAddress, folderID);
			

			System.Collections.ArrayList allData = new System.Collections.ArrayList();
			allData.AddRange( dataPage );
			// Ceiling division: 25 messages with pageSize 10 gives 24 / 10 + 1 = 3. With no
			// messages, -1 / 10 is 0 in C# integer division, so the count is still 1 and page 0
			// comes back empty.
			availablePageCount = (allData.Count - 1) / pageSize + 1;
			pageIndex = Math.Min( pageIndex, availablePageCount - 1 );

			// Sorting runs before the subjects are encoded, so the order follows the raw subject
			// text.
			allData.Sort( new EmailComparer( sortField, ascending ) );
			

			foreach ( EmailData email in allData )
			{
				// Overwrites the subject field on the EmailData objects themselves, so the encoded
				// text stays on those objects after the call.
				email.subject = server.HtmlEncode( email.subject );
			}

			// With 25 messages, pageSize 10 and pageIndex 2, this takes GetRange(20, Min(10, 5)),
			// which is the last 5 messages.
			return allData.GetRange( 
				pageIndex * pageSize,
				Math.Min( pageSize, allData.Count - pageIndex * pageSize ) );
		}

		/// <summary>
		/// Compares EmailData items by a named column; for descending order it swaps the two
		/// arguments instead of negating the result.
		/// </summary>
		public class EmailComparer : System.Collections.IComparer
		{
			private string sortField;
			private bool ascending;

			public EmailComparer( string sortField, bool ascending )
			{
				this.sortField = sortField;
				this.ascending = ascending;
			}

			int System.Collections.IComparer.Compare(object x,object y)
			{
				// Swapping x and y reverses every comparison below, so one switch serves both
				// directions.
				EmailData email1 = ascending? (EmailData)x : (EmailData)y;
				EmailData email2 = ascending? (EmailData)y : (EmailData)x;

				switch ( sortField )
				{
					case "Attachment" :
						return email1.hasAttachments.CompareTo( email2.hasAttachments );
					case "From":
						// Sender, Recipient and Subject go through the properties, so the sort
						// uses the 35-character truncated addresses and "[no subject]" for blank
						// subjects.
						return email1.Sender.CompareTo( email2.Sender );
					case "To":
						return email1.Recipient.CompareTo( email2.Recipient );
					case "Date":
						// Date sorts on the timeArrived DateTime field, not on the TimeArrived
						// display string, so the order is by time and not by text.
						return email1.timeArrived.CompareTo( email2.timeArrived );
					case "Size":
						return email1.Size.CompareTo( email2.Size );
					case "Subject":
						return email1.Subject.CompareTo( email2.Subject );
					// An unknown or null sort field falls back to sorting by sender.
					default:
						return email1.Sender.CompareTo( email2.Sender );
				}

			}
		}

        //      Change from plain password to password hashes
        public bool CheckPasswordHash( string emailAddress, string password ) {
            ConnectSpamManager();
        
            // Returns the service's answer directly; the error text is stored only when
            // authentication fails.
            bool result = spamManager.AuthenticateUser( emailAddress, password );
            
            if (!result)
	            m_LastErrorMessage = spamManager.ErrorMsg;
            
            return result;
        }

        // Request for Alias Association
        public bool RequestAliasAssociation( string user, string aliasAddress, string verificationURL ) {
            ConnectSpamManager();

            bool result = spamManager.RequestAliasAssociation( user, aliasAddress, verificationURL );
            
            // The error text is copied after every call, successful or not, so LastErrorMessage is
            // replaced even on success.
            m_LastErrorMessage = spamManager.ErrorMsg;
            
            return result;
        }

        // Verify Alias Association
        public bool VerifyAliasAssociation( string user, string alias, string verificationCode ) {
            ConnectSpamManager();
        
            bool result = spamManager.VerifyAliasAssociation( user, alias, verificationCode );
            
            m_LastErrorMessage = spamManager.ErrorMsg;
            
            return result;
        }

        // Delete Alias
        public bool DeleteAlias( String user, String alias ) {
            ConnectSpamManager();
        
            bool result = spamManager.DeleteAlias( user, alias );
            
            m_LastErrorMessage = spamManager.ErrorMsg;
            
            return result;
        }

        // AddAddressToWhiteList(), AddAddressToBlockedList(),
        // GetWhiteList(), GetBlockedList(), DeleteAddressFromWhitelist(),
        // and DeleteAddressFromBlockedList() all provide a public
        // API for SpamManager.AddAliasToWhitelist(),
        // SpamManager.AddAliasToWhitelist(),
        // SpamManager.GetWhiteList(), SpamManager.GetBlockedList(),
        // SpamManager.DeleteAliasFromWhitelist, and
        // SpamManager.DeleteAddressFromBlockedList() respectively.
        public void AddAddressToWhiteList( string user, string address ) {
            ConnectSpamManager();
        
            // The same service method handles both lists; true here adds to the allow list, and
            // AddAddressToBlockedList passes false for the blocked list.
            if ( !spamManager.AddAliasToWhitelist( user, true, address ) )
                throw new System.Exception( spamManager.ErrorMsg );
        }

        public void AddAddressToBlockedList( string user, string address ) {
            ConnectSpamManager();
        
            if ( !spamManager.AddAliasToWhitelist( user, false, address ) )
                throw new System.Exception( spamManager.ErrorMsg );
        }

        public String[] GetWhiteList( string user ) {
            ConnectSpamManager();
            
            String[]    addresses = null;
            
            // A false result throws with the service text, while a null list on success becomes an
            // empty array.
            if ( !spamManager.GetWhiteList( user, ref addresses ) )
                throw new System.Exception( spamManager.ErrorMsg );
                
            if (addresses == null)
	            return new string[0];
            else
	            return addresses;
        }
       
        public void DeleteAddressFromWhitelist( string user, string address ) {
            ConnectSpamManager();
            
            if ( !spamManager.DeleteAliasFromWhitelist( user, address ) )
                throw new System.Exception( spamManager.ErrorMsg );
        }

        public void DeleteAddressFromBlockedList( string user, string address ) {
            ConnectSpamManager();
            
            if ( !spamManager.DeleteAddressFromBlockedList( user, address ) )
                throw new System.Exception( spamManager.ErrorMsg );
        }

        public String[] GetBlockedList( string user ) {
            ConnectSpamManager();
            
            String[]    addresses = null;
            
            if ( !spamManager.GetBlockedList( user, ref addresses ) )
                throw new System.Exception( spamManager.ErrorMsg );
            
            if (addresses == null)
                return new string[0];
            else
    	        return addresses;
        }

        // DelegateUser() specifies the ability for user 'delegate'
        // to view and delete user 'user's mail.
        public bool DelegateUser( string user, string delegatedUser ) {
            ConnectSpamManager();

			// Like the alias methods, this returns the bool and always copies the error text
			// instead of throwing.
			bool result = spamManager.DelegateUser( user, delegatedUser );
			m_LastErrorMessage = spamManager.ErrorMsg;
			
			return result;
        }

        public String[] GetDelegates( string user ) {
            ConnectSpamManager();
            
            String[]    delegates = null;
            if ( !spamManager.GetDelegates( user, ref delegates ) )
                throw new System.Exception( spamManager.ErrorMsg );
                
	        if (delegates == null)
    	        return new string[0];
    	    else
                return delegates;
        }

        public String[] GetDelegaters( string user) {
            ConnectSpamManager();

            String[]    delegaters = null;
            if ( !spamManager.GetDelegaters( user, ref delegaters ) )
                throw new System.Exception( spamManager.ErrorMsg );
                
	        if (delegaters == null)
    	        return new string[0];
    	    else
                return delegaters;
            
        }

        public bool DeleteDelegate( String user, String delegatedUser ) {
            ConnectSpamManager();

            // Failure throws, so this method can only return true; callers see a failure as an
            // exception.
            if ( !spamManager.DeleteDelegate( user, delegatedUser ) )
                throw new System.Exception( spamManager.ErrorMsg );
            
            return true;
        }

        // Truncate the text with "..." if the text is longer than 
        // truncateLength. This function does not expect truncateLength
        // to be less than 3. Otherwise, ArgumentOutOfRangeException will be thrown.

        internal static string Truncate(string text, int truncateLength)
        {
            // The result is never longer than truncateLength: a 50-character subject cut at 45
            // keeps 42 characters and adds "...", giving 45.
            if (text.Length > truncateLength)
                return text.Substring(0, truncateLength - 3) + "...";
            else
                return text;
        }
 
        /// <summary>
        /// Builds 1000 sample messages for the given address and folder without contacting the
        /// server, using the same field layout and size labels as GetMailData.
        /// </summary>
        public EmailData[] DummyMailData( string emailAddress, int folderID ) {
            EmailData[]    recentMail = new EmailData[1000];
            int                 mailCount = 1000;

            for (int i = 0; i < mailCount; i++) {
                recentMail[i]           = new EmailData();    

                recentMail[i].folderID          = folderID;
                recentMail[i].selected          = false;

                recentMail[i].timeArrived       = DateTime.Today;
                recentMail[i].timeLogged        = DateTime.Today;
                recentMail[i].serverID          = 0;
                recentMail[i].messageName       = "";
                recentMail[i].hasAttachments    = ( i % 3 == 0 );

                // Sizes run from 0 to 99900 bytes in steps of 100, so only the bytes and KB
                // branches below are reached.
                recentMail[i].size              = i * 100;
                recentMail[i].body              = "Sample message Sample message Sample message ";
                recentMail[i].edition           = "";
                recentMail[i].subject           = (i % 4 == 0 ) ? Truncate( "Sample subject", 45 ) : Truncate( "Sample subject Sample subject", 45 );
                recentMail[i].sender            = Truncate( emailAddress, 35 );
                recentMail[i].recipient         = Truncate( emailAddress, 35 );
                recentMail[i].blockNumber       = 0;

                // Integer division rounds down: 1500 bytes gives "1KB", and 2000000 bytes gives
                // 2000000 / 1048576 = 1, so "1MB".
                if (recentMail[i].size < 1024) //SizeInKB less than 1KB
                    recentMail[i].displaySize = recentMail[i].size.ToString() + "B";
                else if (recentMail[i].size < 1048576) //SizeInKB less than 1MB
                    recentMail[i].displaySize = (recentMail[i].size / 1024).ToString() + "KB";
                else
                    recentMail[i].displaySize = (recentMail[i].size / 1048576).ToString() + "MB";

            }

            return recentMail;
        }
        // GetMailData() returns an array of EmailData structure for each
        // email address and folderID specified
        public EmailData[] GetMailData( string emailAddress, int folderID ) {
            ConnectQuarantineManager();

            // Folder ID, address and the fixed value 500 are passed as given; a null result
            // becomes an empty array.
            Message[] messages = quarantineManager.GetMailsInFolder(
                folderID, emailAddress, 500 );

            if (messages == null)
                return new EmailData[0];

            EmailData[]     mailData = new EmailData[messages.Length];
            int             index = 0;

            foreach (Message message in messages) {
                mailData[index]                 = new EmailData();

                mailData[index].folderID        = message.FolderId;
                mailData[index].selected        = false;
                mailData[index].timeArrived     = message.TimeArrived;
                mailData[index].timeLogged      = message.TimeLogged;
                mailData[index].serverID        = message.ServerId;
                mailData[index].messageName     = message.MessageName;
                mailData[index].hasAttachments  = message.HasAttachments;
                mailData[index].size            = message.Size;
                // Only the body and subject are shortened here; sender and recipient are stored in
                // full and shortened when read through the EmailData properties.
                mailData[index].body            = Truncate( message.MessageBody, 147 );
                mailData[index].edition         = message.Edition;
                mailData[index].subject         = Truncate( message.Subject, 45 );
                mailData[index].sender          = message.Sender;
                mailData[index].recipient       = message.Recipient;
                mailData[index].blockNumber     = message.BlockNumber;

                if (message.Size < 1024) //SizeInKB less than 1KB
                    mailData[index].displaySize = message.Size.ToString() + "B";
                else if (message.Size < 1048576) //SizeInKB less than 1MB
                    mailData[index].displaySize = (message.Size / 1024).ToString() + "KB";
                else
                    mailData[index].displaySize = (message.Size / 1048576).ToString() + "MB";

                index++;
            }

            return mailData;
        }


        /// <summary>
        /// Rebuilds the message key from the EmailData fields that GetMailData filled in (name,
        /// edition, server, folder, block number, logged time, recipient), so the item must come
        /// from that method or carry the same values.
        /// </summary>
        public String GetMessageBody( EmailData emailmessage ) {
            ConnectQuarantineManager();
            MessageProps    messageProps = new MessageProps();
            MessageDetails  messageDetail = new MessageDetails();
            
			messageProps.MessageName	= emailmessage.messageName;
			messageProps.Edition		= emailmessage.edition;
			messageProps.ServerID		= emailmessage.serverID;
			messageProps.FolderID		= emailmessage.folderID;
			messageProps.BlockNumber	= emailmessage.blockNumber;
			messageProps.TimeLogged		= emailmessage.timeLogged;
			messageProps.Recipient		= emailmessage.recipient;
            
            // Failure throws with the service error text, and the body is returned only after a
            // successful fetch.
            if ( !quarantineManager.GetMessageDetail(messageProps, messageDetail) )
                throw new System.Exception("Unable to retrieve message - " + quarantineManager.ErrorMsg);
            
            return messageDetail.Body;
        }
		
		public void DeleteMessages( string deletedBy, System.Collections.ArrayList messages )
		{
			ConnectQuarantineManager();

			
			// Every item in the list must be an EmailData, or the cast throws InvalidCastException
			// before anything is deleted.
			MessageProps[] deletedMessages = new MessageProps[messages.Count];
			
			for ( int i = 0; i < deletedMessages.Length; i++ )
			{
				deletedMessages[i]				= new MessageProps();
				deletedMessages[i].MessageName	= ((EmailData)messages[i]).messageName;
				deletedMessages[i].Edition		= ((EmailData)messages[i]).edition;
				deletedMessages[i].ServerID	    = ((EmailData)messages[i]).serverID;
				deletedMessages[i].FolderID		= ((EmailData)messages[i]).folderID;
				deletedMessages[i].BlockNumber	= ((EmailData)messages[i]).blockNumber;
				deletedMessages[i].TimeLogged	= ((EmailData)messages[i]).timeLogged;
				deletedMessages[i].Recipient	= ((EmailData)messages[i]).recipient;
			}

			// All messages go to the service in one call, so there is one success or failure for
			// the whole set.
			if (!quarantineManager.DeleteMessage(deletedBy, deletedMessages, 
				DelMessageFlag.dmfDelete, MessageDeletedValue.delSSM))
				throw new System.Exception("Could not delete message: " + quarantineManager.ErrorMsg);
		}

		public void ReleaseMessages( string releasedBy, System.Collections.ArrayList messages )
		{
			ConnectQuarantineManager();
            
            ProccessMessageFlags messageFlags = ProccessMessageFlags.pmOutput | ProccessMessageFlags.pmDelete;
			// One array holding one MessageProps is reused for every message, and each message is
			// passed through in its own call.
			MessageProps[] passedMessages = new MessageProps[1];
			passedMessages[0] = new MessageProps();

			for ( int i = 0; i < messages.Count; i++ )
			{
				passedMessages[0].MessageName	= ((EmailData)messages[i]).messageName;
				passedMessages[0].Edition	    = ((EmailData)messages[i]).edition;
				passedMessages[0].ServerID	    = ((EmailData)messages[i]).serverID;
				passedMessages[0].FolderID	    = ((EmailData)messages[i]).folderID;
				passedMessages[0].BlockNumber   = ((EmailData)messages[i]).blockNumber;
				passedMessages[0].TimeLogged	= ((EmailData)messages[i]).timeLogged;
				passedMessages[0].Recipient	    = ((EmailData)messages[i]).recipient;

				// An exception stops the loop, so messages earlier in the list stay released and
				// later ones are not tried.
				if (!quarantineManager.PassThroughMessage(releasedBy, passedMessages, (int) messageFlags ))
					throw new System.Exception("Could not pass through message: " + quarantineManager.ErrorMsg);

			}
		}

        /// <summary>
        /// Same single-message release as ReleaseMessages, but the key arrives as strings, such as
        /// page query values, and is parsed here.
        /// </summary>
        public void ReleaseMessage( string releasedBy, 
            string messageName, 
            string edition, 
            string serverID, 
            string folderID, 
            string blockNumber, 
            string timeLogged, 
            string recipient )
        {
            ConnectQuarantineManager();
            
            ProccessMessageFlags messageFlags = ProccessMessageFlags.pmOutput | ProccessMessageFlags.pmDelete;
            MessageProps[] passedMessages = new MessageProps[1];
            passedMessages[0] = new MessageProps();
            
            passedMessages[0].MessageName   = messageName;
            passedMessages[0].Edition       = edition;
            // Int32.Parse and Int64.Parse throw FormatException or OverflowException on bad input,
            // and that exception reaches the caller before any service call.
            passedMessages[0].ServerID      = Int32.Parse( serverID );
            passedMessages[0].FolderID      = Int32.Parse( folderID );
            passedMessages[0].BlockNumber   = Int64.Parse( blockNumber );
            // The text must match the pattern exactly, for example "03/15/2006 14:05:09"; a parsed
            // value has an unspecified Kind, which ToLocalTime treats as UTC.
            passedMessages[0].TimeLogged    = DateTime.ParseExact( 
                timeLogged, 
                "MM/dd/yyyy HH:mm:ss", 
                new DateTimeFormatInfo()).ToLocalTime(); 
                //Convert the universal time displayed in the 
                // message lists into current time zone time
            passedMessages[0].Recipient     = recipient;

            if (!quarantineManager.PassThroughMessage(releasedBy, passedMessages, (int) messageFlags ))
                throw new System.Exception("Could not pass through message: " + quarantineManager.ErrorMsg);

        }
		
		public void ChangePassword( string user, string oldPassword, string newPassword )
		{
			ConnectSpamManager();
			
			// Each of these account calls throws with its own prefix and the service text when the
			// service returns false, and returns nothing on success.
			if ( !spamManager.ChangePassword( user, oldPassword, newPassword ) )
				throw new System.Exception("Change Password failed: " + spamManager.ErrorMsg);
		}

		public void NotifyNTLMLogon( string user )
		{
			ConnectSpamManager();
			
			if ( !spamManager.CheckNTLMUser(user) )
				throw new System.Exception("A problem occurred during authentication: " + spamManager.ErrorMsg);
		}
		
		public void SendNewPassword( string userEmail )
		{
			ConnectSpamManager();
			
			if ( !spamManager.CreateUserAndEmailPassword( userEmail ) )
				throw new System.Exception("Sending new password failed: " + spamManager.ErrorMsg);
		}
    }
}
