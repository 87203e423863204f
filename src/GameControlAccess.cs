/*
 * Keeps one scene instance through which static calls switch GameSystem between the game, menu and
 * fish-store screens. Awake registers it and shows the menu once the game-loaded event fires; each
 * static switch does nothing while no instance exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameControlAccess : MonoBehaviour
{

    [SerializeField]
    GameObject gameSystemRoot = null;

    [SerializeField]
    GameScreen loadingControl = null;

    [SerializeField]
    GameScreen gameControl = null;

    [SerializeField]
    GameScreen storeControl = null;

    [SerializeField]
    GameScreen menuControl = null;

    [SerializeField]
    GameScreen fishStoreControl = null;

    static GameControlAccess s_instance = null;

    void Awake()
    {
        s_instance = this;
        EventManager.Load.GameLoaded += HandleGameLoaded;
        // Only gameSystemRoot survives scene loads; this component's object is kept only if it
        // sits under that root.
        DontDestroyOnLoad(gameSystemRoot);
    }

    void OnDestroy()
    {
        // Clearing the reference makes later static calls return early.
        s_instance = null;
        EventManager.Load.GameLoaded -= HandleGameLoaded;
    }

    void HandleGameLoaded()
    {
        GotoMenu();
    }

    public static void ResetGame()
    {
        SceneManager.LoadScene("Reset");
    }

    public static void GotoGame()
    {
        if (s_instance == null)
        {
            return;
        }
        GameSystem.SetGameControl(s_instance.gameControl);
    }

    public void InternalGotoMenu()
    {
        // Instance counterpart of GotoMenu that uses this component's own menuControl without
        // going through s_instance.
        GameSystem.SetGameControl(menuControl);
    }

    public static void GotoMenu()
    {
        if (s_instance == null)
        {
            return;
        }
        GameSystem.SetGameControl(s_instance.menuControl);
    }

    public static void GotoFishStore()
    {
        if (s_instance == null)
        {
            return;
        }
        GameSystem.SetGameControl(s_instance.fishStoreControl);
    }

    public static void HideViews()
    {
        if (s_instance == null)
        {
            return;
        }

        // Acts on whichever screen GameSystem has active, not on a field of this component.
        GameSystem.ActiveGameControl.Hide();
    }

    public static void ShowViews()
    {
        if (s_instance == null)
        {
            return;
        }

        GameSystem.ActiveGameControl.Show();
    }
}
