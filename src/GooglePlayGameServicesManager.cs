/*
 * Connects to Google Play Games and reports achievement progress. On first Start it activates the
 * Play Games platform and, if a stored flag allows, signs in automatically; the sign-in result is
 * kept in a static field and stored back into the flag. A failed automatic attempt stops later
 * launches from trying again until a manual SignIn succeeds. Achievement progress events are
 * forwarded to Social.ReportProgress.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;
using UnityEngine.SocialPlatforms;

public class GooglePlayGameServicesManager : MonoBehaviour
{
	/// <summary>
	/// Static, so the activation and automatic sign-in in Start run once per process, even if
	/// another instance of this component starts later.
	/// </summary>
	private static bool m_bInitted = false;
	private static bool m_bSignedIn = false;
	private MultiProgressTracker m_progressTracker = new MultiProgressTracker ();

	public static bool SignedIn
	{
		get
		{
			return m_bSignedIn;
		}
	}

	public static void SignIn ()
	{
		s_instance.SignInImp ();
	}
	
	static GooglePlayGameServicesManager s_instance = null;

	public static bool Exists ()
	{
		return s_instance != null;
	}

	void Awake ()
	{
		s_instance = this;
		DontDestroyOnLoad (gameObject);

		EventManager.Achievements.ReportProgress += HandleReportProgress;
	}

	void OnDestroy ()
	{
		EventManager.Achievements.ReportProgress -= HandleReportProgress;
	}

	void Start ()
	{
		if (m_bInitted)
		{
			return;
		}
		PlayGamesPlatform.Activate ();

		// The default of 1 makes a first launch try to sign in. A failure stores 0 below, and
		// later launches then skip the automatic prompt.
		int tryToSignInInt = PlayerPrefs.GetInt ("shouldTryToSignIn", 1);

		if (tryToSignInInt == 1)
		{
			// One query spans the authenticate call and is finished in its callback whatever the
			// result.
			m_progressTracker.Start ();
			m_progressTracker.SetupNewQueries (1);
			m_progressTracker.CurrentJob = "Signing into Google Play";
			Social.localUser.Authenticate ((bool bSuccess) => {
				m_bSignedIn = bSuccess;
				m_progressTracker.FinishQuery(1);
				if (m_bSignedIn)
				{
					PlayerPrefs.SetInt("shouldTryToSignIn", 1);
				}
				else
				{
					PlayerPrefs.SetInt("shouldTryToSignIn", 0);
				}
				Debug.Log("GooglePlayGameServicesManager: login result: "+m_bSignedIn);
			});
		}
	
		m_bInitted = true;
	}
	
	void SignInImp()
	{
		// Runs even when the stored flag is 0, and does not use the progress tracker. A success
		// stores 1 again, so automatic sign-in resumes on the next launch.
		Social.localUser.Authenticate ((bool bSuccess) => {
			m_bSignedIn = bSuccess;
			if (m_bSignedIn)
			{
				PlayerPrefs.SetInt("shouldTryToSignIn", 1);
			}
			else
			{
				PlayerPrefs.SetInt("shouldTryToSignIn", 0);
			}
			Debug.Log("GooglePlayGameServicesManager: login result: "+m_bSignedIn);
		});
	}
	
	void HandleReportProgress(string id, float progress)
	{
		Debug.Log ("GooglePlayGameServicesManager: increment "+id+" to "+progress);
		// The float progress is widened to double, and the result is only logged.
		Social.ReportProgress (id, (double)progress, (bool bSuccess) => {
			DebugTool.Log("Report progress on Achievement " + id + " returned: " + bSuccess);
		});
	}
}
