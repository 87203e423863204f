/*
 * A one-shot medicine: on start it raises the medicine-used event for its tank, drops out of the
 * game's item list and plays a particle effect. A coroutine checks the particles each frame and
 * raises the removal event once they have died.
 */
using UnityEngine;

using System.Collections;

using System.Collections.Generic;



public class TankItemMedicine : TankItem
{
	[SerializeField]
	private GameObject m_effectPrefab;

	private ParticleSystem m_particleSystem;

	void Start()
	{
		EventManager.Game.OnMedicineUsed(TankIndex);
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
