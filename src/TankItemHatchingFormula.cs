/*
 * A one-shot hatching formula: on start it moves to z -320, raises the formula-used event for its
 * tank, reports two analytics events, drops out of the game's item list and plays a particle
 * effect, raising the removal event once the particles die. TankItemEggs listens for the formula
 * event and hatches eggs in the matching tank.
 */
using UnityEngine;

using System.Collections;

using System.Collections.Generic;



public class TankItemHatchingFormula : TankItem
{
	[SerializeField]
	private GameObject m_effectPrefab;

	private ParticleSystem m_particleSystem;

	void Start()
	{
		Vector3 effectPos = transform.position;
		effectPos.z = -320;
		transform.position = effectPos;

		EventManager.Game.OnHatchingFormulaUsed(TankIndex);

		AnalyticSystem.ReportEvent(
            "FT2.ACTION.USE_OTHER_CONSUMABLES",
            new Dictionary<string, object>() {
                { "itemId", "supplies_hatchingformula" },
                { "tank", TankIndex }
            }
        );

		// Egg counts come from the tank's save data, read after the formula event has been raised;
		// item types other than the three egg kinds are not counted.
		int commonEggs = 0;
		int uncommonEggs = 0;
		int rareEggs = 0;

		List<TankItemSave> items = GameSave.GetTankItemsDataForTankIndex(TankIndex);
		foreach (TankItemSave item in items)
		{
			switch (item.objectType)
			{
				case "supplies_eggs_common": commonEggs++; break;
				case "supplies_eggs_uncommon": uncommonEggs++; break;
				case "supplies_eggs_rare": rareEggs++; break;
			}
		}

		AnalyticSystem.ReportEvent(
            "FT2.ACTION.USE_INSTAHATCH",
            new Dictionary<string, object>() {
                { "numCommon", commonEggs },
                { "numUncommon", uncommonEggs },
                { "numRare", rareEggs },
                { "tank", TankIndex }
            }
        );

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
