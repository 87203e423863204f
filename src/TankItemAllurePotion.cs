/*
 * An allure potion that stays in a tank for a limited time: when freshly created it adds a
 * particle effect and raises the potion-used event, and Update removes it once the server time
 * since placement reaches secondsToLive. A reloaded potion keeps its timer without raising the
 * event again.
 */
using UnityEngine;

using System;





public class TankItemAllurePotion : SaveableTankItem
{
	[SerializeField]
	private GameObject m_effectPrefab;

	private ParticleSystem m_particleSystem;

	protected override void OnInit(TankItemSave data, bool bFreshlyCreated)
	{
		base.OnInit(data, bFreshlyCreated);

		// Saved x and y are kept; z is randomised in -250..-10 on each load.
		transform.localPosition = new Vector3(data.position.x, data.position.y, UnityEngine.Random.Range(-250f, -10f));

		if (bFreshlyCreated)
		{
			CreateEffect();

			EventManager.Game.OnAllurePotionUsed(TankIndex);
		}
	}

	void Update()
	{
		TimeSpan delta = GameSystem.GetCurrentServerDateTime() - Data.timePlacedInTank;
		if (delta.TotalSeconds >= Data.secondsToLive)
		{
			GameControl.Instance.RemoveTankItem(this, true);
		}
	}

	void CreateEffect()
	{
		GameObject effect = GameObject.Instantiate<GameObject>(m_effectPrefab);
		effect.transform.SetParent(transform);
		effect.transform.localPosition = Vector3.zero;
		m_particleSystem = effect.GetComponent<ParticleSystem>();
	}
}
