using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One value for one save key. It is held as the string the back-end stores, written in the
/// invariant culture, so a value rebuilt from that string reads back the same.
/// Public values go to public user data and rank values to the player statistics.
/// </summary>
public class SaveValue
{
	private string m_value;
	private bool m_isPublic;
	private bool m_isRank;

	public SaveValue(string value, bool isPublic, bool isRank)
	{
		m_value = value;
		m_isPublic = isPublic;
		m_isRank = isRank;
	}

	public SaveValue(int value, bool isPublic, bool isRank)
		: this(value.ToString(CultureInfo.InvariantCulture), isPublic, isRank)
	{
	}

	public SaveValue(float value, bool isPublic, bool isRank)
		: this(value.ToString("R", CultureInfo.InvariantCulture), isPublic, isRank)
	{
	}

	public SaveValue(bool value, bool isPublic, bool isRank)
		: this(value ? "true" : "false", isPublic, isRank)
	{
	}

	/// <summary>
	/// Stored as JSON: {"r":..,"g":..,"b":..,"a":..}.
	/// </summary>
	public SaveValue(Color value, bool isPublic, bool isRank)
		: this("{\"r\":" + value.r.ToString("R", CultureInfo.InvariantCulture)
			+ ",\"g\":" + value.g.ToString("R", CultureInfo.InvariantCulture)
			+ ",\"b\":" + value.b.ToString("R", CultureInfo.InvariantCulture)
			+ ",\"a\":" + value.a.ToString("R", CultureInfo.InvariantCulture) + "}", isPublic, isRank)
	{
	}

	/// <summary>
	/// Stored in the round-trip format ("o"), which keeps the ticks and the kind.
	/// </summary>
	public SaveValue(DateTime value, bool isPublic, bool isRank)
		: this(value.ToString("o", CultureInfo.InvariantCulture), isPublic, isRank)
	{
	}

	/// <summary>
	/// Stored in the constant format ("c"), e.g. "1.02:03:04.5000000".
	/// </summary>
	public SaveValue(TimeSpan value, bool isPublic, bool isRank)
		: this(value.ToString("c", CultureInfo.InvariantCulture), isPublic, isRank)
	{
	}

	public string StringValue
	{
		get { return m_value; }
	}

	public bool IsPublic
	{
		get { return m_isPublic; }
	}

	public bool IsRank
	{
		get { return m_isRank; }
	}

	public string GetString()
	{
		return m_value;
	}

	public int GetInt()
	{
		return int.Parse(m_value, NumberStyles.Integer, CultureInfo.InvariantCulture);
	}

	public float GetFloat()
	{
		return float.Parse(m_value, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	public DateTime GetDate()
	{
		return DateTime.Parse(m_value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
	}

	public TimeSpan GetTimeSpan()
	{
		return TimeSpan.Parse(m_value, CultureInfo.InvariantCulture);
	}
}
