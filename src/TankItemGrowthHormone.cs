/*
 * A one-shot growth hormone: it moves forward to z -320, raises the hormone-used event with its
 * tank and that adjusted position, and drops out of the game's item list. A particle effect plays,
 * and the removal event is raised once a per-frame check finds the particles dead.
 */
using UnityEngine;

using System.Collections;

using System.Collections.Generic;



public class TankItemGrowthHormone : TankItem
{
	[SerializeField]
	private GameObject m_effectPrefab;

	private ParticleSystem m_particleSystem;

	void Start()
	{
		Vector3 effectPos = transform.position;
		effectPos.z = -320;
		transform.position = effectPos;

		EventManager.Game.OnGrowthHormoneUsed(TankIndex, transform.position);
		GameControl.Instance.RemoveTankItem(this, false);

		CreateEffect();

		StartCoroutine(_WaitForParticlesToDie());
	}

	void CreateEffect()
	{
		GameObject effect = GameObject.Instantiate<GameObject>(m_effectPrefab);
		effect.transform.SetParent(transform);
		effect.transform.localPosition = Vector3.zero;
		m_particleSystem = effect.GetComponent<ParticleSystem>();
	}

	IEnumerator _WaitForParticlesToDie()
	{
		while (true)
		{

			if (!m_particleSystem.IsAlive())
			{
				EventManager.Game.OnTankItemRemoved(this);
				yield break;
			}

			yield return 0;
		}
	}
}
