using System;
using System.Collections;

using MMWebInterface;

namespace MMWebConsole
{
	/// <summary>
	/// Summary description for MMFolderSorter.
	/// </summary>
	public class MMFolderSorter : IComparer
	{
		/// <summary>
		/// Announcement folders always sort after all others; within each group names compare
		/// case-insensitively. E.g. alpha, Zeta, then the announcements folder.
		/// </summary>
		int IComparer.Compare(Object x, Object y) 
		{
			// Sort the folders normally
			int ret = ( new CaseInsensitiveComparer() ).Compare(((MailFolder) x).FolderName, ((MailFolder) y).FolderName);

			// Move any Announcement folders to the bottom of the list
			bool bXIsAnnouncement = ((MailFolder) x).FolderType == (int)MMFolderType.MMFT_AnnouncementsFolder;
			bool bYIsAnnouncement = ((MailFolder) y).FolderType == (int)MMFolderType.MMFT_AnnouncementsFolder;

			// Name order applies only when both or neither are announcement folders.
			if( bXIsAnnouncement != bYIsAnnouncement ) {
				return ( bXIsAnnouncement == true ? 1 : -1 );
			}

			return ret;
		}
	}
}
