/*
 * Keeps a popup hidden until TankSystem raises OnCriticalFail, then activates it. Start hides the
 * popup and subscribes, OnDestroy unsubscribes, and the public Hide lets a button close it again.
 */
using UnityEngine;

public class CriticalFailurePopup : MonoBehaviour
{
    private static CriticalFailurePopup s_instance;
    public static CriticalFailurePopup Instance {get {return s_instance;}}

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
        TankSystem.OnCriticalFail += Show;
    }

    public void Hide()
    {
        IsShowing = false;
        gameObject.SetActive(false);
    }

    private void Show()
    {
        IsShowing = true;
        gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        TankSystem.OnCriticalFail -= Show;
    }
}
