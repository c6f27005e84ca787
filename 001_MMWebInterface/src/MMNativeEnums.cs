using System;

namespace MMWebInterface
{
	#region Enums
	///<summary>
	///MMWellKnownFolderId folder identifiers
	///</summary>
	public enum MMWellKnownFolderId
	{
		/// <summary>
		/// The well-known folder ids take the low range, and fidMaxWellKnownId marks the upper
		/// bound of that reserved range.
		/// </summary>
		fidMaxWellKnownId			= 999,
		fidDeadLetterMalformedMime	= 8,
		fidDeadLetterUndetermined	= 7,
		fidDeadLetterEncryption		= 6,
		fidDeadLetterRouting		= 5,
		fidDeadLetterUnpacking		= 4,
		fidDeadLetter				= 3,
		fidTrash					= 2,
		fidRoot						= 1,
		fidNone						= 0
	}

	///<summary>
	///MMConsoleFolderType
	///Used by Quarantine manager
	///</summary>
	public enum MMConsoleFolderType
	{
		ftArchive		= 5,
		ftContainer		= 4,
		ftTrash			= 3,
		ftParking		= 2,
		ftStandard		= 1,
		ftNone			= 0
	}

	///<summary>
	///Used by QuarantineManager method DeleteMessage
	///</summary>
	public enum DelMessageFlag
	{
		dmfRestore		= 2,
		dmfTrash		= 1,
		dmfDelete		= 0
	}

	///<summary>
	///Used by QuarantineManager method ProcessMessage
	///</summary>
	public enum ProccessMessageFlags
	{
		/// <summary>
		/// Several names share the same value: pmSkipRules and pmOutput are both 8, and
		/// pmContinueRules and pmContinue are both 16. Because of this, converting either value to
		/// a name can return either member.
		/// </summary>
		pmSkipRules				= 8,
		pmReprocessRules		= 0,
		pmContinueRules			= 16,
		pmContinue				= 16,
		pmOutput				= 8,
		pmFingerprint_Img		= 4,
		pmFingerprint			= 2,
		pmDelete				= 1
	}

	///<summary>
	///Used by Quarantine manager method MakeSearchParams 
	///Indicates via the switch parameter which search options are enabled/valid in
	///the Quarantine Search Params structure created
	///</summary>
	public enum ActionType
	{
		atForwardTo				= 6,
		atCopyOrMove			= 5,
		atDeleted				= 4,
		atQuarantineProcess		= 3,
		atClassification		= 2,
		atQuarantine			= 1,
		atDelivery				= 0
	}

	///<summary>
	///Used by Quarantine manager property MsgDeletedValue
	///</summary>
	public enum MessageDeletedValue
	{
		delUnparked				= 4,
		delSSM					= 3,
		delTrash				= 2,
		delConsole				= 1,
		delNormal				= 0
	}

	/// <summary>
	/// The values are single bits that can be combined with OR, and srFullAccess sets the low 15
	/// bits. This enum has no Flags attribute, so ToString does not list combined names.
	/// </summary>
	public enum MMSecurityRights
	{
		/// <summary>
		/// 0x7FFF contains every bit defined below plus higher bits that have no named member.
		/// </summary>
		srFullAccess			= 0x0000000000007FFF,
		srMailMarshalToday		= 0x0000000000000080,
		srNewsAndSupport		= 0x0000000000000040,
		srAlertHistory			= 0x0000000000000020,
		srMailHistory			= 0x0000000000000010,
		srKillQueuedMsg			= 0x0000000000000008,
		srViewServerNode		= 0x0000000000000004,
		srConsoleConnect		= 0x0000000000000002,
		srConfigConnect			= 0x0000000000000001
	}

	///<summary>
	///Identifies the last event that happened in the Sender Thread
	///</summary>
	public enum MMSenderThreadState
	{
		stsCompleted			= 9,
		stsDeliveringLocally	= 8,
		stsAwaitingDataOk		= 7,
		stsSendingData			= 6,
		stsSendingRecipient		= 5,
		stsSendingHELO			= 4,
		stsAwaitingGreeting		= 3,
		stsConnecting			= 2,
		stsDNSLookup			= 1,
		stsStarted				= 0
	}

