/*
 * Shows one currency's balance as text, as "value / max" when a cap exists, and counts it up or
 * down whenever a CurrencyUpdated event reports a new amount for that currency. Each enabled
 * display joins a static list, so other code can check whether a currency is on screen and hold a
 * display's count with LockCurrency. Setup waits for DataStorage to load, then reads the cap and
 * saved balance. A count raises the earned or spent event when it finishes, or when the display is
 * disabled first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyDisplay : MonoBehaviour
{
    [SerializeField]
    private string m_currency = string.Empty;
    [SerializeField]
    private Text m_text;
    [SerializeField]
    private Image m_meter;
    [SerializeField]
    private Animator m_Animator;
    [SerializeField]
    private float m_animationTime = 1f;

    private bool m_locked = false;

    private int m_value;
    private int m_max;
    private Coroutine m_currencyCoroutine;
    private int m_currencyAnimationAmount;
    private bool m_currencyAnimationAdd = false;
    private bool m_currencyAnimationSubstract = false;

    /// <summary>
    /// Holds the enabled, set-up displays; entries are added at the end of OnEnable and removed in
    /// OnDisable, and AddToList skips duplicates.
    /// </summary>
    private static List<CurrencyDisplay> s_currencyDisplayList = new List<CurrencyDisplay>();

    public static void AddToList(CurrencyDisplay display)
    {
        if (!s_currencyDisplayList.Contains(display))
        {
            s_currencyDisplayList.Add(display);
        }
    }

    public static void RemoveFromList(CurrencyDisplay display)
    {
        if (s_currencyDisplayList.Contains(display))
        {
            s_currencyDisplayList.Remove(display);
        }
    }

    public static bool CanTriggerEventForCurrency(string currency)
    {
        if (s_currencyDisplayList == null) return false;

        for (int i = 0; i < s_currencyDisplayList.Count; i++)
        {
            if (s_currencyDisplayList[i].GetCurrency() == currency)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only the first registered display for the currency is changed. A locked count sets the
    /// Animator's Operation and then waits before counting, and the restarted coroutine counts from
    /// the amount on screen to m_value once unlocked.
    /// </summary>
    public static void LockCurrency(string currency, bool locked)
    {
        if (s_currencyDisplayList == null) return;

        for (int i = 0; i < s_currencyDisplayList.Count; i++)
        {
            if (s_currencyDisplayList[i].GetCurrency() == currency)
            {
                s_currencyDisplayList[i].m_locked = locked;
                s_currencyDisplayList[i].DoAnimation();
                return;
            }
        }
    }

    public string GetCurrency()
    {
        return m_currency;
    }

    private void OnEnable()
    {
        // Before definitions load, setup is deferred: HandleDefinitionsLoaded reruns this method,
        // so the display is neither registered nor subscribed to currency updates until then.
        if(!DataStorage.Loaded)
        {
            EventManager.Load.DefinitionLoaded += HandleDefinitionsLoaded;
            return;
        }

        if (DataStorage.MainControl.CurrenciesMaximum.ContainsKey(m_currency))
        {
            m_max = DataStorage.MainControl.CurrenciesMaximum[m_currency];
        }
        else
        {
            // A cap of zero means no cap, and SetText then shows the bare value.
            m_max = 0;
        }

        m_value = GameSave.GetCurrency(m_currency);

        DebugTool.Log("<color=cyan>Showing</color> " + m_currency + " value: " + m_value);

        m_currencyAnimationAmount = m_value;
        SetText(m_value);

        EventManager.System.CurrencyUpdated += HandleCurrencyUpdated;

        AddToList(this);
    }

    void HandleDefinitionsLoaded()
    {
        OnEnable();
        EventManager.Load.DefinitionLoaded -= HandleDefinitionsLoaded;
    }

    private void OnDisable()
    {
        EventManager.Load.DefinitionLoaded -= HandleDefinitionsLoaded;
        EventManager.System.CurrencyUpdated -= HandleCurrencyUpdated;

        // An unfinished count still owes its earned or spent event, so it is raised here and its
        // flag cleared so it is not raised twice.
        if (m_currencyAnimationAdd)
        {
            EventManager.System.OnCurrencyEarned(m_currency);
            DebugTool.Log("<color=green>add</color> " + m_currency + " : " + m_value);
            m_currencyAnimationAdd = false;
        }
        if (m_currencyAnimationSubstract)
        {
            EventManager.System.OnCurrencySpent(m_currency);
            DebugTool.Log("<color=red>not add</color>" + m_currency + " : " + m_value);
            m_currencyAnimationSubstract = false;
        }

        RemoveFromList(this);
    }

    private void HandleCurrencyUpdated(string currency, int amount)
    {
        if (currency == m_currency)
        {
            m_value = amount;
            DoAnimation();
        }
    }

    private void SetText(int value)
    {
        if (m_text == null)
        {
            return;
        }

        if (m_max > 0)
        {
            m_text.text = Utils.NumberFormat(value) + " / " + Utils.NumberFormat(m_max);
        }
        else
        {
            m_text.text = Utils.NumberFormat(value);
        }
    }

    private void DoAnimation()
    {
        if (m_currencyCoroutine != null)
        {
            StopCoroutine(m_currencyCoroutine);
        }

        // The new count starts from m_currencyAnimationAmount, the value on screen when the
        // previous count stopped, so an interrupted count carries on from there instead of
        // jumping.
        m_currencyCoroutine = StartCoroutine(currencyAnimation(m_currencyAnimationAmount, m_value));
    }

    private IEnumerator currencyAnimation(int start, int end)
    {
        // Duration grows with the change: a difference of 8 gives (1 + 1) × 0.5 = 1 ×
        // m_animationTime, any difference of 24 or more is clamped to (3 + 1) × 0.5 = 2 ×, and no
        // change gives 0.5 ×.
        float length = (Mathf.Clamp(Mathf.Abs(end - start) * 0.125f, 0, 3) + 1) * 0.5f * m_animationTime;

        // Mathf.Sign returns 1 for zero, so an unchanged amount is handled as an add; only a drop
        // gives -1.
        int operation = (int)Mathf.Sign(end - start);

        if (operation > 0)
        {
            m_currencyAnimationAdd = true;
        }
        else if (operation < 1)
        {
            m_currencyAnimationSubstract = true;
        }

        m_Animator.SetInteger("Operation", operation);
        // The hold happens before startTime is taken, so the full duration still plays after
        // unlocking.
        while (m_locked)
        {
            yield return null;
        }

        float startTime = Time.time;
        while (Time.time - startTime < length)
        {
            m_currencyAnimationAmount = Mathf.FloorToInt(start + (end - start) * Utils.Pinch01((Time.time - startTime) / length, 2));
            SetText(m_currencyAnimationAmount);
            yield return null;
        }

        if (m_currencyAnimationAdd)
        {
            EventManager.System.OnCurrencyEarned(m_currency);
            DebugTool.Log("<color=green>add</color> " + m_currency + " : " + m_value);
            m_currencyAnimationAdd = false;
        }

        if (m_currencyAnimationSubstract)
        {
            EventManager.System.OnCurrencySpent(m_currency);
            DebugTool.Log("<color=red>not add</color> " + m_currency + " : " + m_value);
            m_currencyAnimationSubstract = false;
        }

        // The exact end value is shown last, since the floored, eased steps in the loop may stop
        // short of it.
        m_Animator.SetInteger("Operation", 0);
        m_currencyAnimationAmount = end;
        SetText(end);
        m_currencyCoroutine = null;


        yield break;
    }
}
