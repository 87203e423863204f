using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A saved list of objects, kept sorted by id. It is saved in chunks so that no stored value gets
/// large: the object at list position i goes under the key prefix + (i / max), and each chunk is a
/// JSON array of up to max objects ("fish0" holds fish 0-9, "fish1" fish 10-19, ...). A change
/// sends only the chunks it moved; a chunk left empty by a removal is sent as "[]".
/// </summary>
public class SaveObjectList<T, TKey> where T : ISaveObjectListObject, IComparable<T>, IComparable<TKey>
{
	private int m_max;
	private string m_key;
	private bool m_isPublic;
	private List<T> m_objects = new List<T>();
	// How many chunks the save holds, so that chunks a removal empties are cleared.
	private int m_chunksSaved = 0;

	public SaveObjectList(int max, string key, bool isPublic)
	{
		m_max = max;
		m_key = key;
		m_isPublic = isPublic;
	}

	/// <summary>
	/// Loads the chunks prefix + 0 to prefix + (maxChunks - 1) found in the save data.
	/// </summary>
	public SaveObjectList(int max, string key, bool isPublic, Dictionary<string, SaveValue> data, int maxChunks)
		: this(max, key, isPublic)
	{
		for (int i = 0; i < maxChunks; i++)
		{
			if (!data.ContainsKey(m_key + i)) continue;

			List<T> chunk = JsonConvert.DeserializeObject<List<T>>(data[m_key + i].GetString());
			if (chunk != null)
			{
				m_objects.AddRange(chunk);
			}
			m_chunksSaved = i + 1;
		}

		m_objects.Sort();
		SetIndices(0);
	}

	/// <summary>
	/// Starts from the given objects; with sendToSave they are all sent to the save at once.
	/// </summary>
	public SaveObjectList(int max, string key, bool isPublic, List<T> objects, bool sendToSave)
		: this(max, key, isPublic)
	{
		m_objects.AddRange(objects);
		m_objects.Sort();
		SetIndices(0);

		if (sendToSave)
		{
			SendChunksFrom(0);
		}
	}

	public int Count
	{
		get { return m_objects.Count; }
	}

	public T this[int i]
	{
		get { return m_objects[i]; }
	}

	/// <summary>
	/// The list itself, in id order.
	/// </summary>
	public List<T> GetObjects()
	{
		return m_objects;
	}

	/// <summary>
	/// Binary search by id; default (null) when no object has it.
	/// </summary>
	public T GetObject(TKey id)
	{
		int low = 0;
		int high = m_objects.Count - 1;
		while (low <= high)
		{
			int mid = (low + high) / 2;
			int c = m_objects[mid].CompareTo(id);
			if (c == 0) return m_objects[mid];
			if (c < 0) low = mid + 1;
			else high = mid - 1;
		}
		return default(T);
	}

	/// <summary>
	/// Adds the object, or replaces the one with the same id, and sends the chunks that changed.
	/// </summary>
	public void SetObject(T o)
	{
		int i = m_objects.BinarySearch(o);
		if (i >= 0)
		{
			m_objects[i] = o;
			o.SetIndex(i);
			SendChunk(i / m_max);
		}
		else
		{
			i = ~i;
			m_objects.Insert(i, o);
			SetIndices(i);
			SendChunksFrom(i);
		}
	}

	/// <summary>
	/// Removes the object with the same id; the objects after it move up, so their chunks are sent.
	/// </summary>
	public void RemoveObject(T o)
	{
		int i = m_objects.BinarySearch(o);
		if (i < 0) return;

		m_objects[i].SetIndex(-1);
		m_objects.RemoveAt(i);
		SetIndices(i);
		SendChunksFrom(i);
	}

	private void SetIndices(int from)
	{
		for (int i = from; i < m_objects.Count; i++)
		{
			m_objects[i].SetIndex(i);
		}
	}

	private void SendChunksFrom(int index)
	{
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
		List<T> chunk = new List<T>();
		for (int i = start; i < m_objects.Count && i < start + m_max; i++)
		{
			chunk.Add(m_objects[i]);
		}

		SaveController.UpdateKey(m_key + c, new SaveValue(JsonConvert.SerializeObject(chunk), m_isPublic, false));
	}
}
