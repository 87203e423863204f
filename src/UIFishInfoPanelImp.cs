/*
 * Fills one fish info panel's labels, meters and buttons from a Fish. Show stores the fish and
 * rebuilds everything, so calling it again refreshes the panel with current values.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIFishInfoPanelImp : MonoBehaviour
{
    [SerializeField]
    private Text m_fishNameText = null;
    [SerializeField]
    private Text m_statusText = null;
    [SerializeField]
    private Text m_ageText = null;
    [SerializeField]
    private Text m_rarityText = null;
    [SerializeField]
    private Text m_priceText = null;
    [SerializeField]
    private GameObject m_healthMeterRoot = null;
    [SerializeField]
    private GameObject m_foodMeterRoot = null;
    [SerializeField]
    private Image m_healthMeter = null;
    [SerializeField]
    private Image m_foodMeter = null;
    [SerializeField]
    private Image m_coinImage = null;
    [SerializeField]
    private Text m_coinText = null;
    [SerializeField]
    private GameObject m_autopsyButton = null;

    private Fish m_fish;

    public void Show(Fish fish)
    {
        m_fish = fish;
        UpdateAppearance();
    }

    private void UpdateAppearance()
    {
        // Until the fish reaches ageUntilAdult, a stage label replaces the name and the price
        // shows "?"; adults show the name from body and fin type and their breed price.
        if (m_fish.Age < GameSettings.ageUntilTeen)
        {
            m_fishNameText.text = ScriptLocalization.fishpanel.baby;
            m_priceText.text = "?";
        }
        else if (m_fish.Age < GameSettings.ageUntilAdult)
        {
            m_fishNameText.text = ScriptLocalization.fishpanel.juvenile;
            m_priceText.text = "?";
        }
        else
        {
            // The fish is an adult - show its name
            m_fishNameText.text = DataStorage.FishDefs.GetName(m_fish.BodyType, m_fish.FinType, false);
            m_priceText.text = GameSave.GetBreedPrice(m_fish.BodyType, m_fish.FinType).ToString();
        }

        // Show the fish's status. Normally it should say NORMAL;
        // but if it's infected, it should say FUNGUS or ICH.
        if (m_fish.Infested > 0)
        {
            // Infested value 1 shows fungal and any other positive value shows ick; infection
            // takes precedence over pregnancy.
            m_statusText.text = (m_fish.Infested == 1) ? ScriptLocalization.fishstate.fungal : ScriptLocalization.fishstate.ick;
        }
        else if (m_fish.IsPregnant)
        {
            // The minutes come from GetPregnancyTime, rounded down.
            m_statusText.text = ScriptLocalization.fishstate.pregnant + " (" + GetPregnancyTime() + "m)";
        }
        else
        {
            m_statusText.text = "NORMAL";
        }

        // Show the fish's rarity.
        int rarity = DataStorage.FishDefs.GetRarity(m_fish.BodyType, m_fish.FinType);
        // Only rarities 0, 1 and 2 have a label; any other value leaves the text the panel last
        // showed.
        if (rarity == 0)
        {
            m_rarityText.text = ScriptLocalization.ui.common;
        }
        else if (rarity == 1)
        {
            m_rarityText.text = ScriptLocalization.ui.uncommon;
        }
        else if (rarity == 2)
        {
            m_rarityText.text = ScriptLocalization.ui.rare;
        }

        // Show the fish's age.
        m_ageText.text = m_fish.Age.ToString();

        // Show the fish's health in a [0, 1] range
        // 0: dead
        // 1: perfect health
        m_healthMeter.fillAmount = (float)m_fish.Health / (float)GameSettings.maxHealth;

        // Show the fish's food in a [0, 1] range
        m_foodMeter.fillAmount = m_fish.Food / 100.0f;

        // Health of exactly 0 overrides the status set above with the dead label, hides coin and
        // meters and shows the autopsy button; any other value restores them.
        if (m_fish.Health == 0)
        {
            m_statusText.text = ScriptLocalization.fishstate.dead;
            m_coinImage.gameObject.SetActive(false);
            m_coinText.gameObject.SetActive(false);
            m_healthMeterRoot.SetActive(false);
            m_foodMeterRoot.SetActive(false);
            m_autopsyButton.SetActive(true);
        }
        else
        {
            m_coinImage.gameObject.SetActive(true);
            m_coinText.gameObject.SetActive(true);
            m_healthMeterRoot.SetActive(true);
            m_foodMeterRoot.SetActive(true);
            m_autopsyButton.SetActive(false);
        }
    }

    // Gets the pregnancy time in whole minutes.
    private int GetPregnancyTime()
    {
        // Example: AgeToBirth 10, Age 8, secondsPerAge 60 and SecondsAccumulated 30 give 2 × 60 −
        // 30 = 90 seconds, which integer division turns into 1 minute.
        int ageInHoursToBirth = m_fish.AgeToBirth - m_fish.Age;
        int secondsToBirth = ageInHoursToBirth * GameSettings.secondsPerAge - m_fish.SecondsAccumulated;
        int minutesToBirth = secondsToBirth / 60;

        return minutesToBirth;
    }
}
