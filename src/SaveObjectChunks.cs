using System;
using System.Collections.Generic;

/// <summary>
/// The chunked save behind SaveObjectList and SaveObjectDictionary, so that no stored value gets
/// large: the object at list position i goes under the key prefix + (i / max), and each chunk is a
/// JSON array of up to max objects ("fish0" holds fish 0-9, "fish1" fish 10-19, ...). A change
/// sends only the chunks it moved; a chunk left empty by a removal is sent as "[]".
/// </summary>
public abstract class SaveObjectChunks<T>
{
	private int m_max;
	private string m_key;
	private bool m_isPublic;
	// How many chunks the save holds, so that chunks a removal empties are cleared.
	private int m_chunksSaved = 0;

	protected List<T> m_objects = new List<T>();

	protected SaveObjectChunks(int max, string key, bool isPublic)
	{
		m_max = max;
		m_key = key;
		m_isPublic = isPublic;
	}

	/// <summary>
	/// The list itself, in the order it is saved.
	/// </summary>
	public List<T> GetObjects()
	{
		return m_objects;
	}

	/// <summary>
	/// The JSON of the chunks prefix + 0 to prefix + (maxChunks - 1) found in the save data.
	/// </summary>
	protected List<string> LoadChunks(Dictionary<string, SaveValue> data, int maxChunks)
	{
		List<string> chunks = new List<string>();
		for (int i = 0; i < maxChunks; i++)
		{
			if (!data.ContainsKey(m_key + i)) continue;

			chunks.Add(data[m_key + i].GetString());
			m_chunksSaved = i + 1;
		}
		return chunks;
	}

	/// <summary>
	/// One chunk as the JSON array that is saved.
	/// </summary>
	protected abstract string ChunkToJson(List<T> chunk);

	/// <summary>
	/// Sends the chunk that holds the object at this index.
	/// </summary>
	protected void SendChunkOf(int index)
	{
		int c = index / m_max;
		SendChunk(c);
		m_chunksSaved = Math.Max(m_chunksSaved, c + 1);
	}

	/// <summary>
	/// Sends the chunks from the one that holds this index on, the emptied ones included.
	/// </summary>
	protected void SendChunksFrom(int index)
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

		SaveController.UpdateKey(m_key + c, new SaveValue(ChunkToJson(chunk), m_isPublic, false));
	}
}
