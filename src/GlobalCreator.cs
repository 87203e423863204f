/*
 * Bootstrap object that creates every missing global service once the player has accepted the
 * terms, then destroys itself. On first run Start shows a native alert with two buttons.
 * Cancelling or choosing the first button shows the alert again, while the second button stores
 * acceptance in PlayerPrefs and runs Initialize. Initialize checks each service for an existing
 * instance before creating it, so running it again on a later load does not duplicate singletons,
 * and it raises the global-creator-initialized event before destroying this object.
 */
using UnityEngine;

public class GlobalCreator : MonoBehaviour
{
    [SerializeField]
    private GameObject m_gasPrefab;
    [SerializeField]
    private GameObject m_swrveComponentPrefab;
    [SerializeField]
    public UnityEngine.Audio.AudioMixer my_MainMixer;
    [SerializeField]
    public UnityEngine.Audio.AudioMixerGroup my_SFX;
    [SerializeField]
    public UnityEngine.Audio.AudioMixerGroup my_Music;

    /// <summary>
    /// Each handler removes both subscriptions before acting, because ShowTermsPrompt adds them
    /// again and the handlers would otherwise be registered twice.
    /// </summary>
    private void HandleButtonCancelled()
    {
        DebugTool.LogError("gdpr USER ESCAPED");
        Prime31.EtceteraAndroidManager.alertCancelledEvent -= HandleButtonCancelled;
        Prime31.EtceteraAndroidManager.alertButtonClickedEvent -= HandleButtonClicked;
        ShowTermsPrompt();


    }

    private void HandleButtonClicked(string buttonName)
    {
        Prime31.EtceteraAndroidManager.alertCancelledEvent -= HandleButtonCancelled;
        Prime31.EtceteraAndroidManager.alertButtonClickedEvent -= HandleButtonClicked;

        // Buttons are matched by their localized label text, so these keys must match the ones
        // passed to showAlert.
        if (buttonName == Utils.Localize("gdprButton2"))
        {
            PlayerPrefs.SetInt("acceptedTerms", 1);
            PlayerPrefs.Save();
            DebugTool.LogError("gdpr USER ACCEPTED TERMS");
            Initialize();

        }
        else if (buttonName == Utils.Localize("gdprButton1"))
        {
            // Opens the privacy page and then shows the prompt again, so the only way past this
            // point is to accept.
            Application.OpenURL("http://studio.example/privacy_legal.php");
            DebugTool.LogError("gdpr USER TERMS PROMPT");
            ShowTermsPrompt();

        }
    }

    private void ShowTermsPrompt()
    {
        Prime31.EtceteraAndroidManager.alertCancelledEvent += HandleButtonCancelled;
        Prime31.EtceteraAndroidManager.alertButtonClickedEvent += HandleButtonClicked;
        Prime31.EtceteraAndroid.showAlert(Utils.Localize("gdprTitle"), Utils.Localize("gdprDesc"), Utils.Localize("gdprButton1"), Utils.Localize("gdprButton2"));

    }

    void Start()
    {
        // Acceptance is stored as 1 under "acceptedTerms"; any other value, including the default
        // 0, shows the prompt.
        if (PlayerPrefs.GetInt("acceptedTerms", 0) == 1)
        {
            Initialize();
        }
        else
        {
            ShowTermsPrompt();
        }


    }

    void Initialize()
    {

        if (FindObjectOfType(typeof(SwrveComponent)) == null)
        {
            // This instance persists across scene loads.
            GameObject swrve = Instantiate(m_swrveComponentPrefab);
            swrve.transform.name = "SwrveComponent";
            DontDestroyOnLoad(swrve);
        }




        if (!OfferwallController.Exists())
            new GameObject("OfferwallController", typeof(OfferwallController));



        if (!GASSwrveBridge.Exists())
            new GameObject("GASSwrveBridge", typeof(GASSwrveBridge));



        if (!ProgressTracking.Exists())
            new GameObject("QueryWatch", typeof(ProgressTracking));



        if (!AnalyticSystem.Exists())
            new GameObject("AnalyticSystem", typeof(AnalyticSystem));



        if (!DataStorage.Exists())
            new GameObject("Definitions", typeof(DataStorage));



        if (!SaveUpgradeController.Exists())
            new GameObject("SaveUpgradeController", typeof(SaveUpgradeController));



        if (!SoundController.Exists())
        {
            // The main mixer and its SFX and music groups come from this object's serialized
            // fields and are assigned right after the component is added.
            GameObject test = new GameObject("SoundController", typeof(SoundController));
            test.GetComponent<SoundController>().m_MainMixer = my_MainMixer;
            test.GetComponent<SoundController>().m_SFXGroup = my_SFX;
            test.GetComponent<SoundController>().m_MusicGroup = my_Music;
        }

        if (!FacebookController.Exists())
            new GameObject("FacebookController", typeof(FacebookController));


        if (!SaveController.Exists())
            new GameObject("SaveController", typeof(SaveController));


        if (!GameSave.Exists())
             new GameObject("GameSave", typeof(GameSave));

        if (!NotificationManager.Exists())
            new GameObject("LocalNotifications", typeof(NotificationManager));

        if(!PlayFabClientPlugin.Exists())
            new GameObject("PlayFabClientPlugin", typeof(PlayFabClientPlugin));

        if (!PlayfabPurchase.Exists())
            new GameObject("PlayFabPurchases", typeof(PlayfabPurchase));

        if (!GooglePlayStore.Exists())
        {
            // This store is instantiated from a Resources prefab rather than built from a bare
            // component.
            Instantiate(Resources.Load("Stores/GooglePlayStore"));
        }

        if (!GooglePlayGameServicesManager.Exists()) {
            new GameObject("GooglePlayGameServicesManager", typeof(GooglePlayGameServicesManager));
        }

        if (!InventoryItems.Exists())
            new GameObject("InventoryItems", typeof(InventoryItems));


        if (!GameAchievementManager.Exists())
            new GameObject("GameAchievementManager", typeof(GameAchievementManager));

        // The check is by object name, so the new instance is renamed to match that name after
        // instantiation.
        if (GameObject.Find("GasImplementation") == null)
        {
            GameObject obj = Instantiate(m_gasPrefab);
            obj.transform.name = "GasImplementation";
        }


        EventManager.Load.OnGlobalCreatorInitialized();

        // Removed once its work is done, so any later scene holding this object runs the same
        // checks again.
        Destroy(gameObject);
    }
}
