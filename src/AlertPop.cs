/*
 * Shows one modal alert at a time, with a title, a message in one of three layouts, and at most as
 * many buttons as the prefab provides; further requests are queued. The static helpers build label
 * and colour arrays and forward to show. When an alert is already up, show either appends the new
 * request to m_alertQueue, or, with priority, puts the current alert back at the front of the
 * queue and replaces it. A button tap runs the close callback and hides the alert, and
 * InternalHide then shows the next queued entry. Pause and Resume park the current alert at the
 * head of the queue and show it again later.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

/// <summary>
/// Holds every argument show needs, so a queued or paused alert can be replayed exactly as
/// requested.
/// </summary>
[Serializable]
public class AlertQueue
{
	public string id;
	public string title;
	public string message;
	public string[] buttons;
	public Color[] buttonsColor;
	public Action<string, int> onClose;
	public AlertType type;
	public int size;
	
	public AlertQueue(string id, string title, string message, string[] buttons, Color[] buttonColors, Action<string, int> onClose, AlertType type, int size)
	{
		this.id = id;  this.title = title;
		this.message = message; this.buttons = buttons;
		this.buttonsColor = buttonColors;
		this.onClose = onClose;
		this.type = type; this.size = size;
	}
}

public class AlertPop : MonoBehaviour
{
    [SerializeField]
    private List<RectTransform> m_buttonList;

	[SerializeField]
    private List<RectTransform> m_textButtonList;
    
    [SerializeField]
    private Text m_textTitle;

    [SerializeField]
    private Text m_textMessage, m_textWrapMessage, m_textCenteredMessage;

    [SerializeField]
    private List<Text> m_buttonTexts;


    [SerializeField]
    private RectTransform m_window;

    [SerializeField]
    private GameObject m_holderWrap, m_holderScroll, m_holderCentered;

    /// <summary>
    /// Pending alerts; index 0 is shown next. Normal requests append at the end, while priority
    /// shows and pause insert at index 0.
    /// </summary>
    private List<AlertQueue> m_alertQueue = new List<AlertQueue>();
    
    private string m_currentId = string.Empty;
    private bool m_isShowing;
    private Action<string, int> m_onCloseAction;
	/// <summary>
	/// Copy of the alert on screen; a priority show or pause pushes it back onto the queue.
	/// </summary>
	private AlertQueue currentAlert = null;

    public static AlertPop Instance { get { return s_instance; } }
    private static AlertPop s_instance = null;

    //-----------------------------------------------------------------------------------------------
    private void Awake()
    {
        // Hiding at once deactivates the popup and runs ProcessQueue on the still empty queue.
        s_instance = this;
        Hide();
    }

    private void OnDestroy()
    {
        s_instance = null;
    }

    public static bool Exists()
    {
		return s_instance != null;
    }

	public static void Destroy()
	{
		// If we don't have an [_instance] set yet then there is nothing to destroy
		if (s_instance == null)
			return;

		// Destroy the game object
		GameObject.Destroy(s_instance.gameObject);
	}

    //-----------------------------------------------------------------------------------------------
    public static void ShowYesNo(string id, string title, string message, Action<string, int> onClose = null, bool priority = false, AlertType type = AlertType.NoScroll, int size = 400)
    {
        if (s_instance == null) return;

        // Both buttons get empty labels, so show uses the unlabelled button set; index 0 is the
        // green one. ShowConfirmCancel builds identical arrays.
        string[] buttons = { string.Empty, string.Empty };
        Color[] buttonColors = { Color.green, Color.red };
        s_instance.show(id, title, message, buttons, buttonColors, onClose, priority, type, size);
    }

    public static void ShowConfirmCancel(string id, string title, string message, Action<string, int> onClose = null, bool priority = false, AlertType type = AlertType.NoScroll, int size = 400)
    {
        if (s_instance == null) return;

        string[] buttons = { string.Empty, string.Empty };
        Color[] buttonColors = { Color.green, Color.red };
        s_instance.show(id, title, message, buttons, buttonColors, onClose, priority, type, size);
    }

    public static void ShowAlert(string id, string title, string message, Action<string, int> onClose = null, bool priority = false, AlertType type = AlertType.NoScroll, int size = 400)
    {
        if (s_instance == null) return;

        string[] buttons = { string.Empty};
        Color[] buttonColors = { Color.green };
        s_instance.show(id, title, message, buttons, buttonColors, onClose, priority, type, size);
    }

    public static void ShowBlocker(string id, string title, string message, Action<string, int> onClose = null, bool priority = false, AlertType type = AlertType.NoScroll, int size = 400)
    {
        if (s_instance == null) return;

        // With no buttons, this alert can only close through Hide.
        string[] buttons = { };
        Color[] buttonColors = { };
        s_instance.show(id, title, message, buttons, buttonColors, onClose, priority, type, size);
    }

    public static void Show(string id, string title, string message, string[] buttons = null, Action<string, int> onClose = null, bool priority = false, AlertType type = AlertType.NoScroll, int size = 400)
    {
        if (s_instance == null) return;

        if (buttons == null)
            buttons = new string[] {  };
        
        // One green colour per label.
        Color[] buttonColors = new Color[buttons.Length];
        for (int i = 0; i < buttonColors.Length; i++)
        {
            buttonColors[i] = Color.green;
        }

        s_instance.show(id, title, message, buttons, buttonColors, onClose, priority, type, size);
    }

	public static void Hide(string id )
	{
        if (s_instance == null) return;

		// If the alert with this id is on screen, hiding it advances the queue and any queued
		// copies with the same id stay. Otherwise every queued entry with that id is removed, and
		// i-- rechecks the element that shifted into slot i. An id that is neither showing nor
		// queued is ignored.
		if (s_instance.m_isShowing && s_instance.m_currentId == id)
		{
			s_instance.InternalHide();
		}
		else
		{
			for (int i = 0; i < s_instance.m_alertQueue.Count; i++)
			{
				if (s_instance.m_alertQueue[i].id == id)
				{
					s_instance.m_alertQueue.RemoveAt(i);
					i--;
				}
			}
		}
	}

	public static void Hide()
	{
        if (s_instance == null) return;
		s_instance.InternalHide();
	}

    //-----------------------------------------------------------------------------------------------
    public static void Show(string id, string title, string message, string[] buttons = null, Color[] buttonsColor = null, Action<string, int> onClose = null, bool priority = false, AlertType type = AlertType.NoScroll, int size = 400)
    {
        // The colours are passed through unchanged; show only stores them with the alert so they
        // can be replayed.
        if (s_instance == null) return;

        if (buttons == null)
            buttons = new string[] { };

        s_instance.show(id, title, message, buttons, buttonsColor, onClose, priority, type, size);
    }

    private void show(string id, string title, string message, string[] buttons, Color[] buttonsColor, Action<string, int> onClose, bool priority, AlertType type, int size)
    {
        // A request with more labels than the prefab has buttons is dropped before any queueing.
        if (m_buttonList.Count < buttons.Length)
        {
            DebugTool.LogError("Trying to display more buttons than we've designed!\nAdd more to the alert pop prefab.", null);
            return;
        }

        // Example: A is showing and B arrives. Without priority, B is queued and the call returns.
        // With priority, A goes to the front of the queue and B is shown now; when B closes, A
        // reappears.
        if (m_isShowing)
        {
            if (priority)
			    m_alertQueue.Insert(0, currentAlert);
            else
            {
				AlertQueue alertQueue = new AlertQueue(id, title, message, buttons, buttonsColor, onClose, type, size);
                m_alertQueue.Add(alertQueue);
                return;
            }
        }

        m_textTitle.text = title;

        Vector2 windowSize = m_window.sizeDelta;
        // Only the height changes and it is capped at 700: a size of 900 gives 700, a size of 400
        // stays 400.
        windowSize.y = Mathf.Min(700, size);
        m_window.sizeDelta = windowSize;
        // Exactly one message holder is active for each type.
        m_holderScroll.SetActive(type == AlertType.FreeScroll);
        m_holderWrap.SetActive(type == AlertType.VerticalScroll);
        m_holderCentered.SetActive(type == AlertType.NoScroll);

        switch (type)
        {
            case AlertType.FreeScroll: m_textMessage.text = message; break;
            case AlertType.NoScroll: m_textCenteredMessage.text = message; break;
            case AlertType.VerticalScroll: m_textWrapMessage.text = message; break;
        }

        m_currentId = id;
        m_onCloseAction = onClose;

		currentAlert = new AlertQueue(id, title, message, buttons, buttonsColor, onClose, type, size);

        // The flag becomes true as soon as any label is non-empty. Example: {"Retry","Nevermind"}
        // gives true, so the text buttons show the labels; {"",""} gives false, so the plain
        // buttons are shown. The three button lists are indexed in parallel and need at least
        // m_buttonList.Count entries.
        bool empty = false;
        for (int count = 0; count < buttons.Length; count++)
        {
            if (!string.IsNullOrEmpty(buttons[count]))
            {
                empty = true;
                break;
            }
        }

        for (int i = 0; i < m_buttonList.Count; i++)
        {
            if (i < buttons.Length)
            {
                m_buttonList[i].gameObject.SetActive(!empty);
                m_textButtonList[i].gameObject.SetActive(empty);

                m_buttonTexts[i].text = buttons[i];
            }
            else
            {
                // Slots beyond the number of labels are hidden in both sets.
                m_buttonList[i].gameObject.SetActive(false);
                m_textButtonList[i].gameObject.SetActive(false);
            }
        }

        m_isShowing = true;
        gameObject.SetActive(true);
        EventManager.System.OnAlertPopShowing(m_currentId);

        GameSystem.AddBackButtonListener(gameObject);
    }

	//-----------------------------------------------------------------------------------------------
	public void ButtonTap(int button)
	{
		// Wired from the UI; button is the slot index, which is passed on to onClose.
		SoundController.Play("SFX_TapButton1");
		ButtonTapped(m_currentId, button);
	}

    private void ButtonTapped(string id, int button)
    {
        if (!m_isShowing)
        {
            DebugTool.LogError("Button got tapped when not showing alert?", null);
            return;
        }

        // The callback runs while the alert is still marked as showing. A non-priority alert
        // raised from inside it is therefore appended to the queue, which InternalHide advances
        // straight after.
        if (m_onCloseAction != null)
        {
            m_onCloseAction(id, button);
        }

        this.InternalHide();
        // Dismissed is raised after InternalHide, so the next queued alert may already be on
        // screen.
        EventManager.System.OnAlertPopDismissed(id, button);
    }

    //-----------------------------------------------------------------------------------------------
    public static void Pause()
    {
        if (s_instance == null) return;
        s_instance.pause();
    }

    public static void Resume()
    {
        if (s_instance == null) return;
        // If an alert is already showing, this does nothing.
        s_instance.ProcessQueue();
    }

    private void pause()
    {
        // The current alert is put back at the head of the queue so that Resume shows it first.
        m_isShowing = false;
        gameObject.SetActive(false);
		m_alertQueue.Insert(0, currentAlert);
    }

    private void InternalHide()
    {
        // The flag is cleared before ProcessQueue, because ProcessQueue only dequeues when nothing
        // is showing.
        GameSystem.RemoveBackButtonListener(gameObject);

        m_isShowing = false;
        gameObject.SetActive(false);

        ProcessQueue();
    }

    private void ProcessQueue()
    {
        if (!m_isShowing && m_alertQueue.Count > 0)
        {
            // Entries are shown again with priority false, so a queued alert never displaces
            // another.
            AlertQueue queue = m_alertQueue[0];
            m_alertQueue.RemoveAt(0);

            // Queued alerts come back with their saved size and colours.
            show(queue.id, queue.title, queue.message, queue.buttons, queue.buttonsColor, queue.onClose, false, queue.type, queue.size);
        }
    }
}
