/*
 * A tips panel opened by OpenSolutionCenter, which a damage row raises, showing only the category
 * for that damage type and closing through CloseSolutionCenter. Awake hides the panel, subscribes
 * to both events and has each category subscribe to the supply-store close event; OnDestroy undoes
 * both.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class AutopsySolutionCenter : MonoBehaviour
{
    #region SERIALIZED_FIELDS

    [SerializeField]
    private AutopsySolutionCenterCategory m_environmentDamageRoot;
    [SerializeField]
    private AutopsySolutionCenterCategory m_overfedDamageRoot;
    [SerializeField]
    private AutopsySolutionCenterCategory m_ickDamageRoot;
    [SerializeField]
    private AutopsySolutionCenterCategory m_fungalDamageRoot;
    [SerializeField]
    private AutopsySolutionCenterCategory m_starvationDamageRoot;

    #endregion

    #region PUBLIC_METHODS

    /// <summary>
    /// Only raises the event; HandleCloseSolutionCenter does the hiding.
    /// </summary>
    public void SelectClose()
    {
        EventManager.Autopsy.OnCloseSolutionCenter();
    }

    #endregion

    #region PRIVATE_METHODS

    /// <summary>
    /// Subscriptions are made here so the handlers stay attached while the object is inactive and
    /// can activate it.
    /// </summary>
    void Awake()
    {
        gameObject.SetActive(false);
        EventManager.Autopsy.OpenSolutionCenter += HandleOpenSolutionCenter;
        EventManager.Autopsy.CloseSolutionCenter += HandleCloseSolutionCenter;
        
        m_environmentDamageRoot.RegisterEvents();
        m_overfedDamageRoot.RegisterEvents();
        m_ickDamageRoot.RegisterEvents();
        m_fungalDamageRoot.RegisterEvents();
        m_starvationDamageRoot.RegisterEvents();
    }

    void OnDestroy()
    {
        EventManager.Autopsy.OpenSolutionCenter -= HandleOpenSolutionCenter;
        EventManager.Autopsy.CloseSolutionCenter -= HandleCloseSolutionCenter;
        
        m_environmentDamageRoot.UnregisterEvents();
        m_overfedDamageRoot.UnregisterEvents();
        m_ickDamageRoot.UnregisterEvents();
        m_fungalDamageRoot.UnregisterEvents();
        m_starvationDamageRoot.UnregisterEvents();
    }

    /// <summary>
    /// Exactly one category matches the type and is activated, which makes it refresh its items;
    /// the other four are deactivated before the panel is shown.
    /// </summary>
    private void HandleOpenSolutionCenter(Autopsy.DamageType damageType)
    {
        m_environmentDamageRoot.SetActive(damageType == Autopsy.DamageType.Environment);
        m_overfedDamageRoot.SetActive(damageType == Autopsy.DamageType.Overfed);
        m_ickDamageRoot.SetActive(damageType == Autopsy.DamageType.Ick);
        m_fungalDamageRoot.SetActive(damageType == Autopsy.DamageType.Fungal);
        m_starvationDamageRoot.SetActive(damageType == Autopsy.DamageType.Starvation);

        gameObject.SetActive(true);
        GameSystem.AddBackButtonListener(gameObject);
    }

    private void HandleCloseSolutionCenter()
    {
        gameObject.SetActive(false);
        GameSystem.RemoveBackButtonListener(gameObject);
    }

    private void BackButtonPressed()
    {
        SelectClose();
    }

    #endregion
}
