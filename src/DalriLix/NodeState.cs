namespace DalriLix
{
	/// <summary>
	/// Where a grid node stands in a search: not reached yet, on the open list, or done.
	/// </summary>
	public enum NodeState
	{
		Untested,
		Open,
		Closed
	}
}
