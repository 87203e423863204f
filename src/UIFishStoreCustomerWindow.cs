/*
 * Fills a customer panel from the selected store peep: the male or female Spine figure with the
 * peep's skin, plus its name, profession and thought icon. OnEnable subscribes and then asks the
 * spawner for a random peep. Later state changes of that same peep refresh only the thought icon.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class UIFishStoreCustomerWindow : MonoBehaviour
{
	[SerializeField]
	private SkeletonGraphic			m_maleGraphic			= null;
	[SerializeField]
	private SkeletonGraphic			m_femaleGraphic			= null;
	[SerializeField]
	private Text					m_name					= null;
	[SerializeField]
	private Text					m_profession			= null;
	[SerializeField]
	private Image					m_thoughtIcon			= null;

	FishStorePeep					m_peep;


	void OnEnable()
	{
		EventManager.FishStore.PeepSelected += this.HandlePeepSelected;
		EventManager.FishStore.PeepChangedState += this.HandlePeepChangedState;

		// Runs after subscribing, so a PeepSelected raised by this call reaches
		// HandlePeepSelected.
		FishStorePeepSpawner.SelectRandomPeep();
	}

	void OnDisable()
	{
		EventManager.FishStore.PeepSelected -= this.HandlePeepSelected;
		EventManager.FishStore.PeepChangedState -= this.HandlePeepChangedState;
	}
	
	private void HandlePeepSelected(FishStorePeep peep)
	{
		// Clears the flag on the previously shown peep, so this window keeps at most one peep
		// marked selected.
		if(m_peep != null)
		{
			m_peep.Selected = false;
		}
		
		m_peep = peep;
		m_peep.Selected = true;
		
		if(m_peep.Gender == SexType.MALE)
		{
			m_femaleGraphic.gameObject.SetActive(false);
			m_maleGraphic.gameObject.SetActive(true);
			m_maleGraphic.Skeleton.SetSkin(m_peep.Skin);
			// Resetting to the setup pose after SetSkin makes the slots show the new skin's
			// attachments.
			m_maleGraphic.Skeleton.SetToSetupPose();
		}
		else
		{
			m_maleGraphic.gameObject.SetActive(false);
			m_femaleGraphic.gameObject.SetActive(true);
			m_femaleGraphic.Skeleton.SetSkin(m_peep.Skin);
			m_femaleGraphic.Skeleton.SetToSetupPose();
		}
	
		m_name.text = m_peep.Name;
		m_profession.text = m_peep.Profession;

        m_thoughtIcon.sprite = m_peep.GetThoughtSprite();
		// Resizes the image to the sprite, so each thought sprite keeps its own pixel size.
		m_thoughtIcon.SetNativeSize();
	}

	private void HandlePeepChangedState(FishStorePeep peep)
	{
		if(peep != m_peep)
		{
			return;
		}

		m_thoughtIcon.sprite = m_peep.GetThoughtSprite();
		m_thoughtIcon.SetNativeSize();
	}
}
