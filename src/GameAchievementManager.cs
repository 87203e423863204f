using UnityEngine;

/// <summary>
/// The persistent achievement manager that GlobalCreator makes once. The scripts say nothing of
/// when progress is reported, so it reports none.
/// </summary>
public class GameAchievementManager : MonoBehaviour
{
    private static GameAchievementManager s_instance;

    public static bool Exists()
    {
        return s_instance != null;
    }

    void Awake()
    {
        s_instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }
}
