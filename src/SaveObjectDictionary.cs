using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// A saved dictionary of values found by their id, kept in the order they were added. It is saved
/// in chunks like SaveObjectList: the value at position i goes under the key prefix + (i / max),
/// each chunk a JSON array of the values' ToJson() ("tankItems0" holds items 0-9, ...).
/// </summary>
public class SaveObjectDictionary<TKey, TValue> where TValue : SaveObjectDictionaryValue<TKey>
{
	private int m_max;
	private string m_key;
	private bool m_isPublic;
	private List<TValue> m_objects = new List<TValue>();
	private Dictionary<TKey, TValue> m_byKey = new Dictionary<TKey, TValue>();
	// How many chunks the save holds, so that chunks a removal empties are cleared.
	private int m_chunksSaved = 0;

	public SaveObjectDictionary(int max, string key, bool isPublic)
	{
		m_max = max;
		m_key = key;
		m_isPublic = isPublic;
	}

	/// <summary>
	/// Loads the chunks prefix + 0 to prefix + (maxChunks - 1) found in the save data; fromJson
	/// builds one value from its JSON.
	/// </summary>
	public SaveObjectDictionary(int max, string key, bool isPublic, Dictionary<string, SaveValue> data, int maxChunks, Func<string, TValue> fromJson)
		: this(max, key, isPublic)
	{
		for (int i = 0; i < maxChunks; i++)
		{
			if (!data.ContainsKey(m_key + i)) continue;

			JArray chunk = JArray.Parse(data[m_key + i].GetString());
			foreach (JToken token in chunk)
			{
				TValue o = fromJson(token.ToString(Formatting.None));
				if (o == null) continue;

				if (m_byKey.ContainsKey(o.id))
				{
					m_objects[m_objects.IndexOf(m_byKey[o.id])] = o;
				}
				else
				{
					m_objects.Add(o);
				}
				m_byKey[o.id] = o;
			}
			m_chunksSaved = i + 1;
		}
	}

	/// <summary>
	/// The values, in the order they were added.
	/// </summary>
	public List<TValue> GetObjects()
	{
		return m_objects;
	}

	/// <summary>
	/// The value with this id, or null.
	/// </summary>
	public TValue GetObject(TKey id)
	{
		TValue o;
		m_byKey.TryGetValue(id, out o);
		return o;
	}

	public bool HasObjectKey(TKey id)
	{
		return m_byKey.ContainsKey(id);
	}

	/// <summary>
	/// Adds the value, or replaces the one with the same id, and sends its chunk.
	/// </summary>
	public void SetObject(TValue o)
	{
		int i;
		if (m_byKey.ContainsKey(o.id))
		{
			i = m_objects.IndexOf(m_byKey[o.id]);
			m_objects[i] = o;
		}
		else
		{
			i = m_objects.Count;
			m_objects.Add(o);
		}
		m_byKey[o.id] = o;

		SendChunk(i / m_max);
		if (i / m_max >= m_chunksSaved)
		{
			m_chunksSaved = i / m_max + 1;
		}
	}

	/// <summary>
	/// Removes the value with this id; the values after it move up, so their chunks are sent.
	/// </summary>
	public void RemoveObjectByKey(TKey id)
	{
		if (!m_byKey.ContainsKey(id)) return;

		int index = m_objects.IndexOf(m_byKey[id]);
		m_objects.RemoveAt(index);
		m_byKey.Remove(id);

		int chunks = (m_objects.Count + m_max - 1) / m_max;
		int last = Math.Max(chunks, m_chunksSaved);
		for (int c = index / m_max; c < last; c++)
		{
			SendChunk(c);
		}
		m_chunksSaved = chunks;
	}

	private void SendChunk(int c)
	{
		int start = c * m_max;
		List<string> chunk = new List<string>();
		for (int i = start; i < m_objects.Count && i < start + m_max; i++)
		{
			chunk.Add(m_objects[i].ToJson());
		}

		SaveController.UpdateKey(m_key + c, new SaveValue("[" + string.Join(",", chunk.ToArray()) + "]", m_isPublic, false));
	}
}
