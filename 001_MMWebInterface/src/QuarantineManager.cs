using System;
using System.Runtime.InteropServices;
using LantaLia.RPCClient;
using LantaLia.MailMarshal.DataAccess;

namespace MMWebInterface
{
	public partial class MailDayFolder
	{
		public static unsafe implicit operator MailDayFolder(DayFolderItem* pCopyFrom)
		{
			MailDayFolder folder = new MailDayFolder();
			folder.m_startTime = DateTimeUtils.TimetToDateTime(pCopyFrom->m_startTime);
			folder.m_endTime = DateTimeUtils.TimetToDateTime(pCopyFrom->m_endTime);
			folder.m_numFiles = pCopyFrom->m_numFiles;
			return folder;
		}
	}

	public partial class QuarantineManager
	{
		///<summary>
		///Every quarantine folder, with the rights the server reports for the connected account;
		///null on failure (see ErrorMsg)
		///</summary>
		public unsafe MailFolder[] GetAllFolders()
		{
			RuleFolderItem* items;
			uint count;
			if( !m_pQM->GetAllFolders( &items, &count, m_pErrorString ) )
				return null;
			return MakeFolders( items, count );
		}

		///<summary>
		///The folders published to end users on the quarantine site
		///</summary>
		public unsafe MailFolder[] GetPublishedFolders()
		{
			RuleFolderItem* items;
			uint count;
			if( !m_pQM->GetPublishedFolders( &items, &count, m_pErrorString ) )
				return null;
			return MakeFolders( items, count );
		}

		private unsafe MailFolder[] MakeFolders( RuleFolderItem* items, uint count )
		{
			MailFolder[] folders = new MailFolder[count];
			for( uint i = 0; i < count; i++ )
			{
				folders[i] = &items[i];
				folders[i].SetRights( (ushort)items[i].m_rights );
			}
			return folders;
		}

		///<summary>
		///The days of the last 'days' days that hold messages in the folder, oldest first
		///</summary>
		public unsafe MailDayFolder[] GetFolderDayInfo( int folderId, int days )
		{
			DayFolderItem* items;
			uint count;
			if( !m_pQM->GetFolderDayInfo( folderId, days, &items, &count, m_pErrorString ) )
				return null;
			MailDayFolder[] dayFolders = new MailDayFolder[count];
			for( uint i = 0; i < count; i++ )
				dayFolders[i] = &items[i];
			return dayFolders;
		}

		///<summary>
		///One page of the folder's messages logged between startTime and endTime (UTC), newest first.
		///A blockNo of 0 starts at the newest message; otherwise the page goes on from that key,
		///backwards or (forwards) towards newer messages. When there are more, hasMore is 1 and one
		///message more than pageSize is returned.
		///</summary>
		public unsafe Message[] GetFiles( int folderId, string authInfo, DateTime startTime, DateTime endTime, int pageSize, long blockNo, bool forwards, ref IntPtr hasMore )
		{
			MessageInfo* items;
			uint count;
			int more = 0;
			if( !m_pQM->GetFiles( folderId, authInfo, ToTimet( startTime ), ToTimet( endTime ), pageSize, blockNo, forwards ? 1 : 0, &more, &items, &count, m_pErrorString ) )
				return null;
			hasMore = new IntPtr( more );
			return MakeMessages( items, count );
		}

		///<summary>
		///The folder's messages to one recipient, newest first, at most max of them
		///</summary>
		public unsafe Message[] GetMailsInFolder( int folderId, string user, int max )
		{
			MessageInfo* items;
			uint count;
			if( !m_pQM->GetMailsInFolder( folderId, user, max, &items, &count, m_pErrorString ) )
				return null;
			return MakeMessages( items, count );
		}

		private unsafe Message[] MakeMessages( MessageInfo* items, uint count )
		{
			Message[] messages = new Message[count];
			for( uint i = 0; i < count; i++ )
				messages[i] = &items[i];
			return messages;
		}

		///<summary>
		///Reads the message's details and opens it for GetMessageComponent through context
		///</summary>
		public unsafe bool OpenMessageDetail( MessageProps msgProps, MessageDetails details, MessageDetailsContext context )
		{
			MessageKeyItem key = new MessageKeyItem();
			MessageProps.op_ProcessMessageKey( msgProps, (IntPtr)(&key) );
			global::MessageDetails native = new global::MessageDetails();
			if( !m_pQM->OpenMessageDetail( &key, &native, context.ContextPtr, m_pErrorString ) )
				return false;
			MessageDetails.op_Assign( details, &native );
			return true;
		}

