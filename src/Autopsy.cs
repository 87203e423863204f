/*
 * Shows a panel for fish whose saved health is at or below zero, one at a time, with life stage,
 * rarity, price, age and one row per damage source giving that source's share of all damage,
 * largest first. Awake hides the panel and subscribes to the autopsy events, and HandleOpenAutopsy
 * gathers the dead fish from the save and shows the one that was opened. Every method shares
 * m_deadFish and m_currentFishIndex: the arrows wrap the index, and after a delete or revive
 * RefreshFish re-reads the list and closes the panel once none remain. A revive is paid with gems
 * through a cloud-script request or with an ad, and both paths end in _ReviveFish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.UI;

public class Autopsy : MonoBehaviour
{
    #region SERIALIZED_FIELDS

    [SerializeField]
    private string m_reviveFishAdId;
    [SerializeField]
    private Text m_nameText;
    [SerializeField]
    private Text m_rarityText;
    [SerializeField]
    private Text m_priceText;
    [SerializeField]
    private Text m_ageText;
    [SerializeField]
    private Text m_fishNumText;
    [SerializeField]
    private Text m_costToReviveText;
    /// <summary>
    /// The five damage rows; Awake also puts them in m_items so SortItems can reorder them.
    /// </summary>
    [SerializeField]
    private AutopsyItem m_environmentDamage;
    [SerializeField]
    private AutopsyItem m_overfedDamage;
    [SerializeField]
    private AutopsyItem m_ickDamage;
    [SerializeField]
    private AutopsyItem m_fungalDamage;
    [SerializeField]
    private AutopsyItem m_starvationDamage;
    [SerializeField]
    private GameObject m_previousButton;
    [SerializeField]
    private GameObject m_nextButton;
    /// <summary>
    /// Its "Dead" bool is cleared while a revive plays and set again afterwards, since every fish
    /// the panel can show next is dead.
    /// </summary>
    [SerializeField]
    private Animator m_heartRateAnimator;
    /// <summary>
    /// Its resting local position is read in Awake and is where both revive slides start from or
    /// return to.
    /// </summary>
    [SerializeField]
    private Image m_deadFishImage;
    [SerializeField]
    private GameObject m_reviveWithAdButton;

    #endregion

    #region PRIVATE_FIELDS

    /// <summary>
    /// Fish with health at or below zero, in the order GameSave.Fish.GetObjects lists them; rebuilt
    /// by GatherDeadFishList.
    /// </summary>
    private List<FishData> m_deadFish = new List<FishData>();
    /// <summary>
    /// Index into m_deadFish of the fish on screen; the arrows wrap it and RefreshFish clamps it
    /// when the list shrinks.
    /// </summary>
    private int m_currentFishIndex = 0;
    private List<AutopsyItem> m_items = new List<AutopsyItem>();
    /// <summary>
    /// Set by either revive button so further taps are ignored until the cloud reply or the ad
    /// callback clears it.
    /// </summary>
    private bool m_bReviving = false;
    private Vector3 m_deadFishPosition = Vector3.zero;
    private CanvasGroup m_canvasGroup;
    private Guid _rewardGuid;

    #endregion

    #region PUBLIC_CLASSES
    /// <summary>
    /// Shape the ReviveFishWithGems reply is deserialized into: a nonzero Error skips the revive,
    /// and on zero Balance becomes the local gem count.
    /// </summary>
    public class ReviveFishWithGemsResponse
    {
        public int     Error;
        public int     Balance;
    }

    /// <summary>
    /// One value per damage row; AutopsyItem sends its value with OpenSolutionCenter, and
    /// AutopsySolutionCenter uses it to choose which tips category to show.
    /// </summary>
    public enum DamageType
    {
        Environment,
        Overfed,
        Ick,
        Fungal,
        Starvation,
    }

    #endregion

    #region PUBLIC_METHODS

    /// <summary>
    /// Only raises the close event; HandleCloseAutopsy, subscribed in Awake, does the hiding.
    /// </summary>
    public void SelectClose()
    {
        SoundController.Play("SFX_TapButton2");
        EventManager.Autopsy.OnCloseAutopsy();
    }

    /// <summary>
    /// Steps back with wraparound: with three dead fish, index 0 becomes 2.
    /// </summary>
    public void SelectPreviousFish()
    {
        SoundController.Play("SFX_TapButton1");
        m_currentFishIndex--;
        if (m_currentFishIndex < 0)
        {
            m_currentFishIndex = m_deadFish.Count - 1;
        }
        DisplayCurrentFish();
    }

    /// <summary>
    /// Steps forward with wraparound: with three dead fish, index 2 becomes 0.
    /// </summary>
    public void SelectNextFish()
    {
        SoundController.Play("SFX_TapButton1");
        m_currentFishIndex++;
        if (m_currentFishIndex >= m_deadFish.Count)
        {
            m_currentFishIndex = 0;
        }
        DisplayCurrentFish();
    }

    /// <summary>
    /// Deletes the fish on screen, then RefreshFish re-reads the save and closes the panel if that
    /// was the last dead fish.
    /// </summary>
    public void SelectDelete()
    {
        SoundController.Play("SFX_ToiletFlush");
        GameControl.Instance.DeleteFish(m_deadFish[m_currentFishIndex].id);
        RefreshFish();
    }

    /// <summary>
    /// The gem balance is checked locally first; when it is short the bank tab of the supply store
    /// opens and m_bReviving stays false. Otherwise input stays locked and the guard stays set
    /// until HandleReviveFishWithGems gets the reply, and the cost goes to the server as
    /// costToReviveFish.
    /// </summary>
    public void SelectReviveWithGems()
    {
        if (m_bReviving)
        {
            return;
        }
        SoundController.Play("SFX_TapButton1");
        int gemCount = GameSave.GetCurrency("GM");
        if (gemCount < GameSettings.costToReviveFish)
        {
            AnalyticSystem.ReportEvent("FT2.ECONOMY.INSUFFICIENT_GEMS");
            EventManager.SupplyStore.OnOpenSupplyStore("bank", "autopsy_nogems");
            return;
        }

        m_bReviving = true;
        GameSystem.InputLock();
        // Subscribed before the request is sent so the reply cannot arrive before the handler is
        // in place.
        EventManager.Cloud.CloudScriptResponse += HandleReviveFishWithGems;
        PlayFab.Json.JsonObject args = new PlayFab.Json.JsonObject()
                {
                    { "costToReviveFish", GameSettings.costToReviveFish }
                };
        EventManager.Cloud.OnCloudScriptRequest("ReviveFishWithGems", args);
    }

    /// <summary>
    /// The guard is set before the ad starts so taps while it plays do nothing; HandleAd clears it
    /// whether or not the ad succeeded.
    /// </summary>
    public void SelectReviveWithAd()
    {
        if (m_bReviving)
        {
            return;
        }
        SoundController.Play("SFX_TapButton1");
        m_bReviving = true;
        VeltaliaAdSystem.PlayAd(m_reviveFishAdId, HandleAd, false);
    }

    #endregion

    #region PRIVATE_METHODS

    /// <summary>
    /// Subscribing here rather than in OnEnable keeps the handlers attached while the object is
    /// inactive, which is how HandleOpenAutopsy can activate it. m_deadFishPosition is read before
    /// any animation has moved the image.
    /// </summary>
    void Awake()
    {
        gameObject.SetActive(false);
        m_items = new List<AutopsyItem>() { m_environmentDamage, m_overfedDamage, m_ickDamage, m_fungalDamage, m_starvationDamage };
        m_deadFishPosition = m_deadFishImage.transform.localPosition;
        m_canvasGroup = GetComponent<CanvasGroup>();
        EventManager.Autopsy.OpenAutopsy += HandleOpenAutopsy;
        EventManager.Autopsy.CloseAutopsy += HandleCloseAutopsy;
        EventManager.Autopsy.OpenSolutionCenter += HandleOpenSolutionCenter;
    }

    /// <summary>
    /// Removes the same three handlers Awake added so the events stop calling this component once
    /// it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        EventManager.Autopsy.OpenAutopsy -= HandleOpenAutopsy;
        EventManager.Autopsy.CloseAutopsy -= HandleCloseAutopsy;
        EventManager.Autopsy.OpenSolutionCenter -= HandleOpenSolutionCenter;
    }

    /// <summary>
    /// Activates the object first, since Unity cannot start a coroutine on an inactive one.
    /// GatherDeadFishList runs before DisplayCurrentFish so the opened fish becomes the current
    /// index, and alpha is zeroed so the fade starts from invisible.
    /// </summary>
    private void HandleOpenAutopsy(Fish fishToView)
    {
        gameObject.SetActive(true);
        GameSystem.AddBackButtonListener(gameObject);
        m_costToReviveText.text = GameSettings.costToReviveFish.ToString();
        GatherDeadFishList(fishToView);
        DisplayCurrentFish();

        m_canvasGroup.alpha = 0;
        StartCoroutine(_Showing());
        AnalyticSystem.ReportEvent("FT2.ACTION.SELECT_AUTOPSY", new Dictionary<string, object> { { "fishSpecies", DataStorage.FishDefs.GetName(fishToView.BodyType, fishToView.FinType) } });
    }

    /// <summary>
    /// Fades the panel in over 0.45 seconds with input locked: 0.225 seconds in, t is 0.5 and so is
    /// the alpha. Alpha is set to exactly 1 before input is unlocked.
    /// </summary>
    private IEnumerator _Showing()
    {
        GameSystem.InputLock();
        float t = 0;
        float startTime = Time.time;
        while (t < 1)
        {
            t = (Time.time - startTime) / 0.45f;
            if (t > 1)
            {
                t = 1;
            }
            m_canvasGroup.alpha = t;
            yield return 0;
        }
        m_canvasGroup.alpha = 1;
        GameSystem.InputUnlock();
    }

    private void HandleCloseAutopsy()
    {
        gameObject.SetActive(false);
        GameSystem.RemoveBackButtonListener(gameObject);
    }

    /// <summary>
    /// Only reports analytics for the current fish and the chosen category; AutopsySolutionCenter
    /// subscribes to the same event to open the tips.
    /// </summary>
    private void HandleOpenSolutionCenter(DamageType damageType)
    {
        FishData deadFish = m_deadFish[m_currentFishIndex];
        AnalyticSystem.ReportEvent("FT2.ACTION.OPEN_AUTOPSY_REPORT_TIPS", new Dictionary<string, object> { { "fishSpecies", DataStorage.FishDefs.GetName(deadFish.bodyType, deadFish.finType) }, { "category", damageType.ToString() } });
    }

    private void BackButtonPressed()
    {
        SelectClose();
    }

    /// <summary>
    /// An empty list closes the panel, because DisplayCurrentFish indexes the list; otherwise the
    /// index is clamped, so removing the third of three fish moves index 2 to 1.
    /// </summary>
    private void RefreshFish()
    {
        GatherDeadFishList();
        if (m_deadFish.Count == 0)
        {
            SelectClose();
        }
        else
        {
            if (m_currentFishIndex >= m_deadFish.Count)
            {
                m_currentFishIndex = m_deadFish.Count - 1;
            }
            DisplayCurrentFish();
        }
    }

    /// <summary>
    /// Keeps fish whose health is at or below zero. When fishToView is one of them its position
    /// becomes the current index; otherwise the index is left as it was.
    /// </summary>
    private void GatherDeadFishList(Fish fishToView = null)
    {
        m_deadFish.Clear();
        List<FishData> fishDataList = GameSave.Fish.GetObjects();
        foreach (FishData fishData in fishDataList)
        {
            if (fishData.health <= 0)
            {
                m_deadFish.Add(fishData);
                if (fishToView != null && fishToView.Id == fishData.id)
                {
                    m_currentFishIndex = m_deadFish.Count - 1;
                }
            }
        }
    }

    /// <summary>
    /// Needs a non-empty list and a valid m_currentFishIndex. Below GameSettings.ageUntilTeen the
    /// fish is labelled baby and below ageUntilAdult juvenile, both with an unknown price; older
    /// fish show their species name and breed price.
    /// </summary>
    private void DisplayCurrentFish()
    {
        FishData deadFish = m_deadFish[m_currentFishIndex];
        if (deadFish.age < GameSettings.ageUntilTeen)
        {
            m_nameText.text = "Subject: " + ScriptLocalization.fishpanel.baby;
            m_priceText.text = "Price: ?";
        }
        else if (deadFish.age < GameSettings.ageUntilAdult)
        {
            m_nameText.text = "Subject: " + ScriptLocalization.fishpanel.juvenile;
            m_priceText.text = "Price: ?";
        }
        else
        {
            m_nameText.text = "Subject: " + DataStorage.FishDefs.GetName(deadFish.bodyType, deadFish.finType);
            m_priceText.text = "Price: " + GameSave.GetBreedPrice(deadFish.bodyType, deadFish.finType);
        }
        // GetRarity results the switch maps to labels; any other value leaves the rarity text as
        // it was.
        const int common = 0;
        const int uncommon = 1;
        const int rare = 2;
        switch (DataStorage.FishDefs.GetRarity(deadFish.bodyType, deadFish.finType))
        {
            case common:
                m_rarityText.text = "Rarity: " + ScriptLocalization.ui.common;
                break;
            case uncommon:
                m_rarityText.text = "Rarity: " + ScriptLocalization.ui.uncommon;
                break;
            case rare:
                m_rarityText.text = "Rarity: " + ScriptLocalization.ui.rare;
                break;
        }
        m_ageText.text = "Age: " + deadFish.age;
        int deadFishCount = m_deadFish.Count;
        // A single dead fish hides the counter and arrows. Otherwise the counter is 1-based: index
        // 1 of 5 shows "2 / 5".
        if (deadFishCount == 1)
        {
            m_fishNumText.text = string.Empty;
            m_nextButton.SetActive(false);
            m_previousButton.SetActive(false);
        }
        else
        {
            m_fishNumText.text = (m_currentFishIndex + 1) + " / " + m_deadFish.Count;
            m_nextButton.SetActive(true);
            m_previousButton.SetActive(true);
        }
        // Each row's share is its damage over the total: with environment 30 and starvation 10 the
        // total is 40, giving 0.75 and 0.25. A total at or below zero is raised to 1 so nothing
        // divides by zero.
        float totalDamage = deadFish.environmentDamage + deadFish.overfedDamage + deadFish.ickDamage + deadFish.fungalDamage + deadFish.starvationDamage;
        if (totalDamage <= 0)
        {
            totalDamage = 1;
        }
        m_environmentDamage.Setup((float)deadFish.environmentDamage / totalDamage);
        m_overfedDamage.Setup((float)deadFish.overfedDamage / totalDamage);
        m_ickDamage.Setup((float)deadFish.ickDamage / totalDamage);
        m_fungalDamage.Setup((float)deadFish.fungalDamage / totalDamage);
        m_starvationDamage.Setup((float)deadFish.starvationDamage / totalDamage);
        // Runs after every Setup because it sorts on the HealthLost values Setup just set.
        SortItems();
    }

    /// <summary>
    /// Orders rows by HealthLost, largest first, and sets each row's sibling index to its place so
    /// the on-screen order follows. List.Sort is not stable, so rows with equal values may swap.
    /// </summary>
    private void SortItems()
    {
        m_items.Sort(delegate(AutopsyItem x, AutopsyItem y)
        {
            return y.HealthLost.CompareTo(x.HealthLost);
        });
        for (int i = 0; i < m_items.Count; i++)
        {
            m_items[i].transform.SetSiblingIndex(i);
        }
    }

    /// <summary>
    /// Resets the current fish in the save: full health, no damage, food at 100, zeroed counters,
    /// agesChecked set to its age and lastTimeChecked to the current seconds since start. With
    /// health above zero it drops out of the next GatherDeadFishList.
    /// </summary>
    private void ReviveCurrentFish()
    {
        FishData fishData = m_deadFish[m_currentFishIndex];
        fishData.agesChecked = fishData.age;
        fishData.health = GameSettings.maxHealth;
        fishData.lastTimeChecked = (int)GameSave.TimeSinceStart.TotalSeconds;
        fishData.secondsAccumulated = 0;
        fishData.infested = 0;
        fishData.food = 100;
        fishData.environmentDamage = 0;
        fishData.ickDamage = 0;
        fishData.fungalDamage = 0;
        fishData.starvationDamage = 0;
        fishData.overfedDamage = 0;
        GameSave.Fish.SetObject(fishData);
        SaveController.SaveGame();
    }

    /// <summary>
    /// CloudScriptResponse also carries replies for other functions, so only the ReviveFishWithGems
    /// reply is handled and only it unsubscribes. On success the server's Balance replaces the
    /// local gem count and is broadcast before the revive starts; on an error nothing is spent
    /// locally and the fish stays dead.
    /// </summary>
    void HandleReviveFishWithGems(string function, object args)
    {
        if (function == "ReviveFishWithGems")
        {
            EventManager.Cloud.CloudScriptResponse -= HandleReviveFishWithGems;
            string str = ((global::PlayFab.Json.JsonObject)args).ToString();
            ReviveFishWithGemsResponse response = JsonWrapper.DeserializeObject<ReviveFishWithGemsResponse>(str);
            if (response != null)
            {
                if (response.Error != 0)
                {
                    Debug.LogError("DIDN'T HAVE ENOUGH MONEY TO REVIVE");
                }
                else
                {
                    SaveController.UpdateCurrency("GM", response.Balance);
                    Dictionary<string, int> balances = new Dictionary<string, int>() {{"GM", response.Balance}};
                    EventManager.Cloud.OnCurrenciesResponse(balances);
                    AnalyticSystem.ReportEvent("FT2.ECONOMY.GEM_SPEND", new Dictionary<string, object> { {"source", "reviveFish"}, {"price", GameSettings.costToReviveFish} });
                    AnalyticSystem.VirtualCurrencyPurchase("reviveFish", "GM", GameSettings.costToReviveFish, 1);
                    FishData deadFish = m_deadFish[m_currentFishIndex];
                    AnalyticSystem.ReportEvent("FT2.ACTION.REVIVE_FISH_WITH_GEMS", new Dictionary<string, object> { { "fishSpecies", DataStorage.FishDefs.GetName(deadFish.bodyType, deadFish.finType) } }); 
                    // StartCoroutine runs _ReviveFish up to its first yield now, so the fish is
                    // already saved as revived and InputLock called again before the lines below
                    // release this request's lock.
                    StartCoroutine(_ReviveFish());
                }
            }
            // Reached on every reply to this request, including an error or a null deserialized
            // response, so the guard and the lock from SelectReviveWithGems are always released.
            m_bReviving = false;
            GameSystem.InputUnlock();
        }
    }

    /// <summary>
    /// On success the revive starts; either way the guard is cleared so the buttons work again.
    /// </summary>
    private void HandleAd(bool success)
    {
        if (success)
        {
            FishData deadFish = m_deadFish[m_currentFishIndex];
            AnalyticSystem.ReportEvent("FT2.ACTION.REVIVE_FISH_WITH_AD", new Dictionary<string, object> { { "fishSpecies", DataStorage.FishDefs.GetName(deadFish.bodyType, deadFish.finType) } });
            StartCoroutine(_ReviveFish());
        }
        
        m_bReviving = false;
    }

    /// <summary>
    /// Locks input, writes the revived fish to the save and announces it before any waiting, so the
    /// change is stored before the one-second pause. The image then slides 100 units left while
    /// fading out over 0.4 seconds, and comes back from 100 units right while fading in over 0.75
    /// seconds.
    /// </summary>
    private IEnumerator _ReviveFish()
    {
        Color deadFishColor = Color.white;
        GameSystem.InputLock();
        ReviveCurrentFish();
        EventManager.Autopsy.OnFishRevived(m_deadFish[m_currentFishIndex].id);
        m_heartRateAnimator.SetBool("Dead", false);
        SoundController.Play("ReviveFish");
        yield return new WaitForSeconds(1f);
        {
            float t = 0;
            float startTime = Time.time;
            Vector3 startPos = m_deadFishPosition;
            Vector3 endPos = m_deadFishPosition + (Vector3.left * 100f);
            while (t < 1)
            {
                t = (Time.time - startTime) / 0.4f;
                if (t > 1)
                {
                    t = 1;
                }
                deadFishColor.a = 1f - t;
                m_deadFishImage.color = deadFishColor;
                m_deadFishImage.transform.localPosition = Vector3.Lerp(startPos, endPos, t);
                yield return 0;
            }
        }
        {
            float t = 0;
            float startTime = Time.time;
            Vector3 startPos = m_deadFishPosition + (Vector3.right * 100f);
            Vector3 endPos = m_deadFishPosition;
            while (t < 1)
            {
                t = (Time.time - startTime) / 0.75f;
                if (t > 1)
                {
                    t = 1;
                }
                deadFishColor.a = t;
                m_deadFishImage.color = deadFishColor;
                m_deadFishImage.transform.localPosition = Vector3.Lerp(startPos, endPos, t);
                yield return 0;
            }
        }
        m_deadFishImage.color = Color.white;
        m_deadFishImage.transform.localPosition = m_deadFishPosition;
        m_heartRateAnimator.SetBool("Dead", true);
        // The revived fish is no longer dead, so this shows another dead fish or closes the panel.
        RefreshFish();
        GameSystem.InputUnlock();
    }

    #endregion
}
