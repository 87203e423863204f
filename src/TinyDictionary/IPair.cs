namespace TinyDictionary
{
	/// <summary>
	/// One key/item entry of a TinyDictionary.
	/// </summary>
	public interface IPair<TKey, TValue>
	{
		TKey key { get; set; }
		TValue item { get; set; }
	}
}
