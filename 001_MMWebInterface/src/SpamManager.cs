using System;
using LantaLia.RPCClient;

namespace MMWebInterface
{
	public partial class SpamManager
	{
		///<summary>
		///Checks an end user's e-mail address and password
		///</summary>
		public unsafe bool AuthenticateUser( string email, string password )
		{
			return m_pSM->AuthenticateUser( email, password, m_pErrorString );
		}

		///<summary>
		///Creates the end user if new, sets a new password and e-mails it to the address
		///</summary>
		public unsafe bool CreateUserAndEmailPassword( string email )
		{
			return m_pSM->CreateUserAndEmailPassword( email, m_pErrorString );
		}

		public unsafe bool ChangePassword( string user, string oldPassword, string newPassword )
		{
			return m_pSM->ChangePassword( user, oldPassword, newPassword, m_pErrorString );
		}

		///<summary>
		///Checks that the Windows user logging on is known to the Array Manager
		///</summary>
		public unsafe bool CheckNTLMUser( string user )
		{
			return m_pSM->CheckNTLMUser( user, m_pErrorString );
		}

		///<summary>
		///The user's addresses: the primary one and the verified alternate addresses
		///</summary>
		public unsafe bool GetAliases( string user, ref SpamAlias[] aliases )
		{
			SpamAliasInfo* pAliases = null;
			uint count = 0;
			if( !m_pSM->GetAliases( user, &pAliases, &count, m_pErrorString ) )
				return false;

			aliases = new SpamAlias[count];
			for( uint i = 0; i < count; i++ )
			{
				aliases[i] = new SpamAlias();
				aliases[i].m_alias = new string( pAliases[i].m_alias );
				aliases[i].m_fromAD = pAliases[i].m_fromAD != 0;
				aliases[i].m_isPrimary = pAliases[i].m_isPrimary != 0;
			}
			return true;
		}

		///<summary>
		///E-mails a verification link (verifyUrl with username, alias and code) to the alias
		///</summary>
		public unsafe bool RequestAliasAssociation( string user, string alias, string verifyUrl )
		{
			return m_pSM->RequestAliasAssociation( user, alias, verifyUrl, m_pErrorString );
		}

		public unsafe bool VerifyAliasAssociation( string user, string alias, string code )
		{
			return m_pSM->VerifyAliasAssociation( user, alias, code, m_pErrorString );
		}

		public unsafe bool DeleteAlias( string user, string alias )
		{
			return m_pSM->DeleteAlias( user, alias, m_pErrorString );
		}

		///<summary>
		///Adds the address to the user's safe senders (allow) or blocked senders
		///</summary>
		public unsafe bool AddAliasToWhitelist( string user, bool allow, string address )
		{
			return m_pSM->AddAliasToWhitelist( user, allow ? 1 : 0, address, m_pErrorString );
		}

		public unsafe bool DeleteAliasFromWhitelist( string user, string address )
		{
			return m_pSM->DeleteAliasFromWhitelist( user, address, m_pErrorString );
		}

		public unsafe bool DeleteAddressFromBlockedList( string user, string address )
		{
			return m_pSM->DeleteAddressFromBlockedList( user, address, m_pErrorString );
		}

		public unsafe bool GetWhiteList( string user, ref string[] addresses )
		{
			char** pList = null;
			uint count = 0;
			if( !m_pSM->GetWhiteList( user, &pList, &count, m_pErrorString ) )
				return false;
			addresses = ToStrings( pList, count );
			return true;
		}

		public unsafe bool GetBlockedList( string user, ref string[] addresses )
		{
			char** pList = null;
			uint count = 0;
			if( !m_pSM->GetBlockedList( user, &pList, &count, m_pErrorString ) )
				return false;
			addresses = ToStrings( pList, count );
			return true;
		}

		///<summary>
		///Lets the delegate view and delete the user's blocked mail
		///</summary>
		public unsafe bool DelegateUser( string user, string delegateUser )
		{
			return m_pSM->DelegateUser( user, delegateUser, m_pErrorString );
		}

		public unsafe bool DeleteDelegate( string user, string delegateUser )
		{
			return m_pSM->DeleteDelegate( user, delegateUser, m_pErrorString );
		}

		public unsafe bool GetDelegates( string user, ref string[] delegates )
		{
			char** pList = null;
			uint count = 0;
			if( !m_pSM->GetDelegates( user, &pList, &count, m_pErrorString ) )
				return false;
			delegates = ToStrings( pList, count );
			return true;
		}

		///<summary>
		///The users that have delegated their blocked mail to this user
		///</summary>
		public unsafe bool GetDelegaters( string user, ref string[] delegaters )
		{
			char** pList = null;
			uint count = 0;
			if( !m_pSM->GetDelegaters( user, &pList, &count, m_pErrorString ) )
				return false;
			delegaters = ToStrings( pList, count );
			return true;
		}

		///<summary>
		///The end-user authentication mode set on the Array Manager; throws when it cannot be read
		///</summary>
		public unsafe void GetAuthenticationMode( ref SSMAuthMode authMode, ref bool enableAD )
		{
			int mode = 0, ad = 0;
			if( !m_pSM->GetAuthenticationMode( &mode, &ad, m_pErrorString ) )
				throw new ApplicationException( ErrorMsg );
			authMode = (SSMAuthMode)mode;
			enableAD = ad != 0;
		}

		///<summary>
		///Sets the end-user authentication mode on the Array Manager
		///</summary>
		public unsafe bool SetAuthenticationMode( SSMAuthMode authMode, bool enableAD )
		{
			return m_pSM->SetAuthenticationMode( (int)authMode, enableAD ? 1 : 0, m_pErrorString );
		}

		private static unsafe string[] ToStrings( char** pList, uint count )
		{
			string[] list = new string[count];
			for( uint i = 0; i < count; i++ )
				list[i] = new string( pList[i] );
			return list;
		}
	}
}
