/*
 * Shows a tab button as selected or normal by activating one of its two visual roots and
 * deactivating the other.
 */
using UnityEngine;

public class UISpeciesSectionButton : MonoBehaviour
{
	[SerializeField]
	private GameObject m_normalRoot;

	[SerializeField]
	private GameObject m_selectedRoot;

	public void Select()
	{
		m_normalRoot.SetActive(false);
		m_selectedRoot.SetActive(true);
	}

	public void Deselect()
	{
		m_normalRoot.SetActive(true);
		m_selectedRoot.SetActive(false);
	}
}
