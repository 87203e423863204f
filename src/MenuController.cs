/*
 * Shows one menu at a time and keeps a stack of the menus it covered. Showing a menu pushes the
 * current one, with its parameters, onto the front of m_queue and closes it. Hiding pops the front
 * entry and reopens it, or closes the last menu when the stack is empty. Each transition runs in a
 * coroutine that keeps an input blocker up until the old menu's animator reports Closed and the
 * new one reports Opened, and it raises game pause and unpause events around the change. Menus are
 * either scene objects or prefabs instantiated by id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuController : MonoBehaviour
{
    /// <summary>
    /// A covered menu together with the parameters it is shown with again when it reopens.
    /// </summary>
    [System.Serializable]
    public class MenuBaseQueue
    {
        public MenuBaseQueue()
        {

        }

        public MenuBaseQueue(MenuBase key, object[] parameters)
        {
            this.key = key;
            this.parameters = parameters;
        }

        public MenuBase key;
        public object[] parameters;
    }

	/// <summary>
	/// Menu being closed in the latest transition; m_current is the menu on top, or null when none
	/// is shown.
	/// </summary>
	private MenuBase m_last;
	private MenuBase m_current;
	
	private List<MenuBaseQueue> m_queue = new List<MenuBaseQueue>();
    /// <summary>
    /// Parameters of the current menu, saved with it when another menu covers it.
    /// </summary>
    private object[] m_parameters;

	[SerializeField]
	private GameObject m_inputBlocker;
    [SerializeField]
	private TinyDictionary.StringGameObject m_prefabMenus;

    private static MenuController s_instance = null;

    private void Awake()
    {
        s_instance = this;

        m_inputBlocker.SetActive(false);
    }

    private void OnDestroy()
    {
        s_instance = null;
    }
    
    #region MAIN
    public static void Show(MenuBase menu, object[] parameters)
    {
        if (s_instance == null)
        {
            DebugTool.LogError("Can't show menu without MenuController instance!", null);
            return;
        }

        s_instance.ShowAnim(menu, parameters);
    }

    public static void Show(string menuPrefabId, object[] parameters)
    {
        if (s_instance == null)
        {
            DebugTool.LogError("Can't show menu without MenuController instance!", null);
            return;
        }

        // A new prefab instance is created on every call.
        MenuBase menu = s_instance.CreatePrefabMenu(menuPrefabId);
        s_instance.ShowAnim(menu, parameters);
    }

    public static bool IsShowing()
    {
        if (s_instance == null)
        {
            DebugTool.LogError("Can't check menu without MenuController instance!", null);
            return false;
        }

        return (s_instance.m_current != null);
    }

    private void ShowAnim(MenuBase menu, object[] parameters)
    {
        // Example: A is showing and Show(B) is called. A is pushed with its parameters and closed,
        // then B opens. A later Hide() closes B and reopens A with A's original parameters.
        m_last = m_current;
        m_current = menu;

		if (m_last != null)
		{
			m_queue.Insert(0, new MenuBaseQueue(m_last, m_parameters));

			SoundController.PlayEffect("Window Close");
			m_last.Open = false;
		}

		StartCoroutine(WaitToShow(m_last, menu, parameters));
    }

	IEnumerator WaitToShow(MenuBase last, MenuBase menu, object[] parameters)
	{
		m_inputBlocker.SetActive(true);

		if (last != null)
		{
			while (!last.IsClosed)
			{
				yield return null;
			}
			last.Hiding();

			if (last.DestroyOnHidden)
			{
				Destroy(last.gameObject);
			}
			else
			{
				last.gameObject.SetActive(false);
			}

            // The unpause for the closed menu is immediately followed by a pause for the new one,
            // so the game stays paused while any menu is shown.
            EventManager.System.OnGameUnpause();
		}

        EventManager.System.OnGamePause();

        menu.gameObject.SetActive(true);
		menu.Open = true;
        // Set only once the new menu starts opening, so the push in ShowAnim stores the parameters
        // of the menu being covered.
        m_parameters = parameters;
        
        SoundController.PlayEffect("Window Open");

        menu.Showing(parameters);

		// IsOpened reads animator state, so the coroutine first waits for initialisation.
		while (!menu.MyAnimator.isInitialized)
		{
			yield return null;
		}
		while (!menu.IsOpened)
		{
			yield return null;
		}

		m_inputBlocker.SetActive(false);
	}

    /// <summary>
    /// With no argument, the current menu is hidden. A menu that is already closed and not on top
    /// is ignored, while the current menu goes ahead even if it reports closed.
    /// </summary>
    public static void Hide(MenuBase menu = null)
    {
        if (s_instance == null)
        {
            DebugTool.LogError("Can't hide menu without MenuController instance!", null);
            return;
        }

        // Hide Current if param is null
        if(menu == null)
            menu = s_instance.m_current;

        // Check invalid menu
        if (menu == null || (menu.IsClosed == true && menu != s_instance.m_current))
            return;

        // Reopens the most recently covered menu with the parameters it was first shown with.
        if (s_instance.m_queue.Count > 0)
		{
			MenuBase key = s_instance.m_queue[0].key;
			object[] value = s_instance.m_queue[0].parameters;
			s_instance.m_queue.RemoveAt(0);

			s_instance.m_last = menu;
			s_instance.m_current = key;

			SoundController.PlayEffect("Window Close");
			menu.Open = false;

			s_instance.StartCoroutine(s_instance.WaitToShow(menu, key, value));
		}
		else
		{
			s_instance.m_last = menu;
			s_instance.m_current = null;

			SoundController.PlayEffect("Window Close");
            menu.Open = false;

            // The last menu is closing, so the blocker drops and the game unpauses once it is
            // fully closed.
            s_instance.StartCoroutine(s_instance.WaitToHide(menu));
		}
    }

	IEnumerator WaitToHide(MenuBase menu)
	{
		m_inputBlocker.SetActive(true);
		while (!menu.IsClosed)
		{
			yield return null;
		}
		menu.Hiding();

		if (menu.DestroyOnHidden)
		{
			Destroy(menu.gameObject);
		}
		else
		{
			menu.gameObject.SetActive(false);
		}
		m_inputBlocker.SetActive(false);
        EventManager.System.OnGameUnpause();
    }

    private MenuBase CreatePrefabMenu(string id)
    {
        // An unknown id gives null.
        if (!m_prefabMenus.ContainsKey(id))
            return null;

        GameObject menu = GameObject.Instantiate(m_prefabMenus[id]) as GameObject;
        menu.transform.name = id;
        menu.transform.SetParent(this.transform, true);
        // The new menu becomes the first sibling so it draws behind the other children. Its
        // anchors and size are copied from the controller's RectTransform so it fills the same
        // area.
        menu.transform.SetAsFirstSibling();
        menu.transform.localPosition = Vector3.zero;

        var rectMenu = menu.GetComponent<RectTransform>();
        var rectCanvas = this.GetComponent<RectTransform>();

        rectMenu.anchorMax = rectCanvas.anchorMax;
        rectMenu.anchorMin = rectCanvas.anchorMin;
        rectMenu.sizeDelta = rectCanvas.sizeDelta;
        rectMenu.hasChanged = true;
        
        return menu.GetComponent<MenuBase>();
    }
    #endregion
}
