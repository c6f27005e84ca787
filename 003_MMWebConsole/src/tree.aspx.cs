/*
 * Builds the navigation tree for a console page: a root node, an optional Servers branch, the
 * mail-folder hierarchy with per-day subfolders, and history and support links, each shown only
 * when the user holds the matching security-right bit flags. On a normal request Page_Load reads
 * the requested folder, server and service ids from the query string. It then either fetches
 * folders and servers from the back end or, when "sync" is present, rebuilds folders from
 * Hashtables that an earlier full load cached in session. Each builder attaches a node to the tree
 * before calling SetSelectionAndURL or SetTreeSelection, which select the node matching the
 * requested ids and adjust m_ContentsURL and m_refreshContents. Postbacks raised by TreeView1
 * itself skip the rebuild, and the "syncit" argument copies the existing tree and selects a node
 * named by a comma-separated path.
 */
namespace MMWebConsole
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using Microsoft.Web.UI.WebControls;
    using TreeNode = Microsoft.Web.UI.WebControls.TreeNode;
    using TreeNodeCollection = Microsoft.Web.UI.WebControls.TreeNodeCollection;
    using MMWebInterface;

    public class Tree : MMPage
    {
        protected Microsoft.Web.UI.WebControls.TreeView     TreeView1;

        #region local members
        /// <summary>
        /// Folder service wrapper, created only on the full-load branch, and also the source of
        /// m_rights; it stays null during TreeView1 postbacks.
        /// </summary>
        private MMConsoleFolder     m_FoldersNode       = null;
        /// <summary>
        /// FolderID to MailFolder for every folder OnExpand visits, deleted ones included; it is
        /// saved to session for the sync path. Hashtable.Add throws on a repeated FolderID, so ids
        /// must be unique across the whole tree.
        /// </summary>
        private Hashtable           m_Folders           = new Hashtable();
        /// <summary>
        /// Keys are the "folderId;index" strings built in ShowDayFolders and values the
        /// MailDayFolder; saved to session and filtered again by GetChildDayFolders on sync loads.
        /// </summary>
        private Hashtable           m_DayFolders        = new Hashtable();
        /// <summary>
        /// Stays 0 when there is no folderid parameter; SetRootProps and ShowServers treat 0 as "no
        /// folder requested".
        /// </summary>
        private int                 m_requestedFolderId = 0;
        private int                 m_requestedServerId = 0;
        /// <summary>
        /// ShowIndividualServer selects the Domains node when this is -1, so the -2 default keeps
        /// that node unselected unless serviceid=-1 is passed.
        /// </summary>
        private int                 m_requestedServiceId= -2;
        /// <summary>
        /// Cleared on TreeView1 postbacks, on sync loads and when the requested folder is not a
        /// container; ShowServers sets it back to true when a server is requested.
        /// </summary>
        protected bool              m_refreshContents   = true;

        /// <summary>
        /// True when the query string carries "sync"; it switches folder building to SyncFolders
        /// and stops the session tables from being overwritten.
        /// </summary>
        protected bool              m_sync              = false;
        /// <summary>
        /// Starts as the root's today page or blank page, then may be replaced by
        /// SetSelectionAndURL (FolderContents.aspx) or ShowServers (ServerInfo.aspx or
        /// Server.aspx).
        /// </summary>
        protected string            m_ContentsURL;
        /// <summary>
        /// Bit flags from CheckAccess; only filled on the full-load branch, so HasRight gives
        /// meaningful answers only there.
        /// </summary>
        protected MMSecurityRights  m_rights;

        #endregion

        /// <summary>
        /// Postbacks from TreeView1 keep the existing tree; every other request rebuilds it from
        /// scratch. In the rebuild branch, m_rights and the requested ids must be set before any
        /// builder runs, and the root must already be in TreeView1, because selection walks Parent
        /// links and node indexes.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Standard ASP.NET postback fields naming the control and argument that raised the
            // postback; both are null on a plain GET.
            String strArg = Request.Form["__EVENTARGUMENT"];
            String strTarget = Request.Form["__EVENTTARGET"]; 

            if (strTarget != null && strTarget == "TreeView1")
            {
                // Ignore expansion and selection state change
               m_refreshContents = false;

                // "syncit" comes with a comma-separated path of node texts in the hidGoTo form
                // field.
                if (strArg ==  "syncit")
                {
                // User has selected a node
                string         temp;
                
                temp = Request.Form["hidGoTo"];
                // The tree is rebuilt first, so the selection lands on the fresh copies after
                // their expansion state has been restored.
                RebuildTree();

                NetscapeSync(temp);
                }
            }
            else
            {
                // clear the expand state and rebuild tree
                TreeView1.Nodes.Clear();
                m_FoldersNode   = new MMConsoleFolder(Session);
                // Rights are fetched first because every HasRight check below reads them.
                m_rights        = m_FoldersNode.CheckAccess();
                // A non-numeric id makes Convert.ToInt32 throw FormatException; a missing
                // parameter leaves the field at its default.
                if ( Request.QueryString["folderid"] != null)
                {
                    m_requestedFolderId = Convert.ToInt32(Request.QueryString["folderid"]);
                }

                if ( Request.QueryString["serverid"] != null)
                {
                    m_requestedServerId = Convert.ToInt32(Request.QueryString["serverid"]);
                }

                if ( Request.QueryString["serviceid"] != null)
                {
                    m_requestedServiceId = Convert.ToInt32(Request.QueryString["serviceid"]);
                }
                                
                // Only the presence of "sync" matters, not its value; the Servers node link, for
                // example, carries sync=1.
                if ( Request.QueryString["sync"] != null)
                {
                    m_refreshContents   = false;
                    m_sync              = true;
                }


                // bFalse is passed for bSetURL, so SetRootProps skips its mails.aspx branch and
                // NavigateUrl and Target are set directly below.
                TreeNode rootNode = new TreeNode();
                SetRootProps("BrimeMex Console", false, "", rootNode);


                // Users holding srMailMarshalToday get MMToday.aspx as both the root link and the
                // default contents page; everyone else gets blank.htm.
                m_ContentsURL       = HasRight( MMSecurityRights.srMailMarshalToday ) ? "MMToday.aspx" : "blank.htm" ;
                rootNode.NavigateUrl = m_ContentsURL;
                rootNode.Target      = "frmMails";
                // The root is added before any children, so descendants have a complete Parent
                // chain and valid indexes when SetTreeSelection runs.
                TreeView1.Nodes.Add(rootNode);
                if ( HasRight( MMSecurityRights.srViewServerNode ) )
                {
                    ShowServers(rootNode);
                }
                // Sync loads reuse the session tables from the last full load instead of querying
                // the folder service.
                if ( m_sync)
                {
                    SyncFolders(rootNode);
                }
                else
                {
                    ShowFolders(rootNode);
                }
            
                if ( HasRight( MMSecurityRights.srMailHistory ) )
                {
                    TreeNode mailHistoryNode = new TreeNode();
                    SetMailHistoryProps("Mail History", true, "History.aspx?tree=1", mailHistoryNode);
                    rootNode.Nodes.Add(mailHistoryNode);
                }
                if ( HasRight( MMSecurityRights.srAlertHistory ) )
                {
                    TreeNode alertsNode = new TreeNode();
                    SetAlertsHistoryProps("Alert History", true, "Alerts.aspx", alertsNode);
                    rootNode.Nodes.Add(alertsNode);
                }
                if ( HasRight( MMSecurityRights.srNewsAndSupport ) )
                {
                    TreeNode supportNode = new TreeNode();
                    SetSupportProps("Support", true, "http://www.mailsupport.example", supportNode);
                    rootNode.Nodes.Add(supportNode);
                }

                // On a sync load m_Folders and m_DayFolders stay empty, so skipping this keeps the
                // cached tables from being replaced with empty ones.
                if ( !m_sync )
                {
                    AddToSession(SessionVariables.svFolders, m_Folders);
                    AddToSession(SessionVariables.svDayFolders, m_DayFolders);
                }   
            }
        }

        /// <summary>
        /// Every bit of right must be present: with m_rights = A|B, HasRight(A) computes
        /// (A|B)&amp;A == A, which is true, while HasRight(A|C) computes A, which is not A|C, so it
        /// is false.
        /// </summary>
        protected bool HasRight( MMSecurityRights right )
        {
            return (m_rights & right) == right;
        }


        /// <summary>
        /// An empty URLParam falls back to "mails.aspx?folder=" plus the text; otherwise URLParam
        /// is used as given. Target is set to frmMails whenever bSetURL is true.
        /// </summary>
        private void SetSupportProps(string displayText, bool bSetURL, string URLParam, TreeNode node)
        {
            node.Text           = displayText;
            node.ImageUrl       = node.SelectedImageUrl = "images/support.gif";
            if (bSetURL)
            {
                if (URLParam.Length == 0)
                {
                    node.NavigateUrl = "mails.aspx?folder=" + displayText;
                }
                else
                {
                    node.NavigateUrl = URLParam;
                }
                node.Target      = "frmMails";
            }
        }

        /// <summary>
        /// Unlike SetSupportProps, an empty URLParam leaves NavigateUrl unset, but the frmMails
        /// target is still applied.
        /// </summary>
        private void SetMailHistoryProps(string displayText, bool bSetURL, string URLParam, TreeNode node)
        {
            node.Text           = displayText;
            node.ImageUrl       = node.SelectedImageUrl = "images/mail_history.gif";

            if (bSetURL)
            {
                if (URLParam.Length > 0)
                {
                    node.NavigateUrl = URLParam;
                }
                node.Target      = "frmMails";
            }
        }

        /// <summary>
        /// No Target is set here, unlike the history nodes, so this link is not directed at
        /// frmMails.
        /// </summary>
        private void SetServersProps(string displayText, bool bSetURL, string URLParam, TreeNode node)
        {
            node.Text           = displayText;
            node.ImageUrl       = node.SelectedImageUrl = "images/all_servers.gif";

            if (bSetURL && URLParam.Length > 0)
            {
                node.NavigateUrl = URLParam;
            }
        }

    
        /// <summary>
        /// Follows the same rules as SetMailHistoryProps, using the alert history icon.
        /// </summary>
        private void SetAlertsHistoryProps(string displayText, bool bSetURL, string URLParam, TreeNode node)
        {
            node.Text           = displayText;
            node.ImageUrl       = node.SelectedImageUrl = "images/alert_history.gif";
            if (bSetURL)
            {
                if (URLParam.Length > 0)
                {
                    node.NavigateUrl = URLParam;
                }
                node.Target      = "frmMails";
            }
        }

		/// <summary>
		/// FolderIDs 3 through 8 inclusive get the gray icon; FolderID 8 is gray, while 9 uses its
		/// IconIndex colour.
		/// </summary>
		private bool UseGrayFolder( MailFolder folder )
		{
			return (folder.FolderID >= 3 && folder.FolderID <= 8);
		}


        /// <summary>
        /// Overload that takes the text, type, icon index and gray flag from the folder itself.
        /// </summary>
        private void SetNodeProps(MailFolder folder, bool bShowContents, string URLParam, TreeNode node)
        {			
			SetNodeProps( folder.FolderName, bShowContents, URLParam, (MMConsoleFolderType) folder.FolderType, node, folder.IconIndex, folder, UseGrayFolder( folder ) );
        }

    
        /// <summary>
        /// Trash nodes show a full or empty trash image depending on NumFiles; every other node
        /// gets a colour from iconIndex, or gray. An empty URLParam gives "mails.aspx?" plus the
        /// raw text, and Target is set only when bShowContents is true.
        /// </summary>
        private void SetNodeProps(string displayText, bool bShowContents, string URLParam, MMConsoleFolderType nodeType, TreeNode node, long iconIndex, MailFolder folder, bool useGrayFolder )
        {
            String closedIcon = "";
            String openIcon = "";

            // Folder names come from data, so the visible text is HTML-encoded; the fallback
            // NavigateUrl below still uses the unencoded text.
            node.Text = Server.HtmlEncode( displayText );

			// Day-folder nodes pass a null folder with ftStandard, so they never reach the trash
			// branch.
			if ( nodeType == MMConsoleFolderType.ftTrash )
			{
				
				if ( folder != null && folder.NumFiles > 0)
				{
					openIcon = closedIcon = "images/trash_full.gif";
				}
				else
				{
					openIcon = closedIcon = "images/trash_empty.gif";
				}
			}
			else
			{
				String[] collection = { "yellow", "blue", "green", "park", "archive", "red", "happy", "sad" };

				// The index is clamped, then wrapped: -3 becomes 0 (yellow), and 10 becomes 10 % 8
				// = 2 (green), giving images/green_closed.gif and images/green_open.gif.
				if ( iconIndex < 0 )
					iconIndex = 0;
				if ( iconIndex >= collection.Length )
					iconIndex = iconIndex % collection.Length;
				// The gray flag overrides the colour index entirely.
				String color = useGrayFolder ? "gray" : collection[iconIndex];

				closedIcon = String.Format( "images/{0}_closed.gif", color );
				openIcon   = String.Format( "images/{0}_open.gif",   color );
			}


            // The closed image is the normal icon; the open image is the one used while the node
            // is selected.
            node.ImageUrl       = closedIcon;
            node.SelectedImageUrl = openIcon;

            if (URLParam.Length == 0)
            {
                node.NavigateUrl = "mails.aspx?" + displayText;
            }
            else
            {
                node.NavigateUrl = URLParam;
            }
            if (bShowContents)
            {
                node.Target      = "frmMails";
            }
        }


        /// <summary>
        /// The root is left expanded only when no folderid was requested; otherwise
        /// SetTreeSelection expands just the path down to the requested folder.
        /// </summary>
        private void SetRootProps(string displayText, bool bSetURL, string URLParam, TreeNode node)
        {
            node.Text           = displayText;
            node.ImageUrl = node.SelectedImageUrl = "images/star.gif";
            if (bSetURL)
            {
                if (URLParam.Length == 0)
                {
                    node.NavigateUrl = "mails.aspx?folder=" + displayText;
                }
                else
                {
                    node.NavigateUrl = "mails.aspx?folder=" + URLParam;
                }

                node.Target      = "frmMails";
            }
            if (m_requestedFolderId == 0)
            {
                node.Expanded    = true;
            }
        }

        /// <summary>
        /// Server nodes link to Server.aspx with the server id, and the icon path is taken from
        /// IconType on the server info.
        /// </summary>
        private void SetServerProps(MMServerInfoEX theServer, bool bSetURL, TreeNode node)
        {
            node.Text            = Server.HtmlEncode( theServer.ServerName );
            node.SelectedImageUrl    = node.ImageUrl = theServer.IconType;
        
            if (bSetURL)
            {
                node.NavigateUrl     = "Server.aspx?ServerId=" + theServer.ServerId.ToString();
                node.Target          = "frmMails";
            }
        }



        /// <summary>
        /// Service nodes carry both ids; server 4 with service 2 gives
        /// "Server.aspx?ServerId=4&amp;ServiceId=2".
        /// </summary>
        private void SetServiceProps(long serverId, MMServiceInfoEX theService, bool bSetURL, TreeNode nodeSvc)
        {
            nodeSvc.Text            = Server.HtmlEncode( theService.ServiceName );
            nodeSvc.SelectedImageUrl    = nodeSvc.ImageUrl = theService.IconType;
        
            if (bSetURL)
            {
                nodeSvc.NavigateUrl     = "Server.aspx?ServerId=" + serverId.ToString() + "&ServiceId=" + theService.ServiceId.ToString(); 
                nodeSvc.Target          = "frmMails";
            }
        }


        /// <summary>
        /// The Domains node always gets a link. ServiceId=-1 in its URL matches the -1 service id
        /// that ShowIndividualServer uses to select this node.
        /// </summary>
        private void SetDomainProps(long serverId, TreeNode nodeDomain)
        {
            nodeDomain.Text             = "Domains";
            nodeDomain.SelectedImageUrl = nodeDomain.ImageUrl = "images/queued_domains.gif"; 
            {
                nodeDomain.NavigateUrl      = "Server.aspx?ServerId=" + serverId.ToString() + "&ServiceId=-1";
                nodeDomain.Target           = "frmMails";
            }
        }

        /// <summary>
        /// Adds the top folder returned by PopulateFolders under the root, registers it in
        /// m_Folders, applies any requested selection, then fills its subtree through OnExpand.
        /// </summary>
        private void ShowFolders(TreeNode rootNode)
        {
            MailFolder theFolder    = m_FoldersNode.PopulateFolders();

            // A null result only writes a trace line, and the tree is left with no folder branch.
            if ( theFolder == null)
            {
                System.Diagnostics.Trace.WriteLine("Could not get list of folders from server. May not have the required permissions");
                return;
            }

            TreeNode child          = new TreeNode();
            String    URLParam;

            // The top folder links back to the tree page with its own id and no target, so
            // clicking it reloads the tree with that folder requested.
            URLParam = "Tree.aspx?folderid=" + theFolder.FolderID; 
            SetNodeProps(theFolder, false, URLParam, child);
            rootNode.Nodes.Add(child);

            m_Folders.Add(theFolder.FolderID, theFolder);
            SetSelectionAndURL(child, theFolder);

            OnExpand(theFolder, child);

        }

        /// <summary>
        /// Builds depth-first: the children of parentFolder are fetched, sorted by MMFolderSorter,
        /// and each one gets a node. Containers recurse; other folders get day-folder children.
        /// Every visited folder goes into m_Folders, which is later cached for SyncFolders.
        /// </summary>
        private void OnExpand(MailFolder parentFolder, TreeNode parentNode)
        {
            int         loopCtr     = 0;
            int         totalNodes  = 0;

            MailFolder  childFolder;
            TreeNode    nodeToAdd ;

            String      FolderURLParam = "Mails.aspx?folderid=";
            String      TreeURLParam   = "Tree.aspx?folderid=";
            String      FolderContentsURLParam   = "FolderContents.aspx?folderid=";
            
            String      sURLParam      = "";
            ArrayList   childEntries;


            childEntries     = m_FoldersNode.GetFolders(parentFolder.FolderID);
            IComparer sorter = new MMFolderSorter();

            // Sorting happens before any node is added, so sibling order, and therefore node
            // indexes, follow the sorter.
            childEntries.Sort(0, childEntries.Count, sorter);
            
            totalNodes  = childEntries.Count;
            for (loopCtr = 0; loopCtr < totalNodes; loopCtr++)
            {
                bool showContents = false;
                childFolder = (MailFolder)childEntries[loopCtr];
                nodeToAdd   = new TreeNode();
                
                // Deleted folders are kept in m_Folders so the session copy matches, but they get
                // no node and their children are never fetched.
                if (childFolder.IsDeleted )
                {
                    m_Folders.Add(childFolder.FolderID, childFolder);
                    continue;
                }
               
                // There are three kinds of link: trash opens Mails.aspx and non-containers open
                // FolderContents.aspx, both in frmMails, while containers link to Tree.aspx with
                // no target.
                if ( childFolder.FolderType == (int)MMConsoleFolderType.ftTrash )
                {
                    sURLParam = FolderURLParam + childFolder.FolderID;
                    showContents = true;

                }
                else if (!IsContainer( (MMConsoleFolderType)childFolder.FolderType ))
                {
                    sURLParam = FolderContentsURLParam  + childFolder.FolderID;
                    showContents = true;
                } 
                else
                {
                    sURLParam = TreeURLParam  + childFolder.FolderID;
                }

                SetNodeProps( childFolder, showContents, sURLParam, nodeToAdd);
                parentNode.Nodes.Add(nodeToAdd);
           
                // The node is already attached here, so a selection can walk up to the root.
                SetSelectionAndURL(nodeToAdd, childFolder);

                m_Folders.Add(childFolder.FolderID, childFolder);

                // Recursion depth equals the folder nesting depth.
                if (IsContainer( (MMConsoleFolderType) childFolder.FolderType))
                {
                    OnExpand(childFolder, nodeToAdd);
                }
                else
                {
                    ShowDayFolders(childFolder, nodeToAdd);
                }
            }
        }


        /// <summary>
        /// Adds one node per day folder under a non-trash folder, highest array index first. Each
        /// entry is recorded in m_DayFolders under a "folderId;index" key, which GetChildDayFolders
        /// splits again on sync loads.
        /// </summary>
        private void ShowDayFolders(MailFolder parentFolder, TreeNode parentNode)
        {
            int              loopCtr     = 0;
            int              totalNodes  = 0;
            MailDayFolder[]  dayFolders;
            MailDayFolder    tmpFolder;
            TreeNode         nodeToAdd;

            String           URLParam    = "Mails.aspx?";
            String           sURLParam   = "";
            String           sID         = "";
            
            if (parentFolder.FolderType == (int)MMConsoleFolderType.ftTrash)
            {            
                return;
            }

            // The retention days are passed along, and the length of the returned array decides
            // how many day nodes appear.
            dayFolders  = m_FoldersNode.GetDayFolders(parentFolder.FolderID, parentFolder.FolderRetentionDays);

            totalNodes  = dayFolders.Length;
            // The loop walks backwards: with 3 day folders under folder 12, nodes are added for
            // keys "12;2", "12;1" and "12;0" in that order, each showing its StartTime as a short
            // date.
            for (loopCtr = (totalNodes-1); loopCtr >= 0; loopCtr--)
            {
                nodeToAdd    = new TreeNode();

                tmpFolder   = dayFolders[loopCtr];
                // The index is the array position, not the date, so the same key names a different
                // day if the returned array changes between loads.
                sID         = parentFolder.FolderID.ToString() + ";" + ((int)loopCtr).ToString();
                sURLParam   = URLParam + "dayfolderid=" + sID.ToString() + "&folderid=" + parentFolder.FolderID.ToString();

                // Day nodes inherit the parent's icon colour and gray flag, and they always target
                // frmMails.
                SetNodeProps(tmpFolder.StartTime.ToShortDateString(), true, sURLParam, MMConsoleFolderType.ftStandard, nodeToAdd, parentFolder.IconIndex, null, UseGrayFolder( parentFolder ) );
                parentNode.Nodes.Add(nodeToAdd);

                m_DayFolders.Add(sID, tmpFolder);
            }
        }

        /// <summary>
        /// Expands every ancestor so the node is visible, then selects it by its index string. The
        /// node must already be in TreeView1, because both the Parent walk and GetNodeIndex depend
        /// on its position.
        /// </summary>
        private void SetTreeSelection(TreeNode thisNode)
        {
			TreeNode parent = (TreeNode) thisNode;
			// The loop stops once Parent is no longer a TreeNode, which happens above a top-level
			// node; thisNode itself is not expanded.
			while (true)
			{
				parent = parent.Parent as TreeNode;
				if (parent == null)
					break;

				parent.Expanded = true;
			}

            TreeView1.SelectedNodeIndex = thisNode.GetNodeIndex();
        }

        private void SetSelectionAndURL(TreeNode currNode, MailFolder currFolder)
        {
            // Only the folder whose id was requested is affected.
            if(currFolder.FolderID == m_requestedFolderId)
            {
                SetTreeSelection(currNode);

                // For a container, the contents frame shows FolderContents for it; for any other
                // folder, the contents frame is left unrefreshed.
                if (IsContainer( (MMConsoleFolderType) currFolder.FolderType))
                {   
                    m_ContentsURL = "FolderContents.aspx?folderid=" + currFolder.FolderID.ToString();
                }
                else
                {
                    m_refreshContents = false;
                }
            }

        }




        /// <summary>
        /// Builds the same layout as ShowFolders, but from the session tables, with no
        /// folder-service calls and nothing added to m_Folders. If the cached folder table is
        /// missing or empty, no folder branch appears.
        /// </summary>
        private void SyncFolders(TreeNode rootNode)
        {
            Hashtable mailFolders        = (Hashtable)GetFromSession(SessionVariables.svFolders);
            if (mailFolders == null || mailFolders.Count == 0) 
            {
                return;
            }

            Hashtable mailDayFolders   = (Hashtable)GetFromSession(SessionVariables.svDayFolders);
            
            // The root folder is the cached entry with FolderID 1, found by scanning the table.
            MailFolder  rootFolder = GetRootFolder(mailFolders);

            TreeNode    child          = new TreeNode();
            String      URLParam;

            URLParam	= "Tree.aspx?folderid=" + rootFolder.FolderID;
            SetNodeProps(rootFolder, false, URLParam, child);

            rootNode.Nodes.Add(child);


            SetSelectionAndURL(child, rootFolder);
            OnSyncExpand(mailFolders, mailDayFolders, rootFolder, child);

        }


        /// <summary>
        /// Mirrors OnExpand using the cached table. Children are found by scanning ParentFolderID
        /// and sorted with the same sorter, so sibling order matches the full load, and
        /// non-containers get day folders from the cached day table.
        /// </summary>
        private void OnSyncExpand(Hashtable mailFolders, Hashtable mailDayFolders, MailFolder parentFolder, TreeNode parentNode)
        {
            String      FolderURLParam = "Mails.aspx?folderid=";
            String      TreeURLParam   = "Tree.aspx?folderid=";
            String      FolderContentsURLParam   = "FolderContents.aspx?folderid=";
            
            String      sURLParam      = "";
            
            if (IsContainer( (MMConsoleFolderType) parentFolder.FolderType))
            {

                ArrayList childFolders   = GetChildFolders(mailFolders, parentFolder.FolderID);
                IComparer sorter         = new MMFolderSorter();

                childFolders.Sort(0, childFolders.Count, sorter);
                
                int       loopCtr        = 0;
                int       totalNodes     = childFolders.Count;

                for (loopCtr = 0; loopCtr < totalNodes; loopCtr++)
                {
                    bool showContents    = false;
                    TreeNode   childNode = new TreeNode();
                    MailFolder childFolder = (MailFolder)childFolders[loopCtr];
                    
                    // Folders flagged IsDeleted are in the table but get no node, as in OnExpand.
                    if (childFolder.IsDeleted)
                    {
                        continue;
                    }

                    // Type 3 gets the Mails.aspx link with the contents target; other
                    // non-containers link to FolderContents.aspx, and containers to Tree.aspx.
                    if ( childFolder.FolderType == 3 )
                    {
                        sURLParam = FolderURLParam  + childFolder.FolderID.ToString();
                        showContents = true;
                    }
                    else if (!IsContainer( (MMConsoleFolderType)childFolder.FolderType ))
                    {
                        sURLParam = FolderContentsURLParam  + childFolder.FolderID.ToString();
                        showContents = true;
                    } 
                    else
                    {
                        sURLParam = TreeURLParam  + childFolder.FolderID;
                    }
                    
                    SetNodeProps(childFolder, showContents, sURLParam, childNode);
                    parentNode.Nodes.Add(childNode);
                    SetSelectionAndURL(childNode, childFolder);

                    if (IsContainer( (MMConsoleFolderType) childFolder.FolderType))
                    {
                        OnSyncExpand(mailFolders, mailDayFolders, childFolder, childNode);
                    }
                    else
                    {
                        OnSyncShowDayFolders(childFolder, mailDayFolders, childNode);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds day nodes from cached entries whose key prefix is the parent's id. The key
        /// itself goes back into the dayfolderid parameter, so these links match the ones from the
        /// full load.
        /// </summary>
        private void OnSyncShowDayFolders(MailFolder parentFolder, Hashtable dayFolders, TreeNode parentNode)
        {
            int      loopCtr            = 0;
            int      totalNodes         = 0;
         
            String   URLParam           = "Mails.aspx?";
            String   sURLParam          = "";
            String   sFolderID          = "";


            if (parentFolder.FolderType == (int)MMConsoleFolderType.ftTrash)
            {            
                return;
            }

            Hashtable    dayFolderList      = GetChildDayFolders(dayFolders, 
                                                                parentFolder.FolderID);
            totalNodes       = dayFolderList.Count;


            // One MoveNext before the loop positions the enumerator on the first entry, then one
            // follows each pass, so the loop runs exactly Count times. Nodes appear in Hashtable
            // enumeration order, which is not tied to the index part of the keys.
            IDictionaryEnumerator   ide   = dayFolderList.GetEnumerator();
            ide.MoveNext();

            for (loopCtr = 0; loopCtr < totalNodes; loopCtr++)
            {
                TreeNode   childNode        = new TreeNode();
                MailDayFolder    tmpFolder  =  (MailDayFolder)ide.Value;
                sFolderID                   = (string)ide.Key;

                sURLParam  =    URLParam + "dayfolderid=" + 
                                sFolderID.ToString() + "&folderid=" + 
                                parentFolder.FolderID.ToString();

                SetNodeProps(tmpFolder.StartTime.ToShortDateString(), true, sURLParam, MMConsoleFolderType.ftStandard, childNode, parentFolder.IconIndex, null, UseGrayFolder( parentFolder ) );
                parentNode.Nodes.Add(childNode);

                ide.MoveNext();
            }
        }

        /// <summary>
        /// Linear scan that returns null when no entry has FolderID 1.
        /// </summary>
        private MailFolder GetRootFolder(Hashtable mailFolders)
        {
            int       loopCtr        = 0;
            int       totalNodes     = mailFolders.Count;

            IDictionaryEnumerator   ide      = mailFolders.GetEnumerator();
            ide.MoveNext();

            for (loopCtr = 0; loopCtr < totalNodes; loopCtr++)
            { 
                if (((MailFolder)ide.Value).FolderID == 1)
                {
                    return (MailFolder)ide.Value;
                } 
                ide.MoveNext();
            }
            return null;
        }

        /// <summary>
        /// Collects every cached folder whose ParentFolderID equals the id, deleted ones included;
        /// OnSyncExpand skips those.
        /// </summary>
        private ArrayList GetChildFolders(Hashtable mailFolders, int parentFolderId)
        {
            ArrayList childNodes = new ArrayList();

            int       loopCtr    = 0;
            int       totalNodes = mailFolders.Count;

            IDictionaryEnumerator   ide   = mailFolders.GetEnumerator();
            ide.MoveNext();

            for (loopCtr = 0; loopCtr < totalNodes; loopCtr++)
            { 
                if (((MailFolder)ide.Value).ParentFolderID == parentFolderId)
                {
                    childNodes.Add((MailFolder)ide.Value);
                } 
                ide.MoveNext();
            }
            return childNodes;
        }

        /// <summary>
        /// Filters the day table by key prefix: key "12;0" splits into "12" and "0", and
        /// Convert.ToInt32("12") is compared with the parent id.
        /// </summary>
        private Hashtable GetChildDayFolders(Hashtable dayFolders, int parentFolderId)
        {
            char[]       delimiter      = {';'};
            String[]     result;

            Hashtable    childNodes     = new Hashtable();
            String       key            = "";

            int          loopCtr        = 0;
            int          totalNodes     = dayFolders.Count;

            IDictionaryEnumerator   ide   = dayFolders.GetEnumerator();
            ide.MoveNext();

            for (loopCtr = 0; loopCtr < totalNodes; loopCtr++)
            { 
                key        = (string)ide.Key;
                result     = key.Split(delimiter);
                if ( Convert.ToInt32(result[0]) == parentFolderId)
                {
                    childNodes.Add((string)ide.Key, (MailDayFolder)ide.Value);
                } 
                ide.MoveNext();
            }
            return childNodes;
        }



        /// <summary>
        /// Builds the Servers branch. When callServer is 0, the server list and each active
        /// server's service status are fetched fresh and cached in session; any other value reuses
        /// the cached list. Also picks the contents URL when a serverid is requested.
        /// </summary>
        private void ShowServers(TreeNode rootNode)
        {
            int         loopCtr    = 0;
            int         totalCtr   = 0;
            ArrayList   arrSvr     = new ArrayList();
            TreeNode    child      = new TreeNode();
            String      URLParam;
            int         callServer = -1;

            // Clicking Servers reloads the tree with ServerId=0, sync=1 and syncServers=0.
            // QueryString lookups ignore case, so this sets m_requestedServerId to 0 and selects
            // this node, and it forces a fresh fetch.
            URLParam = "Tree.aspx?ServerId=0&sync=1&syncServers=0";
            SetServersProps("Servers", true, URLParam, child);
            rootNode.Nodes.Add(child);

            if ( Request.QueryString["serverid"] != null && m_requestedServerId == 0)
            {
                SetTreeSelection(child);
            }

            // syncServers sets the mode directly. Without it, a load with no folder requested
            // fetches fresh (0), and a folder load reuses the cache (-1). Convert.ToInt16 throws
            // on non-numeric text or on values outside the Int16 range.
            if (Request.QueryString["syncServers"] != null)
            {
                callServer = Convert.ToInt16( Request.QueryString["syncServers"].ToString() );
            }
            else if (m_requestedFolderId == 0)
            {
                callServer = 0;
            }

            

            // Server id 0 stands for the Servers node itself and gives ServerInfo.aspx; any other
            // id gives that server's Server.aspx page.
            if (Request.QueryString["serverid"] != null && callServer != -1)
            {
                m_refreshContents = true;
                if (m_requestedServerId == 0)
                {
                    m_ContentsURL = "ServerInfo.aspx";
                }
                else
                {
                    m_ContentsURL = "Server.aspx?ServerId=" + m_requestedServerId.ToString();
                }
            }

            if (callServer == 0)
            {
                MMConsoleServers servers = new MMConsoleServers(Session); 
                arrSvr = servers.GetAllServers();

                if ( arrSvr  == null)
                {
                    System.Diagnostics.Trace.WriteLine("Could not get list of servers from server. May not have the required permissions");
                    return;
                }

                AddToSession(SessionVariables.svServers, arrSvr);
            }
            else
            {
                // Reads the list cached by an earlier fresh fetch in this session.
                arrSvr      = (ArrayList)GetFromSession(SessionVariables.svServers);
            }

            // Maps ServerId to a list of ServerDetails: Receiver, Sender and Domains entries for
            // active servers, and one default entry for inactive ones. The map is stored only when
            // the data was fetched fresh.
            Hashtable svrStatus = new Hashtable();
            totalCtr = arrSvr.Count;
            for (loopCtr = 0; loopCtr < totalCtr; loopCtr++)
            {
                ArrayList   serviceDetails    = new ArrayList();
                TreeNode    childNode         = new TreeNode();

                MMServerInfoEX    theServer   = new MMServerInfoEX((MMServerInfo)arrSvr[loopCtr]);
                SetServerProps(theServer, true, childNode);           
                child.Nodes.Add(childNode);
                if ( theServer.ServerId == m_requestedServerId)
                {
                    SetTreeSelection(childNode);
                }
                // Service and Domains children appear only under active servers.
                if (theServer.Active)
                {
                    ShowIndividualServer(theServer, childNode);

                    if ( callServer == 0)
                    {
                        GetServerDetails(theServer, ref serviceDetails);
                    }
                }
                else
                {
                    // This default entry is what svrStatus holds for an inactive server.
                    serviceDetails.Add(new ServerDetails());
                }
                if (callServer == 0)
                {
                    svrStatus.Add(theServer.ServerId, serviceDetails);
                }
            }
            if (callServer == 0)
            {
                AddToSession(SessionVariables.svSvcStatus, svrStatus);
            }
        }

        /// <summary>
        /// Adds a child for each service named Receiver or Sender, compared without regard to case;
        /// other services are skipped. A Domains node always follows and is selected when the
        /// requested service id is -1.
        /// </summary>
        private void ShowIndividualServer(MMServerInfoEX theServer, TreeNode nodeParent)
        {
            int  svcCount = theServer.Services.Length;
            for (int loopCtr = 0; loopCtr < svcCount; loopCtr++)
            {
                MMServiceInfoEX theSvc        = new MMServiceInfoEX(theServer.Services[loopCtr]);
                if (String.Compare(theSvc.ServiceName, "Receiver", true) == 0 ||
                    String.Compare(theSvc.ServiceName, "Sender", true) == 0)
                {
                    TreeNode    nodeSvc       = new TreeNode();
                    SetServiceProps(theServer.ServerId, theSvc, true, nodeSvc);
                    nodeParent.Nodes.Add(nodeSvc);

                    if ( theServer.ServerId == m_requestedServerId && 
                            theSvc.ServiceId == m_requestedServiceId)
                    {
                        SetTreeSelection(nodeSvc);
                    }
                }
            }
            TreeNode    nodeDomain      = new TreeNode();
            SetDomainProps(theServer.ServerId, nodeDomain);
            nodeParent.Nodes.Add(nodeDomain);
            if ( theServer.ServerId == m_requestedServerId && 
                             m_requestedServiceId == -1)
            {
                SetTreeSelection(nodeDomain);
            }

        }

        /// <summary>
        /// The caller's list is replaced through ref; without ref, the caller's serviceDetails
        /// would stay empty. Entries are added in Receiver, Sender, Domains order.
        /// </summary>
        private void GetServerDetails(MMServerInfoEX theServer, ref ArrayList ALSvcDetails)
        {
            
            // The list passed in is discarded here, not appended to.
            ALSvcDetails      = new ArrayList();

            if (theServer.Active)
            {
                PopulateReceiverDetails(theServer, ref ALSvcDetails);
                PopulateSenderDetails(theServer, ref ALSvcDetails);
                PopulateDomainDetails(theServer, ref ALSvcDetails);
            }
            else
            {
                ALSvcDetails.Add(new ServerDetails());
            }
        }

        /// <summary>
        /// Records one of four Sender outcomes: the status call failed, the service is stopped, the
        /// details call failed, or it is running, for example "Running. 3 thread(s) currently
        /// active". servers.ErrorMsg is appended to the failure texts.
        /// </summary>
        private void PopulateSenderDetails(MMServerInfoEX theServer, ref ArrayList svcDetails)
        {
            bool         bIsRunning    = false;
            ServerDetails    svcStatus = new ServerDetails();
    
            svcStatus.Category     = "Sender";
            MMConsoleServers servers  = new MMConsoleServers(Session);

            if (servers.GetServiceStatus((int)theServer.ServerId, 
                                            MMServiceEnum.mmsSender, 
                                            ref bIsRunning))
            {
                svcStatus.IsRunning        = bIsRunning;
                if(bIsRunning)
                {
                    MMSenderDetails      sndrDetails = new MMSenderDetails();
                    if ( servers.GetSenderDetails((int)theServer.ServerId, 
                                                    ref sndrDetails))
                    {
                        svcStatus.Summary  = "Running. " +
                                            sndrDetails.NumberOfThreads.ToString() +
                                            " thread(s) currently active";
                    }
                    else
                    {
                        svcStatus.Summary  = "Could not get Sender information."+
                                            servers.ErrorMsg;
                    }
                }
                else
                {
                    svcStatus.Summary      = "Sender service is not running.";
                }
            }
            else
            {
                svcStatus.IsRunning        = false;
                svcStatus.Summary          = "Could not get Sender service status. " +
                                            servers.ErrorMsg;
            }
            svcDetails.Add(svcStatus);
        }


        /// <summary>
        /// Follows the same flow as PopulateSenderDetails, for the Receiver service.
        /// </summary>
        private void PopulateReceiverDetails(MMServerInfoEX theServer, ref ArrayList svcDetails)
        {
            bool         bIsRunning    = false;
            ServerDetails    svcStatus = new ServerDetails();
            
            svcStatus.Category         = "Receiver";
            MMConsoleServers servers   = new MMConsoleServers(Session);
            if (servers.GetServiceStatus((int)theServer.ServerId, 
                                            MMServiceEnum.mmsReceiver, 
                                            ref bIsRunning))
            {
                svcStatus.IsRunning        = bIsRunning;
                if(bIsRunning)
                {
                    MMReceiverDetails      rcvrDetails = new MMReceiverDetails();
                    if ( servers.GetReceiverDetails((int)theServer.ServerId, 
                                                    ref rcvrDetails))
                    {
                        svcStatus.Summary  = "Running. " +
                                            rcvrDetails.NumberOfThreads.ToString() +
                                            " thread(s) currently active";
                    }
                    else
                    {
                        svcStatus.Summary  = "Could not get Receiver information."+
                                            servers.ErrorMsg;
                    }
                }
                else
                {
                    svcStatus.Summary      = "Receiver service is not running.";
                }
            }
            else
            {
                svcStatus.IsRunning        = false;
                svcStatus.Summary          = "Could not get Receiver service status. " +
                                            servers.ErrorMsg;
            }
            svcDetails.Add(svcStatus);
        }

        /// <summary>
        /// Checks the Sender service status, then counts the Sender's queued domains; 5 domains
        /// give "5 domain(s) awaiting delivery.". DomainList is set to an empty ArrayList and
        /// nothing is added to it here.
        /// </summary>
        private void PopulateDomainDetails(MMServerInfoEX theServer, ref ArrayList svcDetails)
        {
            bool            bIsRunning    = false;
            ServerDetails   svcStatus     = new ServerDetails();
            
            svcStatus.Category            = "Domains"; 
            svcStatus.DomainList          = new ArrayList();

            MMConsoleServers servers      = new MMConsoleServers(Session);

            if (servers.GetServiceStatus((int)theServer.ServerId, 
                                            MMServiceEnum.mmsSender, 
                                            ref bIsRunning))
            {
                svcStatus.IsRunning        = bIsRunning;
                if(bIsRunning)
                {
                    ArrayList   arrDomains   = 
                        servers.GetSenderDomainList((int)theServer.ServerId);
                    // Success is judged by an empty ErrorMsg, not by the returned list.
                    if ( servers.ErrorMsg.Length == 0)
                    {
                        svcStatus.Summary  = arrDomains.Count.ToString() + 
                                            " domain(s) awaiting delivery.";
                    }
                    else
                    {
                        svcStatus.Summary  = "Unable to get queued domains." +
                                            servers.ErrorMsg;
                    }
                }
                else
                {
                    svcStatus.Summary      = "Sender service is not running.";
                }
            }
            else
            {
                svcStatus.IsRunning        = false;
                svcStatus.Summary          = "Could not get Sender service status. " +
                                            servers.ErrorMsg;
            }

            svcDetails.Add(svcStatus);
        }


        #region Web Form Designer Generated Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        override protected void OnInit(System.EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            this.InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        /// <summary>
        /// Follows a comma-separated path of node texts down from the first top-level node: "A,B"
        /// finds child A of the root, then child B of A, and selects B. Texts are compared with the
        /// HTML-encoded node text, and a segment with no matching child ends the walk without
        /// selecting anything.
        /// </summary>
        private void NetscapeSync(string path)
        {
           int          loopCtr   = 0; 
           int          loopCtr2  = 0; 
           int          levelCount = 0;

           string       strNode;

           TreeNode     node;

            char[] delim = { ',' };
            string[] subStr = path.Split(delim);

           node = TreeView1.Nodes[0];
           for (loopCtr = 0; loopCtr < subStr.Length; loopCtr++)
           {
                strNode   = (string) subStr[loopCtr];
 
                if (node == null) return;

                // The child count is saved before scanning; if the inner loop finishes without a
                // break, loopCtr2 equals it and the walk ends.
                levelCount = node.Nodes.Count;
                for (loopCtr2 = 0; loopCtr2 < node.Nodes.Count; loopCtr2++)
                {
                    if (node.Nodes[loopCtr2].Text == strNode)
                    {
                        if (loopCtr == (subStr.Length - 1))
                        {
                            SetTreeSelection(node.Nodes[loopCtr2]);
                            return;
                        }
                        else
                        {
                            node =  node.Nodes[loopCtr2] ;
                            break;
                        }
                    }
                }
                if (loopCtr2 == levelCount) return;

           }

      }

        /// <summary>
        /// Records the indexes of expanded nodes, copies every node into a fresh TreeNode in the
        /// same order, then re-expands by the saved indexes. Because the order is identical, each
        /// index points at the matching copy. AddNodes carries over only Text, ImageUrl,
        /// NavigateUrl and Target.
        /// </summary>
        private void RebuildTree()
        {
            ArrayList expanded = new ArrayList(); 
            foreach (TreeNode mainNode in TreeView1.Nodes)
            {
                if (mainNode.Expanded) expanded.Add(mainNode.GetNodeIndex());                    
                GetExpandedIndexes(mainNode.Nodes, expanded);
            }
            // Holds on to the old nodes so they can still be read after Clear empties
            // TreeView1.Nodes.
            TreeNodeCollection nodes = 
                            (TreeNodeCollection) TreeView1.Nodes.Clone();
            TreeView1.Nodes.Clear();
            AddNodes(TreeView1.Nodes, nodes);
            foreach(string index in expanded)
            {
                TreeView1.GetNodeFromIndex(index).Expanded = true;
            }

        }

        /// <summary>
        /// Works depth-first, so each parent's index is listed before its children's.
        /// </summary>
        private void GetExpandedIndexes(TreeNodeCollection nodes, ArrayList expanded)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Expanded) expanded.Add(node.GetNodeIndex());
                GetExpandedIndexes(node.Nodes, expanded);
            }
        }
    
        /// <summary>
        /// Recursive copy that keeps the original order and nesting.
        /// </summary>
        private void AddNodes(TreeNodeCollection parent, TreeNodeCollection nodes)
        {
            TreeNode newTreeNode;
            foreach(TreeNode oldNode in nodes)
            {
                newTreeNode = new TreeNode();
                newTreeNode.Text = oldNode.Text;
                newTreeNode.ImageUrl = oldNode.ImageUrl;
                newTreeNode.NavigateUrl = oldNode.NavigateUrl;
                newTreeNode.Target = oldNode.Target;
                parent.Add(newTreeNode);
                AddNodes(newTreeNode.Nodes, oldNode.Nodes);
            }
        }
    }
}
