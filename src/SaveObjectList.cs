using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A saved list of objects, kept sorted by id and saved in chunks (see SaveObjectChunks).
/// </summary>
public class SaveObjectList<T, TKey> : SaveObjectChunks<T> where T : ISaveObjectListObject, IComparable<T>, IComparable<TKey>
{
	public SaveObjectList(int max, string key, bool isPublic)
		: base(max, key, isPublic)
	{
	}

	/// <summary>
	/// Loads the chunks prefix + 0 to prefix + (maxChunks - 1) found in the save data.
	/// </summary>
	public SaveObjectList(int max, string key, bool isPublic, Dictionary<string, SaveValue> data, int maxChunks)
		: this(max, key, isPublic)
	{
		foreach (string json in LoadChunks(data, maxChunks))
		{
			List<T> chunk = JsonConvert.DeserializeObject<List<T>>(json);
			if (chunk != null)
			{
				m_objects.AddRange(chunk);
			}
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
			SendChunkOf(i);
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

	protected override string ChunkToJson(List<T> chunk)
	{
		return JsonConvert.SerializeObject(chunk);
	}

	private void SetIndices(int from)
	{
		for (int i = from; i < m_objects.Count; i++)
		{
			m_objects[i].SetIndex(i);
		}
	}
}
