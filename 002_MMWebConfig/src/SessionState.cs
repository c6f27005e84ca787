namespace MMWebConfig
{
	/// <summary>
	/// Session-state storage chosen in the advanced settings form.
	/// </summary>
	public enum SessionState
	{
		ssInProc,
		ssStateServer,
		ssSQL,
		/// <summary>A mode the form has no button for (Off, Custom): kept as it is.</summary>
		ssOther
	}
}