		public unsafe bool GetMessageDetail( MessageProps msgProps, MessageDetails details )
		{
			MessageKeyItem key = new MessageKeyItem();
			MessageProps.op_ProcessMessageKey( msgProps, (IntPtr)(&key) );
			global::MessageDetails native = new global::MessageDetails();
			if( !m_pQM->GetMessageDetail( &key, &native, m_pErrorString ) )
				return false;
			MessageDetails.op_Assign( details, &native );
			return true;
		}

		///<summary>
		///Reads up to requested bytes (no more than data holds) from offset of a component of the open
		///message into data; the path "LOG" reads the message's log
		///</summary>
		public unsafe bool GetMessageComponent( MessageDetailsContext context, string path, uint offset, uint requested, MessageComponentData data )
		{
			return m_pQM->GetMessageComponent( context.Context, path, offset, Math.Min( requested, data.SizeMax ), data.DataPtr(), data.SizeUsedPtr(), m_pErrorString );
		}

		public unsafe void CloseMessageDetail( MessageDetailsContext context )
		{
			m_pQM->CloseMessageDetail( context.Context );
			context.Context = null;
		}

		///<summary>
		///A safe HTML rendering of source, read as the given type of data; null on failure
		///</summary>
		public unsafe string MakeSafeHTML( MailDataType type, string source )
		{
			ATL.CStringW result = new ATL.CStringW();
			result.Construct();
			if( !m_pQM->MakeSafeHTML( (int)type, source, &result, m_pErrorString ) )
				return null;
			return new string( result.GetString() );
		}

		///<summary>
		///One page of the messages matching the search, paged like GetFiles from the search's block
		///number (StartTime / EndTime bound the time logged)
		///</summary>
		public unsafe Message[] FindMessage( MessageSearchParams searchParams, int pageSize, ref IntPtr hasMore )
		{
			SearchParams* search = searchParams;
			if( searchParams.StartTime != DateTime.MinValue )
				search->m_startTime = (int)ToTimet( searchParams.StartTime );
			if( searchParams.EndTime != DateTime.MinValue )
				search->m_endTime = (int)ToTimet( searchParams.EndTime );
			MessageInfo* items;
			uint count;
			int more = 0;
			bool found = m_pQM->FindMessage( search, pageSize, &more, &items, &count, m_pErrorString );
			FreeSearchParams( search );
			Marshal.FreeHGlobal( (IntPtr)search );
			if( !found )
				return null;
			hasMore = new IntPtr( more );
			return MakeMessages( items, count );
		}

		public unsafe MMClassification[] GetClassifications()
		{
			ClassificationInfo* items;
			uint count;
			if( !m_pQM->GetClassifications( &items, &count, m_pErrorString ) )
				return null;
			MMClassification[] classifications = new MMClassification[count];
			for( uint i = 0; i < count; i++ )
				classifications[i] = &items[i];
			return classifications;
		}

		///<summary>
		///Moves the messages to the recycle bin, restores them from it, or deletes them (deletedValue
		///records who deleted them)
		///</summary>
		public unsafe bool DeleteMessage( string deletedBy, MessageProps[] messages, DelMessageFlag flag, MessageDeletedValue deletedValue )
		{
			bp keys = new bp();
			MakeMessagePropsArray( &keys, messages );
			return m_pQM->DeleteMessage( deletedBy, &keys, (int)flag, (int)deletedValue, m_pErrorString );
		}

		///<summary>
		///Releases or passes the messages through as flags (ProccessMessageFlags bits) say
		///</summary>
		public unsafe bool PassThroughMessage( string releasedBy, MessageProps[] messages, int flags )
		{
			bp keys = new bp();
			MakeMessagePropsArray( &keys, messages );
			return m_pQM->PassThroughMessage( releasedBy, &keys, flags, m_pErrorString );
		}

		///<summary>
		///Sends a copy of each message to the recipients (separated by ';'), deleting it afterwards if asked
		///</summary>
		public unsafe bool ForwardMessage( MessageProps[] messages, bool deleteAfter, string recipients )
		{
			bp keys = new bp();
			MakeMessagePropsArray( &keys, messages );
			return m_pQM->ForwardMessage( &keys, deleteAfter ? 1 : 0, recipients, m_pErrorString );
		}

		public unsafe bool EmptyRecycleBin()
		{
			return m_pQM->EmptyRecycleBin( m_pErrorString );
		}

		///<summary>
		///Registers the quarantine site's URL with the Array Manager
		///</summary>
		public unsafe bool RegisterSSM( string url )
		{
			return m_pQM->RegisterSSM( url, m_pErrorString );
		}
	}
}
