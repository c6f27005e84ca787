using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using MMWebInterface;

namespace MMWebConsole
{
	public class GetAttachment : MMPage
	{
		/// <summary>
		/// Flat pairs: an even index holds the console type name and the next index its MIME type.
		/// </summary>
		private static readonly string[] MMTypeToMimeType = {
            "TEXT",                 "text/plain"
		};

		private int m_CurrPage = 0;
		private int m_MsgIdx = 0;
		private int m_CompIdx = 0;
		private ShowMailFrom m_showFrom;
		#region Web Form Designer generated code

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			if( Request.QueryString["MsgIdx"] == null ||
				Request.QueryString["CompIdx"] == null ||
				Request.QueryString["ShowFrom"] == null 
				)
			{
				AddToSession(SessionVariables.svCurrentError, "Badly formed request to get attachments");
				// Server.Transfer ends the current request, so the parsing below never runs
				// without all three parameters.
				Server.Transfer("Error.aspx");
			}
			m_CurrPage = (int)GetFromSession(SessionVariables.svCurrentPage);
			// A stored page of 0 is read as page 1.
			m_CurrPage = m_CurrPage == 0 ? 1 : m_CurrPage;
			m_MsgIdx = Convert.ToInt32(Request.QueryString["MsgIdx"].ToString());
			m_CompIdx = Convert.ToInt16(Request.QueryString["CompIdx"].ToString());
			m_showFrom = (ShowMailFrom)Convert.ToInt16(Request.QueryString["ShowFrom"].ToString());
			if (Request.QueryString["download"] != null)
			{
				SendComponentData();
			}
			else
			{
				GetComponentData();
			}
			// Ends the response so that no page markup follows the component bytes.
			Response.End();
		}

		private void GetComponentData()
		{
			uint				MAX_DATA_SIZE = 0x4000;

			Message		l_Msg = (Message)GetCurrentMailPage(m_showFrom, m_CurrPage)[m_MsgIdx];
			MMConsoleMails		l_Mails = new MMConsoleMails(Session);
			MessageDetails		l_msgDetails = new MessageDetails( );
			MessageDetailsContext l_msgDetailContext = new MessageDetailsContext();

			l_Mails.OpenMailDetail(l_Msg, ref l_msgDetails, ref l_msgDetailContext);
			MessageComponent	curItem = 
				l_msgDetails[(uint)m_CompIdx];
			Response.ContentType = GetMimeType(curItem);
			// The component comes from the mail, so a document shown inline is sandboxed: it runs
			// with no scripts and outside the console's origin.
			Response.AppendHeader("Content-Security-Policy", "sandbox");
			MessageComponentData mailComponentData = new MessageComponentData(MAX_DATA_SIZE);
			// The component is read in chunks of up to 0x4000 (16384) bytes, with the offset
			// advanced by the bytes each read used. If every read fills the buffer, 40000 bytes
			// take three reads: 16384, 16384 and 7232.
			try
			{
				for(uint offset = 0;
				    offset < curItem.Size;
					offset += mailComponentData.SizeUsed)
				{
					l_Mails.GetMessageComponent(ref l_msgDetailContext, curItem.Path,
												offset, MAX_DATA_SIZE, ref mailComponentData);
		            Response.BinaryWrite(mailComponentData.Bytes);
				}
			}
			finally
			{
				l_Mails.CloseMailDetail(l_msgDetailContext);
			}
		}

		private void SendComponentData()
		{
			uint				MAX_DATA_SIZE = 0x4000;

			Message		l_Msg = (Message)GetCurrentMailPage(m_showFrom, m_CurrPage)[m_MsgIdx];
			MMConsoleMails		l_Mails = new MMConsoleMails(Session);
			MessageDetails		l_msgDetails = new MessageDetails( );
			MessageDetailsContext l_msgDetailContext = new MessageDetailsContext();

			l_Mails.OpenMailDetail(l_Msg, ref l_msgDetails, ref l_msgDetailContext);
			MessageComponent	curItem = 
				l_msgDetails[(uint)m_CompIdx];
			Response.ContentType = GetMimeType(curItem);
			
			// Trim off the full path on the attachment
			string	attachmentFileName = curItem.Name;
			
			// Only the part after the last backslash is sent, so "C:\docs\report.pdf" becomes
			// "report.pdf".
			if (attachmentFileName.LastIndexOf("\\") != -1)
			{
				attachmentFileName = attachmentFileName.Substring(attachmentFileName.LastIndexOf("\\")+1); 
			}
			
			MessageComponentData mailComponentData = new MessageComponentData(MAX_DATA_SIZE);
			// The attachment disposition makes the browser save the file rather than display it.
			Response.AppendHeader("content-disposition", "attachment;filename=" + QuoteHeaderValue(attachmentFileName));
			try
			{
				for(uint offset = 0;
				    offset < curItem.Size;
					offset += mailComponentData.SizeUsed)
				{
					l_Mails.GetMessageComponent(ref l_msgDetailContext, curItem.Path,
												offset, MAX_DATA_SIZE, ref mailComponentData);
		            Response.BinaryWrite(mailComponentData.Bytes);
				}
			}
			finally
			{
				l_Mails.CloseMailDetail(l_msgDetailContext);
			}
		}

		/// <summary>
		/// Drops quotes, backslashes and control characters so the name cannot end the quoted value
		/// early. For example, a"b\c becomes "abc".
		/// </summary>
		private static string QuoteHeaderValue(string value)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length + 2);
			sb.Append('"');
			foreach (char c in value)
			{
				if (c == '"' || c == '\\' || Char.IsControl(c))
				{
					continue;
				}
				sb.Append(c);
			}
			sb.Append('"');
			return sb.ToString();
		}

		/// <summary>
		/// An explicit MIME type wins, then the type table, and anything else is sent as
		/// application/octet-stream.
		/// </summary>
		private static string GetMimeType(MessageComponent comp)
		{
			// if we've been given a mimetype we should use it
			if (comp.MimeType.Length > 0)
			{
				return comp.MimeType;
			}

			// otherwise, just try to find a mimetype in the list with the appropriate entry
			for(int i = 0; i < MMTypeToMimeType.Length; i += 2) 
			{
				if (MMTypeToMimeType[i].Equals(comp.Type))
				{
					return MMTypeToMimeType[i+1];
				}
			}
			// otherwise, give up and say it is just an unknown type of file
			return "application/octet-stream";
		}
	} // end of public class GetAttachment
} // end of namespace MMWebConsole
