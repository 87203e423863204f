/*
 * Warns before a magic fish is sold and runs the confirm or cancel action the caller supplies. If
 * the player has opted out, Show runs the confirm action at once. Otherwise it builds a fresh fish
 * display and texts and registers for the back button. The Yes and No handlers run their action,
 * then Hide clears the display. The opt-out flag is loaded from PlayerPrefs in Awake, and
 * HandleValueChanged flips and saves it.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System;

public class SellMagicFishWarningPopup : MonoBehaviour
{
    [SerializeField] Text m_fishNameText = null;
    [SerializeField] Text m_fishDescriptionText = null;
    [SerializeField] Toggle m_dontShowAgainToggle;
    [SerializeField] Transform m_fishRoot;
    [SerializeField] GameObject m_staticFishPrefab;
    private static SellMagicFishWarningPopup s_instance = null;
    private Action m_onConfirm;
    private Action m_onCancel;
    private bool m_bDontShowSellMagicFishWarning;
    private bool m_bAwaking;

    public static SellMagicFishWarningPopup Instance { get { return s_instance; } }

    public bool IsShowing { get; private set; }

    public void Show(FishData magicFishData, Action onConfirmAction, Action onCancelAction)
    {
        m_onConfirm = onConfirmAction;
        m_onCancel = onCancelAction;

        // If dont show again value is true, perform confirm action silently
        if (m_bDontShowSellMagicFishWarning)
        {
            // Only the confirm action runs on this path; the stored cancel action is not called
            // for this request.
            if (m_onConfirm != null)
            {
                m_onConfirm();
            }
            return;
        }

        IsShowing = true;
        gameObject.SetActive(true);

        // Cleanup old fish from slot
        for (int i = 0; i < m_fishRoot.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount does not shrink during
            // the loop and every old child is visited.
            Destroy(m_fishRoot.GetChild(i).gameObject);
        }

        // Setup fish image
        GameObject newFishDisplay = Instantiate(m_staticFishPrefab);
        // SetParent keeps the world position by default, so the local position and scale are reset
        // afterwards to place the fish at the slot's origin and scale.
        newFishDisplay.transform.SetParent(m_fishRoot);
        newFishDisplay.transform.localPosition = Vector3.zero;
        newFishDisplay.transform.localScale = Vector3.one;
        UIStaticFish staticFish = newFishDisplay.GetComponent<UIStaticFish>();
        staticFish.Init(magicFishData.bodyType, magicFishData.finType);
        newFishDisplay.transform.localScale = Vector3.one;

        // Set shown fish name & description
        m_fishNameText.text = DataStorage.FishDefs.GetName(magicFishData.bodyType, magicFishData.finType);
        // A result above -1 marks the fish as magic, and the enum value is one less than that
        // result: an index of 3 gives MagicFish value 2. For a fish that is not magic, the
        // description text keeps its previous content.
        int magicFishIndex = GameSave.IsFishMagic(magicFishData.bodyType, magicFishData.finType);
        if (magicFishIndex > -1)
        {
            MagicFish magicFish = (MagicFish)magicFishIndex - 1;
            m_fishDescriptionText.text = GameSave.GetMagicFishDescription(magicFish);
        }
        SoundController.Play("SFX_BubbleReveal");
        GameSystem.AddBackButtonListener(gameObject);
    }

    public void SelectedYesButton()
    {
        if (m_onConfirm != null)
        {
            m_onConfirm();
        }
        Hide();
    }

    public void SelectedNoButton()
    {
        if (m_onCancel != null)
        {
            m_onCancel();
        }
        Hide();
    }

    void Awake()
    {
        // Assigning isOn can raise the toggle's change callback, and without this guard
        // HandleValueChanged would flip the flag just loaded.
        m_bAwaking = true;
        s_instance = this;
        m_bDontShowSellMagicFishWarning = PlayerPrefs.GetInt("dontShowSellMagicFishWarning", 0) == 0 ? false : true;
        m_dontShowAgainToggle.isOn = m_bDontShowSellMagicFishWarning;
        m_bAwaking = false;
    }

    public void HandleValueChanged()
    {
        if (m_bAwaking)
        {
            return;
        }
        // Flips the cached flag instead of reading the toggle, so the flag stays in step only
        // while every toggle change passes through here. The saved value is 1 when opted out and 0
        // otherwise.
        m_bDontShowSellMagicFishWarning = !m_bDontShowSellMagicFishWarning;
        PlayerPrefs.SetInt("dontShowSellMagicFishWarning", m_bDontShowSellMagicFishWarning == true ? 1 : 0);
    }

    void Start()
    {
        IsShowing = false;
        gameObject.SetActive(false);
    }

    private void Hide()
    {
        // Cleanup the fish display before hiding
        for (int i = 0; i < m_fishRoot.childCount; i++)
        {
            Destroy(m_fishRoot.GetChild(i).gameObject);
        }

        gameObject.SetActive(false);
        IsShowing = false;
        GameSystem.RemoveBackButtonListener(gameObject);
    }

    private void BackButtonPressed() {
        SelectedNoButton();
    }
}
