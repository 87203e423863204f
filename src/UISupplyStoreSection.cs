/*
 * Shows the name and description of the store item chosen through the item-selected event. When
 * the event carries null, it clears the name and shows a prompt instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISupplyStoreSection : MonoBehaviour
{
	[SerializeField]
	private Text m_itemNameText;

	[SerializeField]
	private Text m_itemDescText;

	private void Start()
	{
		EventManager.SupplyStore.ItemSelected += HandleItemSelected;
	}

	private void OnDestroy()
	{
		EventManager.SupplyStore.ItemSelected -= HandleItemSelected;
	}

	private void HandleItemSelected(StoreItemDefinition itemDef)
	{
		if (itemDef != null)
		{
			// Either text field may be left unassigned, so each is checked before use.
			if (m_itemNameText != null)
			{
				m_itemNameText.text = itemDef.name;
			}
			if (m_itemDescText != null)
			{
				m_itemDescText.text = itemDef.description;
			}
		}
		else
		{
			if (m_itemNameText != null)
			{
				m_itemNameText.text = string.Empty;
			}
			if (m_itemDescText != null)
			{
				m_itemDescText.text = "Select an item to view its description";
			}
		}
	}
}
