/*
 * A one-shot food item: on start it raises the food-dropped event for its tank and position,
 * leaves the game's item list, plays a sound, moves forward to z -300 and plays a particle effect.
 * A coroutine polls every frame until the particles die, then raises the removal event.
 */
using UnityEngine;

using System.Collections;

using System.Collections.Generic;



public class TankItemFood : TankItem
{
	[SerializeField]
	private GameObject m_effectPrefab;

	private ParticleSystem m_particleSystem;

	void Start()
	{
		EventManager.Game.OnFoodDropped(TankIndex, transform.position);
		GameControl.Instance.RemoveTankItem(this, false);

		SoundController.PlayEffect("feeding");

		transform.position = new Vector3(transform.position.x, transform.position.y, -300);

		CreateEffect();

		StartCoroutine(_WaitForParticlesToDie());
	}

	void CreateEffect()
	{
		GameObject effect = GameObject.Instantiate<GameObject>(m_effectPrefab);
		effect.transform.SetParent(transform);
		effect.transform.localPosition = Vector3.zero;
		m_particleSystem = effect.GetComponent<ParticleSystem>();
		// Starts the effect if the prefab is not already playing it.
		if (!m_particleSystem.isPlaying)
		{
			m_particleSystem.Play();
		}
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
