/*
 * Screen with no behavior beyond reporting GameScenes.MAP as its scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapControl : GameScreen
{
    public override GameScenes GameScene
    {
        get
        {
            return GameScenes.MAP;
        }
    }
}
