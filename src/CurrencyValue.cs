/// <summary>
/// A currency balance as the save controller tracks it: the local value and the part of it the
/// server does not have yet.
/// </summary>
public class CurrencyValue
{
	private int m_value;
	// The balance the server is known to hold.
	private int m_savedValue;

	public CurrencyValue(int value, int savedValue)
	{
		m_value = value;
		m_savedValue = savedValue;
	}

	public int Value
	{
		get { return m_value; }
	}

	/// <summary>
	/// What has to be added to (or, when negative, taken from) the server balance.
	/// </summary>
	public int Difference
	{
		get { return m_value - m_savedValue; }
	}

	/// <summary>
	/// Called when the difference is sent: from now on it counts as saved.
	/// </summary>
	public void Saving()
	{
		m_savedValue = m_value;
	}

	/// <summary>
	/// A local change. With alreadySaved the server made the same change itself, so the saved
	/// balance moves with it and only earlier unsent changes stay in the difference.
	/// </summary>
	public void SetValue(int value, bool alreadySaved)
	{
		if (alreadySaved)
		{
			m_savedValue += value - m_value;
		}
		m_value = value;
	}

	/// <summary>
	/// The balance the server reported: it replaces both the local and the saved value.
	/// </summary>
	public void SetServerValue(int value)
	{
		m_value = value;
		m_savedValue = value;
	}
}
