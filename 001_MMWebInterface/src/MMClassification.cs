/*
 * Wraps a native classification record as a managed object that sorts by name.
 */
using System;
using LantaLia.RPCClient;
using Microsoft.VisualC;

namespace MMWebInterface
{
	/// <summary>
	/// Summary description for MMClassification.
	/// </summary>
	[MiscellaneousBits(0x1)]
	public class MMClassification : System.IComparable
	{
		/// <summary>
		/// Copies the code, id and name, and casts the integer type to ActionType without a range
		/// check; the name must be a null-terminated wide string.
		/// </summary>
		public static unsafe implicit operator MMClassification(ClassificationInfo *pCopyFrom)
		{
			// Get all the info
			MMClassification classification = new MMClassification();
			classification.m_code                 = pCopyFrom->m_code;
			classification.m_id                   = pCopyFrom->m_id;
			classification.m_type                 = (ActionType)pCopyFrom->m_type;
			classification.m_name                = new string(pCopyFrom->m_wStrName);
			return classification;
		}

		private int    m_id;
		private string m_name;
		private ActionType m_type;
		private int    m_code;

		public int ID
		{
			get
			{
				return m_id;
			}
		}

		public string Name
		{
			get
			{
				return m_name;
			}
		}


		public int Code
		{
			get
			{
				return m_code;
			}
		}

		public ActionType Type
		{
			get
			{
				return m_type;
			}
		}
		
		#region IComparable Members
		/// <summary>
		/// Orders by name with string.CompareTo, which is culture-sensitive. An argument of another
		/// type throws InvalidCastException, and a null argument or a null name on either side
		/// throws NullReferenceException.
		/// </summary>
		public virtual int CompareTo(object o)
		{
			MMClassification that = (MMClassification) o;
			return (m_name.CompareTo(that.m_name));
		}
		#endregion
	};
}
