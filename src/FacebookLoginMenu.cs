/*
 * Menu offering two choices, override or resume. PromptForFacebookOverride stores a callback and
 * opens the menu through MenuController. Each button answers the callback with true or false and
 * clears it, so it fires at most once, then closes the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FacebookLoginMenu : MenuBase
{
    private static FacebookLoginMenu s_instance = null;
    
    private Action<bool> m_overrideAction;


    protected override void OnAwake()
    {
        // OnAwake runs only once the animator is initialised; prompts made before then are ignored
        // because s_instance is still null.
        s_instance = this;
    }

    private void OnDestroy()
    {
        s_instance = null;
    }

    public static void PromptForFacebookOverride(Action<bool> overrideAction = null)
    {
        if (s_instance == null) return;
        s_instance.m_overrideAction = overrideAction;
        MenuController.Show(s_instance, new object[0]);
    }

    public void HandleOverride()
    {
        if (m_overrideAction != null)
            m_overrideAction(true);
        m_overrideAction = null;
        this.Hide();
    }

    public void HandleResume()
    {
        if (m_overrideAction != null)
            m_overrideAction(false);
        m_overrideAction = null;
        this.Hide();
    }
}
