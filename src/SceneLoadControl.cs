/*
 * Runs one scene transition at a time on a single static instance. It fades in a blocking overlay,
 * saves, unloads the previous additive scene and asset bundle, loads the new scene additively,
 * then plays a closing animation and fades out. DoTransition stores two callbacks in static
 * fields: whenDone runs once the Closed animation state is reached, and whenFullyDone runs after
 * the fade out. The progress image mixes scene load progress with ProgressTracking, while Update
 * shows the current job name with animated dots. The object stays inactive except during a
 * transition.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Manages transitions between different game views/scenes
/// </summary>
public class SceneLoadControl : MonoBehaviour
{
    [SerializeField]
    CanvasGroup m_canvasGroup;
    [SerializeField]
    Text m_textStatus;
    [SerializeField]
    Image m_imageProgress;
    [SerializeField]
    Animator m_myAnimator;

    /// <summary>
    /// Set by Awake and cleared in OnDestroy; the static members do nothing while it is null.
    /// </summary>
    static SceneLoadControl s_instance = null;

    static Action s_doWhenDone;
    static Action s_doWhenFullyDone;

    /// <summary>
    /// True from the start of doTransition until the new scene and tracked work finish;
    /// DoTransition refuses calls meanwhile.
    /// </summary>
    bool m_active = false;

    float m_currentAnimT;

    /// <summary>
    /// Previous additive scene and bundle names, unloaded at the next transition; the bundle name
    /// is set only through LastBundleSceneAdded.
    /// </summary>
    string m_lastSceneAdded = string.Empty;
    string m_lastSceneBundleLoaded = string.Empty;

    string m_lastJob = string.Empty;

    void Awake()
    {
        s_instance = this;
        // Starts invisible and inactive; DoTransition reactivates it.
        m_canvasGroup.alpha = 0;
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        s_instance = null;
    }

    /// <summary>
    /// Requests the SceneLoadControl to fade in to the blocking layer, load the new scene, and then fade out.
    /// </summary>
    public static void DoTransition(string sceneToLoad, Action whenDone, Action whenFullyDone)
    {
        if (s_instance != null)
        {
            // A call during an active transition is logged and dropped, keeping the first call's
            // callbacks.
            if (s_instance.m_active)
            {
                DebugTool.LogError("We're not suppose to ever call this function that rapidly!");
                return;
            }

            s_doWhenDone = whenDone;
            s_doWhenFullyDone = whenFullyDone;

            s_instance.gameObject.SetActive(true);
            // Stops any leftover coroutine, e.g. a previous transition still in its closing
            // animation or fade out.
            s_instance.StopAllCoroutines();
            s_instance.StartCoroutine(s_instance.doTransition(sceneToLoad));
        }
    }

    IEnumerator doTransition(string scene)
    {
        m_canvasGroup.alpha = 0;
        m_lastJob = string.Empty;
        m_active = true;

        // Perform the Fade Out Effect
        float tempAlpha = 0;

        yield return new WaitForEndOfFrame();
        float transitionTime = 0.1f;
        float start = Time.time;
        m_myAnimator.SetBool("Loaded", false);
        // Fades alpha from 0 to 1 over 0.1 seconds; e.g. 0.05 s elapsed gives 0.5.
        while (Time.time - start <= transitionTime)
        {
            tempAlpha = Mathf.Lerp(0f, 1f, (Time.time - start) / transitionTime);
            m_canvasGroup.alpha = tempAlpha;
            yield return null;
        }

        tempAlpha = 1f;
        m_canvasGroup.alpha = tempAlpha;

        // Saves before any unloading; the loop below waits for that and other tracked work to
        // finish, showing it on up to half the bar.
        SaveController.ForceSave(false);

        yield return new WaitForEndOfFrame();

        // Wait until we have done all of our work saving, sending to the cloud, etc. Remember to 
        // add additional ProgressTracking code anywhere we have additional delayed execution.
        while (ProgressTracking.IsActive())
        {
            m_imageProgress.fillAmount = ProgressTracking.GetProgress(false) * 0.5f;
            yield return null;
        }

        m_lastJob = "Unloading Last Scene";
        yield return new WaitForEndOfFrame();

        // Unloads the previous additive scene, then its bundle with loaded objects, then unused
        // assets, each a frame apart.
        if (!string.IsNullOrEmpty(m_lastSceneAdded))
        {
            SceneManager.UnloadScene(m_lastSceneAdded);
            m_lastSceneAdded = string.Empty;
        }

        yield return new WaitForEndOfFrame();

        if (!string.IsNullOrEmpty(m_lastSceneBundleLoaded))
        {
            AssetBundleManager.Unload(m_lastSceneBundleLoaded, true);
            m_lastSceneBundleLoaded = string.Empty;
        }

        yield return new WaitForEndOfFrame();

        Resources.UnloadUnusedAssets();

        yield return new WaitForEndOfFrame();

        // These names load directly from the build; the bar is half scene progress and half
        // tracked work.
        if (scene == "Loading" || scene == "Aquarium" || scene == "FishStore" || scene == "Reset" || scene == "Transition")
        {
            AsyncOperation op = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            while (!op.isDone)
            {
                m_imageProgress.fillAmount = op.progress * 0.5f + ProgressTracking.GetProgress(false) * 0.5f;
                yield return null;
            }
        }
        else
        {
            // Other scenes load their bundle first, named by the lowercased scene name; the bundle
            // fills 0 to 0.34, then the scene and tracked work each add up to 0.33, e.g. both at
            // 0.5 give 0.67.
            AssetBundleManager.LoadNumerator load = AssetBundleManager.LoadLevelAsync(this, scene.ToLower(), scene);
            while (!load.IsDone())
            {
                load.MoveNext();
                m_imageProgress.fillAmount = load.Progress() * 0.34f;
                yield return null;
            }
            AsyncOperation op = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            while (!op.isDone)
            {
                m_imageProgress.fillAmount = op.progress * 0.33f + ProgressTracking.GetProgress(false) * 0.33f + 0.34f;
                yield return null;
            }
        }

        // Waits for work started by the new scene, filling the upper half of the bar.
        while (ProgressTracking.IsActive())
        {
            m_imageProgress.fillAmount = 0.5f + ProgressTracking.GetProgress(true) * 0.5f;
            yield return null;
        }

        m_lastSceneAdded = scene;
        

        // Cleared before the closing animation, so DoTransition accepts a new call from here; that
        // call would stop this coroutine and replace both callbacks.
        m_active = false;

        m_lastJob = "Loaded!";
        m_imageProgress.fillAmount = 1;

        
        m_myAnimator.SetBool("Loaded", true);
        while (!m_myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Closed"))
        {
            yield return null;
        }
        // whenDone runs once the Closed state is reached, while the overlay is still opaque.
        if (s_doWhenDone != null)
        {
            s_doWhenDone();
        }
        s_doWhenDone = null;

        // Three frames pass before fading out from 1 to 0 over the same 0.1 seconds.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        start = Time.time;
        while (Time.time - start <= transitionTime)
        {
            tempAlpha = Mathf.Lerp(1f, 0f, (Time.time - start) / transitionTime);
            m_canvasGroup.alpha = tempAlpha;
            yield return null;
        }

        if (s_doWhenFullyDone != null)
        {
            s_doWhenFullyDone();
        }
        s_doWhenFullyDone = null;
        // Deactivating also stops Update until the next transition.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The name of the last scene added to the additive stack
    /// </summary>
    public static string LastSceneAdded
    {
        // Getters return empty and setters do nothing when no instance exists.
        get
        {
            if (s_instance == null)
            {
                return string.Empty;
            }
            return s_instance.m_lastSceneAdded;
        }
        set
        {
            if (s_instance == null)
            {
                return;
            }
            s_instance.m_lastSceneAdded = value;
        }
    }

    /// <summary>
    /// Name of the last asset bundle loaded
    /// </summary>
    public static string LastBundleSceneAdded
    {
        get
        {
            if (s_instance == null)
            {
                return string.Empty;
            }

            return s_instance.m_lastSceneBundleLoaded;
        }
        set
        {
            if (s_instance == null)
            {
                return;
            }

            s_instance.m_lastSceneBundleLoaded = value;
        }
    }

    void Update()
    {
        string curJob = ProgressTracking.GetCurrentJob();

        // While active, the text shows the job or last step with 0 to 3 dots cycling each second,
        // as currentAnimT grows by 3 per second.
        if (m_active)
        {
            m_currentAnimT += Time.deltaTime * 3;
            string toText = string.Empty;
            if(string.IsNullOrEmpty(curJob))
            {
                toText = m_lastJob;
            }
            else
            {
                toText = curJob;
            }
            for(int i = 0; i < m_currentAnimT % 3; i++)
            {
                toText += ".";
            }
            m_textStatus.text = toText;
        }
        else
        {
            if(string.IsNullOrEmpty(curJob))
            {
                m_textStatus.text = m_lastJob;
            }
            else
            {
                m_textStatus.text = curJob;
            }
        }
    }
}
