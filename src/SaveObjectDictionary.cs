using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// A saved dictionary of values found by their id, kept in the order they were added and saved in
/// chunks (see SaveObjectChunks), each chunk a JSON array of the values' ToJson().
/// </summary>
public class SaveObjectDictionary<TKey, TValue> : SaveObjectChunks<TValue> where TValue : SaveObjectDictionaryValue<TKey>
{
	public SaveObjectDictionary(int max, string key, bool isPublic)
		: base(max, key, isPublic)
	{
	}

	/// <summary>
	/// Loads the chunks prefix + 0 to prefix + (maxChunks - 1) found in the save data; fromJson
	/// builds one value from its JSON.
	/// </summary>
	public SaveObjectDictionary(int max, string key, bool isPublic, Dictionary<string, SaveValue> data, int maxChunks, Func<string, TValue> fromJson)
		: this(max, key, isPublic)
	{
		foreach (string json in LoadChunks(data, maxChunks))
		{
			foreach (JToken token in JArray.Parse(json))
			{
				TValue o = fromJson(token.ToString(Formatting.None));
				if (o != null)
				{
					Put(o);
				}
			}
		}
	}

	/// <summary>
	/// The value with this id, or null.
	/// </summary>
	public TValue GetObject(TKey id)
	{
		int i = IndexOf(id);
		return i >= 0 ? m_objects[i] : null;
	}

	public bool HasObjectKey(TKey id)
	{
		return IndexOf(id) >= 0;
	}

	/// <summary>
	/// Adds the value, or replaces the one with the same id, and sends its chunk.
	/// </summary>
	public void SetObject(TValue o)
	{
		SendChunkOf(Put(o));
	}

	/// <summary>
	/// Removes the value with this id; the values after it move up, so their chunks are sent.
	/// </summary>
	public void RemoveObjectByKey(TKey id)
	{
		int i = IndexOf(id);
		if (i < 0) return;

		m_objects.RemoveAt(i);
		SendChunksFrom(i);
	}

	protected override string ChunkToJson(List<TValue> chunk)
	{
		return "[" + string.Join(",", chunk.ConvertAll(o => o.ToJson())) + "]";
	}

	/// <summary>
	/// Replaces the value with the same id, or adds it at the end; returns its index.
	/// </summary>
	private int Put(TValue o)
	{
		int i = IndexOf(o.id);
		if (i >= 0)
		{
			m_objects[i] = o;
			return i;
		}

		m_objects.Add(o);
		return m_objects.Count - 1;
	}

	private int IndexOf(TKey id)
	{
		return m_objects.FindIndex(o => EqualityComparer<TKey>.Default.Equals(o.id, id));
	}
}
