/*
 * Feeds the screen's width-to-height ratio into an AspectRatioFitter, capped at 2.03 in the game
 * scene and 1.7777 in the fish store; any other scene gets the raw ratio. It runs once in Awake,
 * while the scene field is still NONE so no cap applies, and again whenever SceneChanged reports
 * one of those two scenes.
 */
using UnityEngine.UI;

public class AspectRatioAdjuster : UnityEngine.MonoBehaviour {

    [UnityEngine.SerializeField]
    private AspectRatioFitter m_fitter;

	private const float MAX_ASPECT_RATIO_GAME = 2.03f;
	private const float MAX_ASPECT_RATIO_FISHSTORE = 1.7777f;
	/// <summary>
	/// Other scene changes leave this value and the fitter's ratio as they were.
	/// </summary>
	private GameScenes m_currentScene = GameScenes.NONE;

	void Awake()
	{
		AdjustAspectRatio();
		EventManager.System.SceneChanged += HandleSceneChanged;
	}

	void OnDestroy()
	{
		EventManager.System.SceneChanged -= HandleSceneChanged;
	}

	void HandleSceneChanged (GameScenes new_scene, GameScenes old_scene)
	{
		if(new_scene == GameScenes.GAME)
		{
			m_currentScene = GameScenes.GAME;
			AdjustAspectRatio();
		}
		else if(new_scene == GameScenes.FISHSTORE)
		{
			m_currentScene = GameScenes.FISHSTORE;
			AdjustAspectRatio();
		}
	}

    void AdjustAspectRatio()
    {
        // Example: a 2436x1125 screen gives about 2.165, which the game scene clamps to 2.03.
        float ratio = (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height;
		if(m_currentScene == GameScenes.GAME)
		{
			if(ratio > MAX_ASPECT_RATIO_GAME)
			{
				ratio = MAX_ASPECT_RATIO_GAME;
			}
		}
		else if(m_currentScene == GameScenes.FISHSTORE)
		{
			if(ratio > MAX_ASPECT_RATIO_FISHSTORE)
			{
				ratio = MAX_ASPECT_RATIO_FISHSTORE;
			}
		}
        m_fitter.aspectRatio = ratio;
    }
}
