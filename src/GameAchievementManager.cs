using UnityEngine;

/// <summary>
/// Turns the game's achievement ids into the achievement service's ids (AchievementDefinition.useId,
/// from DataStorage) when progress is reported, and raises EventManager.Achievements.ReportProgress,
/// which GooglePlayGameServicesManager passes to the service. It keeps no achievement rules itself.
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

    /// <summary>
    /// An id with no definition is logged and not reported.
    /// </summary>
    public static void ReportProgress(string id, float progress)
    {
        AchievementDefinition achievement = DataStorage.GetAchievement(id);
        if (achievement == null)
        {
            DebugTool.LogWarning("GameAchievementManager: no achievement " + id);
            return;
        }

        EventManager.Achievements.OnReportProgress(achievement.useId, progress);
    }
}
