/*
 * Shows a tip popup the first time TankSystem raises OnUsedMedicine. The trigger is recorded with
 * GameSave.TriggerOnce so that later HasTriggeredOnce checks skip it. Start hides the popup and
 * subscribes; OnDestroy unsubscribes.
 */
using UnityEngine;

public class MedicineTipPopup : MonoBehaviour
{
    private static MedicineTipPopup s_instance;
    public static MedicineTipPopup Instance {get {return s_instance;}}
    
    private bool m_bAwaking;
    private bool IsShowing = false;

    void Awake()
    {
        m_bAwaking = true;
        s_instance = this;
        m_bAwaking = false;
    }

    void Start()
    {
        Hide();
        TankSystem.OnUsedMedicine += Show;
    }

    public void Hide()
    {
        IsShowing = false;
        gameObject.SetActive(false);
    }

    private void Show()
    {
        if (!GameSave.HasTriggeredOnce("MedicineTipPopup"))
        {
            GameSave.TriggerOnce("MedicineTipPopup");
            // The handler removes itself, so later medicine events in this session no longer reach
            // it.
            TankSystem.OnUsedMedicine -= Show;
            IsShowing = true;
            gameObject.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        TankSystem.OnUsedMedicine -= Show;
    }
}
