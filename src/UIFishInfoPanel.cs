/*
 * Controls the info panel for the fish the player selects, driven by game events. Selecting a fish
 * shows it in the normal panel, and Update refreshes it about once a second; deselection, tank
 * taps, tank switches, decoration selection or removal of the shown fish hide it. The button
 * handlers act on the shown fish: delete it, move it to a store tank for selling, open its
 * autopsy, or raise next/previous selection events.
 */
using UnityEngine;

public class UIFishInfoPanel : MonoBehaviour
{
    [SerializeField]
    private UIFishInfoPanelImp m_normalFishInfoPanel = null;

    [SerializeField]
    private UIFishInfoPanelImp m_magicFishInfoPanel = null;

    [SerializeField]
    private GameObject m_nextFishButton = null;

    [SerializeField]
    private GameObject m_previousFishButton = null;

    /// <summary>
    /// Fish currently displayed; null means hidden, which also stops the refresh in Update.
    /// </summary>
    private Fish m_lastFishShown = null;
    private float m_lastUpdateTime = 0.0f;

    private UIFishInfoPanelImp m_panelBeingShown = null;

    public void DeleteFishSelected()
    {
        if (m_lastFishShown != null)
        {
            // Fish with no health are flushed at once; living fish need a yes/no confirmation,
            // where button 0 confirms. Both paths then move on to the next fish.
            if (m_lastFishShown.Health <= 0)
            {
                SoundController.Play("SFX_ToiletFlush");
                GameControl.Instance.DeleteFish(m_lastFishShown.Id);
                NextFishSelected();
            }
            else
            {
                SoundController.Play("SFX_TapButton2");
                AlertPop.ShowYesNo(
                    "deleteFish",
                    "Delete Fish?",
                    "Are you sure you want to delete this fish?",
                    (string id, int button) => {
                        if (button == 0)
                        {
                            SoundController.Play("SFX_ToiletFlush");
                            GameControl.Instance.DeleteFish(m_lastFishShown.Id);
                            NextFishSelected();
                        }
                    },
                    false,
                    AlertType.NoScroll,
                    400
                );
            }
        }
    }

    public void SellFishSelected()
    {
        SoundController.Play("SFX_TapButton1");

        // The tap sound plays before these checks, so it is heard even when nothing is sold. A
        // fish already in tank -2 or -3, the two tanks it can be sold into, is left alone.
        if (m_lastFishShown == null) return;
        if (m_lastFishShown.TankIndex == -2 ||
            m_lastFishShown.TankIndex == -3) return;

        var storeTank = GameSave.GetFishDataListForTankIndex(-2);
        var storeCount = storeTank.Count;
        var storeTank2 = GameSave.GetFishDataListForTankIndex(-3);
        var storeCount2 = storeTank2.Count;

        // While the sell tutorial step is active, a fish can only be sold when both store tanks
        // are empty.
        if (GameSave.GetTutorialState(TutorialStepId.WaitToSellFish) == TutorialStepData.TutorialState.Active)
        {
            if (storeCount + storeCount2 > 0)
            {
                AlertPop.ShowAlert("notTooManyFishToSell",
                    "TUTORIAL",
                    "Let's stick to one fish for now!\nHead to your store below to start selling!",
                    null, false, AlertType.NoScroll, 400);
                return;
            }
        }

        var storeTankData = GameSave.Tanks.GetObjects().Find(x => x.tankIndex == -2);
        var storeTankData2 = GameSave.Tanks.GetObjects().Find(x => x.tankIndex == -3);

        // Tank -2 is filled first; tank -3 is used only when -2 is full, -3 has room and the
        // selling-tank upgrade is owned. When neither qualifies the fish stays where it is.
        if (storeCount < storeTankData.capacity)
        {
            GameControl.Instance.CheckThenMoveFishToTank(m_lastFishShown.Id, m_lastFishShown.TankIndex, -2);
            NextFishSelected();
        }
        else if (storeCount2 < storeTankData2.capacity && GameSave.IsInventoryItemAcquired("upgrade_sellingtank"))
        {
            GameControl.Instance.CheckThenMoveFishToTank(m_lastFishShown.Id, m_lastFishShown.TankIndex, -3);
            NextFishSelected();
        }
    }

    public void AutopsySelected()
    {
        SoundController.Play("SFX_TapButton1");
        EventManager.Autopsy.OnOpenAutopsy(m_lastFishShown);
    }

    public void NextFishSelected()
    {
        SoundController.Play("SFX_TapButton1");
        EventManager.Game.OnSelectNextFish();
    }

    public void PreviousFishSelected()
    {
        SoundController.Play("SFX_TapButton1");
        EventManager.Game.OnSelectPreviousFish();
    }

    void OnEnable()
    {
        EventManager.Game.FishSelected += HandleFishSelected;
        EventManager.Game.FishDeselected += HandleFishDeselected;
        EventManager.Game.FishWasRemovedFromTank += HandleFishWasRemovedFromTank;
        EventManager.Game.TankTapped += HandleTankTapped;
        EventManager.Game.SwitchToTank += HandleSwitchToTank;
        EventManager.Game.TankItemDecorationSelected += Game_TankItemDecorationSelected;

        // Subscribing and then hiding means every enable starts empty; Hide also raises the
        // panel-hid event here.
        Hide();
    }

    void Game_TankItemDecorationSelected(TankItemDecoration tankItemDecoration)
    {
        Hide();
    }

    void OnDisable()
    {
        EventManager.Game.FishSelected -= HandleFishSelected;
        EventManager.Game.FishDeselected -= HandleFishDeselected;
        EventManager.Game.FishWasRemovedFromTank -= HandleFishWasRemovedFromTank;
        EventManager.Game.TankTapped -= HandleTankTapped;
        EventManager.Game.SwitchToTank -= HandleSwitchToTank;
        EventManager.Game.TankItemDecorationSelected -= Game_TankItemDecorationSelected;
    }

    private void Update()
    {
        // Re-fills the same panel at most once per second so age, health and food stay current
        // while selected.
        if (m_lastFishShown != null && Time.time > (m_lastUpdateTime + 1.0f))
        {
            m_panelBeingShown.Show(m_lastFishShown);
            m_lastUpdateTime = Time.time;
        }
    }

    void HandleFishSelected(Fish fish)
    {
        m_normalFishInfoPanel.gameObject.SetActive(true);
        m_lastFishShown = fish;
        m_panelBeingShown = m_normalFishInfoPanel;
        m_panelBeingShown.Show(fish);
        // Next/previous buttons are hidden for fish with tank index -1.
        m_nextFishButton.SetActive(fish.TankIndex != -1);
        m_previousFishButton.SetActive(fish.TankIndex != -1);
        m_lastUpdateTime = Time.time;
    }

    void HandleFishDeselected(Fish fish)
    {
        Hide();
    }

    void HandleFishWasRemovedFromTank(int fishId, TankSystem tankSystem)
    {
        if (m_lastFishShown == null) return;
        if (fishId == m_lastFishShown.Id)
        {
            Hide();
        }
    }

    void HandleTankTapped(Vector3 tapPosWorld)
    {
        Hide();
    }

    void HandleSwitchToTank(int tankIndex)
    {
        Hide();
    }

    void Hide()
    {
        m_lastFishShown = null;
        m_normalFishInfoPanel.gameObject.SetActive(false);
        // The magic panel is only ever deactivated here; showing always goes through the normal
        // panel.
        m_magicFishInfoPanel.gameObject.SetActive(false);
        m_nextFishButton.SetActive(false);
        m_previousFishButton.SetActive(false);
        EventManager.Game.OnFishInfoPanelHid();
    }
}
