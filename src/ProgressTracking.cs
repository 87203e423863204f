/*
 * Tracks loading progress in two layers. MultiProgressTracker counts queries that are set up,
 * started and finished. ProgressTracking is a persistent singleton registry that averages progress
 * and reports a job label over all registered trackers that are active. Trackers join the registry
 * in Start and leave it in OnDestroy. A tracker is active only while it has queries set up, and
 * finishing all of them resets its counters to zero.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class BaseProgressTracker
{
	public abstract float Progress { get; }
	public abstract bool Active { get; }
	public abstract string CurrentJob { get; set; }

	protected abstract void OnAwake();
	protected abstract void OnDestroyed();
}

public class MultiProgressTracker : BaseProgressTracker
{
	private int totalQueries = 0;
	private int finishedQueries = 0;
	private int startedQueries = 0;
    private string currentJob = string.Empty;

	public void Start()
	{
		DebugTool.Log(" ADD ME TO PROGRESS TRACKER ");

		ProgressTracking.AddQuery(this);
		OnAwake();
	}
	
	public void OnDestroy()
	{
		ProgressTracking.RemoveQuery(this);
		OnDestroyed();
	}

	protected override void OnAwake() { }	
    
	protected override void OnDestroyed() { }

    public override string CurrentJob { get { return currentJob; } set { currentJob = value; } }

	/// <summary>
	/// Each query counts half when started and half when finished: with 4 set up, 4 started and 2
	/// finished, (4 + 2) * 0.5 / 4 = 0.75. Returns 0 when no queries are set up.
	/// </summary>
	public override float Progress {
		get { 
			if (totalQueries == 0) 
			{
				return 0;
			}

			return ((startedQueries + finishedQueries) * 0.5f) / totalQueries; 
		}
	}

	public override bool Active { get { return totalQueries > 0; } }

	public void SetupNewQueries(int count)
	{
        DebugTool.Log("<color=#20807FFF>Progress Setup: " + count + "</color>");
        // Adds to any queries already pending rather than replacing them.
        totalQueries += count;
	}

	public void StartQuery(int count = 1)
	{
		startedQueries += count;
		DebugTool.Log("<color=#20807FFF>Progress Started: " + count + "</color>");
	}

	public void FinishQuery(int count = 1)
	{
        // Ignored while nothing is set up. Once the finished count reaches the total, all counters
        // reset, which also makes Active false.
        if (totalQueries > 0) {
            DebugTool.Log("<color=#20807FFF>Progress Finished: " + count + "</color>");

            finishedQueries += count;

            if (finishedQueries >= totalQueries)
            {
                DebugTool.Log("<color=#20807FFF>Progress Completed</color>");

                totalQueries = 0;
                finishedQueries = 0;
                startedQueries = 0;
            }
        }
    }

    public void FinishAllQuery()
    {
        DebugTool.Log("<color=#20807FFF>Progress Completed</color>");

        totalQueries = 0;
        finishedQueries = 0;
        startedQueries = 0;
    }
}

public class ProgressTracking : MonoBehaviour
{
    private static ProgressTracking s_instance = null;

    private List<BaseProgressTracker> queryBases = new List<BaseProgressTracker>();

    public static bool Exists()
    {
        return s_instance != null;
    }

    #region Monobehavior

    private void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(this.gameObject);
		DebugTool.Log("STARTED PROGRESS TRACKING");
	}
	
	private void OnDestroy()
	{
		s_instance = null;
    }

    #endregion

    public static void AddQuery(BaseProgressTracker query)
    {
        // Duplicates and calls made before the registry exists are ignored.
        if (s_instance == null || s_instance.queryBases.Contains(query))
            return;

        s_instance.queryBases.Add(query);

        DebugTool.Log("Added tracker " + s_instance.queryBases.Count);
    }

	public static void RemoveQuery(BaseProgressTracker query)
	{
		if (s_instance == null || !s_instance.queryBases.Contains(query))
			return;

		s_instance.queryBases.Remove(query);
	}

    /// <summary>
    /// Averages only active trackers: trackers at 0.5 and 1.0 plus one idle tracker give 0.75. With
    /// no registry or no active tracker, it returns 1 if default_completed is set and 0 otherwise.
    /// </summary>
    public static float GetProgress(bool default_completed = false)
    {
        if (s_instance == null)
            return default_completed ? 1 : 0;

        int tracker_count = 0;
        float progress = 0;

        for (int i = 0; i < s_instance.queryBases.Count; ++i)
        {
            BaseProgressTracker tracker = s_instance.queryBases[i];

            if (!tracker.Active)
                continue;

            ++tracker_count;

            progress += tracker.Progress;
        }

        if (tracker_count == 0)
            return default_completed ? 1 : 0;

        return progress / tracker_count;
    }

	public static bool IsActive()
	{
		if (s_instance == null)
			return false;

        for (int i = 0; i < s_instance.queryBases.Count; ++i)
        {
			if (s_instance.queryBases[i].Active)
				return true;
        }

		return false;
	}

    /// <summary>
    /// Returns the label of the first active tracker that has a non-empty one, or an empty string
    /// if none does.
    /// </summary>
    public static string GetCurrentJob()
    {
        if (s_instance == null)
            return string.Empty;

        string job = string.Empty;
        string j = string.Empty;
        for (int i = 0; i < s_instance.queryBases.Count; ++i)
        {
            if (s_instance.queryBases[i].Active)
            {
                j = s_instance.queryBases[i].CurrentJob;
                if (!string.IsNullOrEmpty(j))
                {
                    if (!string.IsNullOrEmpty(job))
                    {
                        job += "\n";
                    }
                    job += s_instance.queryBases[i].CurrentJob;
                    break;//only return first
                }
            }
        }

        return job;
    }
}
