/*
 * Full-screen fade used around scene changes. DoTransition either loads the additive Transition
 * scene, whose instance starts the sequence in Awake, or restarts the sequence already running.
 * The coroutine fades the overlay in over 0.1 s and runs doWhenDone while fully opaque. It then
 * unloads the last scene and asset bundle recorded in SceneLoadControl and frees unused assets.
 * Finally it fades out, runs doWhenFullyDone, unloads the Transition scene and destroys itself.
 * The callbacks are static so they are still there when the new instance wakes. The
 * GraphicRaycaster found in Awake stays disabled until this object is destroyed, blocking UI
 * input.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;
public class TransitionScreen : MonoBehaviour
{
    private static TransitionScreen s_instance = null;
    /// <summary>
    /// Set by a restart and cleared once the fade-in step is passed.
    /// </summary>
    private static bool retrigger = false;
    private static System.Action doWhenDone;
    private static System.Action doWhenFullyDone;

    [SerializeField]
    private SpriteRenderer overlay;
    private GraphicRaycaster raycaster;

    void Awake()
    {
        // The object leaves the Transition scene, so unloading that scene does not destroy it; the
        // Destroy at the end does.
        DontDestroyOnLoad(gameObject);
        s_instance = this;
        // Only the first active raycaster found is disabled; others keep receiving input.
        raycaster = FindObjectOfType<GraphicRaycaster>();
        if (raycaster != null)
        {
            raycaster.enabled = false;
        }
        StartCoroutine(doTransition());
    }

    void OnDestroy()
    {
        if (raycaster != null)
        {
            raycaster.enabled = true;
        }
        raycaster = null;
        s_instance = null;
    }

    public static void DoTransition(System.Action whenDone, System.Action whenFullyDone)
    {
        // A transition already running restarts at full opacity; if a whenDone is still pending,
        // the new one runs at once instead of queuing; whenFullyDone is queued behind the pending
        // one.
        if (s_instance != null)
        {
            if (doWhenDone != null)
            {
                if (whenDone != null)
                {
                    whenDone.Invoke();
                }
            }
            else
            {
                doWhenDone = whenDone;
            }
            doWhenFullyDone += whenFullyDone;
            retrigger = true;
            s_instance.StopAllCoroutines();
            s_instance.StartCoroutine(s_instance.doTransition());
        }
        else
        {
            // Before the loaded instance wakes, s_instance is still null, so a second call here
            // overwrites both stored callbacks.
            doWhenDone = whenDone;
            doWhenFullyDone = whenFullyDone;
            SceneManager.LoadScene("Transition", LoadSceneMode.Additive);
        }
    }

    private IEnumerator doTransition()
    {
        Color tempColor = overlay.color;
        yield return new WaitForEndOfFrame();
        float transitionTime = .1f;
        float start = Time.time;
        if (retrigger == false)
        {
            while (Time.time - start <= transitionTime)
            {
                // Alpha equals elapsed time divided by 0.1 s; e.g. 0.05 s in gives 0.5.
                tempColor.a = Mathf.Lerp(0, 1, (Time.time - start) / transitionTime);
                overlay.color = tempColor;
                yield return null;
            }
        }
        retrigger = false;
        tempColor.a = 1f;
        overlay.color = tempColor;

        yield return new WaitForEndOfFrame();
        //full opaque
        //time to do stuff

        if (doWhenDone != null)
        {
            doWhenDone.Invoke();
        }
        // Cleared after running, so a later DoTransition stores its whenDone instead of invoking
        // it at once.
        doWhenDone = null;

        yield return new WaitForEndOfFrame();
        //need to delay on unloading assets until after the scene has been destroyed
        if (string.IsNullOrEmpty(SceneLoadControl.LastSceneAdded) == false)
        {
            SceneManager.UnloadScene(SceneLoadControl.LastSceneAdded);
            SceneLoadControl.LastSceneAdded = string.Empty;
        }

        yield return new WaitForEndOfFrame();
        if (string.IsNullOrEmpty(SceneLoadControl.LastBundleSceneAdded) == false)
        {
            AssetBundleManager.Unload(SceneLoadControl.LastBundleSceneAdded, true);
            SceneLoadControl.LastBundleSceneAdded = string.Empty;
        }
        yield return new WaitForEndOfFrame();
        Resources.UnloadUnusedAssets();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        start = Time.time;

        while (Time.time - start <= transitionTime)
        {
            // Mirrors the fade-in: alpha falls from 1 to 0 over the same 0.1 s.
            tempColor.a = Mathf.Lerp(1, 0, (Time.time - start) / transitionTime);
            overlay.color = tempColor;
            yield return null;
        }


        if (doWhenFullyDone != null)
        {
            doWhenFullyDone.Invoke();
        }
        // Cleared before unloading, so the next transition starts with no queued callbacks.
        doWhenFullyDone = null;

        SceneManager.UnloadScene("Transition");
        Destroy(gameObject);
    }
}
