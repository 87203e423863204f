using System;

/// <summary>
/// Base of a value kept in a SaveObjectDictionary. The id is the dictionary key and is saved with
/// the rest of the value's fields.
/// </summary>
[Serializable()]
public abstract class SaveObjectDictionaryValue<TKey>
{
	public TKey id;

	public abstract string ToJson();
}
