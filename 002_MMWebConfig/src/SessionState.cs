namespace MMWebConfig
{
	/// <summary>
	/// Session-state storage chosen in the advanced settings form.
	/// </summary>
	public enum SessionState
	{
		ssInProc,
		ssStateServer,
		ssSQL
	}
}
