/*
 * Hides this object by lifting it 10000 units above its resting local position until at least one
 * fish has been sold, checking again on every enable and every sale.
 */
using UnityEngine;

public class UISpeciesPriceSetter : MonoBehaviour
{
	private Vector3 m_normalPosition;

	private void Awake()
	{
		m_normalPosition = base.transform.localPosition;
	}

	private void OnEnable()
	{
		base.transform.localPosition = m_normalPosition + ((GameSave.FishSold > 0) ? Vector3.zero : (Vector3.up * 10000f));
		EventManager.FishStore.FishSold += HandleFishSold;
	}

	private void OnDisable()
	{
		EventManager.FishStore.FishSold -= HandleFishSold;
	}

	private void HandleFishSold(FishStoreFish fish)
	{
		base.transform.localPosition = m_normalPosition + ((GameSave.FishSold > 0) ? Vector3.zero : (Vector3.up * 10000f));
	}
}
