using System;

namespace MMWebInterface
{
	/// <summary>
	/// Position of a listed message: the time it was logged, then its block number. The console keeps
	/// the first and last keys of a page to fetch the next or previous one.
	/// </summary>
	public struct MessageKey
	{
		public DateTime m_timeLogged;
		public long m_blockNumber;

		public MessageKey(DateTime timeLogged, long blockNumber)
		{
			m_timeLogged = timeLogged;
			m_blockNumber = blockNumber;
		}

		public static bool operator <(MessageKey a, MessageKey b)
		{
			return a.m_timeLogged < b.m_timeLogged || (a.m_timeLogged == b.m_timeLogged && a.m_blockNumber < b.m_blockNumber);
		}

		public static bool operator >(MessageKey a, MessageKey b)
		{
			return b < a;
		}
	}

	///<summary>
	///Folder types the console tests besides MMConsoleFolderType (same numbering: a parked folder is
	///ftParking)
	///</summary>
	public enum MMFolderType
	{
		MMFT_AnnouncementsFolder	= 6,
		IQUEUE_PARKED				= 2
	}

	///<summary>
	///Flags OR-ed into the flags of QuarantineManager.PassThroughMessage (the bits of
	///ProccessMessageFlags)
	///</summary>
	public enum MMReleaseFlags
	{
		iqmPassThrough		= 16,
		iqmRelease			= 8,
		iqmImageOnly		= 4,
		iqmAddFingerprint	= 2,
		iqmDelete			= 1,
		iqmNone				= 0
	}

	///<summary>
	///What the console's release options do with a message (its processAction values)
	///</summary>
	public enum MMActionBehaviors
	{
		QUEUE_PASSTHROUGH	= 2,
		QUEUE_DELETE		= 1,
		QUEUE_RELEASE		= 0
	}
}