	///<summary>
	///Identifies the last event that happened in the Receiver Thread
	///</summary>
	public enum MMReceiverThreadState
	{
		rtsCompleted			= 5,
		rtsReceivedData			= 4,
		rtsReceivedRecipient	= 3,
		rtsReceivedMailFrom		= 2,
		rtsReceivedHELO			= 1,
		rtsStarted				= 0
	}

	///<summary>
	///MailMarshal rspfile service enumeration
	///</summary>
	public enum MMServiceEnum
	{
		mmsDecrypt				= 6,
		mmsEncrypt				= 5,
		mmsController			= 4,
		mmsPop3					= 3,
		mmsSender				= 2,
		mmsEngine				= 1,
		mmsReceiver				= 0,
		mmsNone					= -1
	}

	///<summary>
	///State of a MailMarshal service
	///</summary>
	public enum MMServiceState
	{
		ssRunning	= 2,
		ssStopped	= 1,
		ssUndetermined = 0
	}

	///<summary>
	///Choice of Authentication mode to use on the SSM Web services
	///</summary>
	public enum SSMAuthMode
	{
		Combined		= 4,

		LoginBy			= 3,

		ssmAuthNTLM		= 2,

		ssmAuthForms	= 1,

		ssmAuthNone		= 0
	}

	///<summary>
	///MailMarshal licensing configured license type
	///</summary>
	public enum MMLicenseType
	{
		ltNotValid			= 4,
		ltFull				= 3,
		ltTemporary			= 2,
		ltExtendedTrial		= 1,
		ltWebTrial			= 0
	}

	///<summary>
	///Mail Marshal Protocol Stack Email routing
	///</summary>
	public enum MXType
	{
		mxOther				= 7,
		mxFallback			= 6,
		mxA					= 5,
		mxDomainLiteral		= 4,
		mxSpecialRoute		= 3,
		mxLocalDomain		= 2,
		mxForward			= 1,
		mxDNS				= 0
	}

	///<summary>
	///MailMarshal SpamCensor threat type
	///</summary>
	public enum MMStatsLogThreatType
	{
		/// <summary>
		/// sltMin and sltMax are values outside the threat kinds listed below them, 0 to 5.
		/// </summary>
		sltMax				= 7,
		sltMin				= 6,
		sltDHABlocked		= 5,
		sltDOSBlocked		= 4,
		sltReceiverRule		= 3,
		sltBlockedNoPtr		= 2,
		sltBlockedHost		= 1,
		sltRelayAttempt		= 0
	}

	///<summary>
	///How to interprete message data
	///</summary>
	public enum MailDataType
	{
		mdtRTF				= 2,
		mdtHTML				= 1,
		mdtText				= 0
	}

	///<summary>
	///MailMarshal alert types
	///</summary>
	public enum MMAlertType
	{
		/// <summary>
		/// This enum shares the at prefix with ActionType but has different meanings, so the two
		/// must not be converted into each other.
		/// </summary>
		atRetryDeliveryIn	= 8,
		atServerUnavailable = 7,
		atServiceNotRunning = 6,
		atDiskSpace			= 5,
		atNoSQLServer		= 4,
		atNoDNS				= 3,
		atSenderIdle		= 2,
		atReceiverIdle		= 1,
		atServiceRunning	= 0
	}

	///<summary>
	///Mail Marshal SSM folder rights
	///</summary>
	[FlagsAttribute()]
	public enum FolderRights
	{
		/// <summary>
		/// frFullAccess covers all 15 low bits, which includes bits not named here. Test single
		/// rights with a bitwise AND.
		/// </summary>
		frFullAccess		= 0x7FFF,
		frSaveToDisk		= 0x0040,
		frViewDetails		= 0x0020,
		frPassThrough		= 0x0010,
		frRelease			= 0x0008,
		frForwardMsg		= 0x0004,
		frDelete			= 0x0002,
		frRead				= 0x0001
	}
	#endregion
}
