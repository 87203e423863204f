/*
 * Shows a panel for the selected tank decoration with its store name, the same sprite on three
 * size buttons, and actions to rescale it or take it out of the tank. The panel opens on a
 * decoration-selected event. It closes on enable, when the tank is tapped, when the view switches
 * tanks, or when a fish is selected. Hide clears the current decoration and raises the
 * decoration-info-panel-hid event.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITankDecorationResizePanel : MonoBehaviour
{
    [SerializeField]
    private GameObject m_panelRoot;

    [SerializeField]
    private Text m_itemNameText;

    [SerializeField]
    private Image m_smallImage;

    [SerializeField]
    private Image m_medImage;

    [SerializeField]
    private Image m_largeImage;

    [SerializeField]
    private Vector3 m_smallScale;

    [SerializeField]
    private Vector3 m_medScale;

    [SerializeField]
    private Vector3 m_largeScale;

    private TankItemDecoration m_currentDecoration;

	/// <summary>
	/// After rescaling, re-raises the selection event so listeners rebuild from the new size; this
	/// panel's own handler then refreshes the panel and shows it again.
	/// </summary>
	public void SmallSizeSelected()
    {
        m_currentDecoration.SetScale(m_smallScale);
        EventManager.Game.OnTankItemDecorationSelected(m_currentDecoration);
    }

    public void MediumSizeSelected()
    {
        m_currentDecoration.SetScale(m_medScale);
        EventManager.Game.OnTankItemDecorationSelected(m_currentDecoration);
    }

    public void LargeSizeSelected()
    {
        m_currentDecoration.SetScale(m_largeScale);
        EventManager.Game.OnTankItemDecorationSelected(m_currentDecoration);
    }

    public void RemoveFromTankSelected()
    {
        // Passes the decoration's id, its current tank and -999 as the destination tank index.
        GameControl.Instance.MoveDecorationToTank(m_currentDecoration.Id, m_currentDecoration.TankIndex, -999);
        EventManager.Game.OnTankItemDecorationInfoPanelHid();
        Hide();
    }

    void OnEnable()
    {
        EventManager.Game.TankItemDecorationSelected += HandleTankItemDecorationSelected;
        EventManager.Game.TankTapped += HandleTankTapped;
        EventManager.Game.SwitchToTank += HandleSwitchToTank;
        EventManager.Game.FishSelected += HandleFishSelected;

        // Starts hidden; because Hide raises the hid event, enabling this panel also clears the
        // decoration marker that listens for it.
        Hide();
    }

    void OnDisable()
    {
        EventManager.Game.TankItemDecorationSelected -= HandleTankItemDecorationSelected;
        EventManager.Game.TankTapped -= HandleTankTapped;
        EventManager.Game.SwitchToTank -= HandleSwitchToTank;
        EventManager.Game.FishSelected -= HandleFishSelected;
    }

    // ============= INTERNAL FUNCTIONS ===============

    private void Show()
    {
        m_panelRoot.SetActive(true);
    }

    private void Hide()
    {
        // With the decoration cleared, the size and remove actions need a fresh selection before
        // they can be used.
        m_currentDecoration = null;
        m_panelRoot.SetActive(false);
        EventManager.Game.OnTankItemDecorationInfoPanelHid();
    }

    // ============ HANDLERS ==============

    private void HandleTankItemDecorationSelected(TankItemDecoration decoration)
    {
        m_currentDecoration = decoration;
        // The store definition is looked up by the decoration's ObjectType and supplies both the
        // name and the sprite.
        StoreItemDefinition storeItem = DataStorage.GetStoreItem(decoration.ObjectType);
        m_itemNameText.text = storeItem.name;

        Sprite itemSprite = StoreMenu.GetSpriteForItemDefinition(storeItem);
        m_smallImage.sprite = itemSprite;
        m_medImage.sprite = itemSprite;
        m_largeImage.sprite = itemSprite;
        Show();

    }

    private void HandleTankTapped(Vector3 tapPosWorld)
    {
        Hide();
    }

    private void HandleSwitchToTank(int tankIndex)
    {
        Hide();
    }

    private void HandleFishSelected(Fish fish)
    {
        Hide();
    }
}
