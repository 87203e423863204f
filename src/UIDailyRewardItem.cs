/*
 * One day's cell in the daily rewards list. Setup stores the 0-based day and prize, works out
 * whether that day is acquired, waiting, available or not yet reachable, spawns the prize view and
 * pops the cell in with a staggered scale animation. Update counts down a waiting day once per
 * second and unlocks it at zero, UpdateAppearance restyles the texts, banner and item animation
 * for the current state and passes it to the prize view, and SelectItem raises the collection
 * event.
 */
using UnityEngine;
using System.Collections;

public class UIDailyRewardItem : MonoBehaviour
{
    public enum State { Acquired, Waiting, Available, Unavailable };

    [SerializeField]
    private Transform m_itemRoot;

    [SerializeField]
    private UnityEngine.UI.Text m_dayNumText;

    [SerializeField]
    private UnityEngine.UI.Text m_timerText;

    [SerializeField]
    private UnityEngine.UI.Text m_readyToOpenText;

    [SerializeField]
    private GameObject m_banner;

    [SerializeField]
    private UnityEngine.UI.Text m_bannerText;

    /// <summary>
    /// Starts at 0, so the first countdown refresh is immediate once a second of game time has
    /// passed since launch.
    /// </summary>
    float m_lastUpdatedTimeText = 0f;

    int m_day = 0;

    State m_state = State.Unavailable;

    DailyRewardsPrizeConfig m_prizeConfig;

    UIDailyRewardPrefab m_itemSpawnedPrefab;

    Animation m_itemAnimation;

    /// <summary>
    /// Blocks a second claim within one Setup; only Setup resets it.
    /// </summary>
    private bool m_bClaimed = false;

    public void SelectItem()
    {
        if (m_state != State.Available || m_bClaimed)
        {
            // Don't allow the player to collect the reward again
            return;
        }

        m_bClaimed = true;

        // Fire off event
        EventManager.DailyRewards.OnDailyRewardCollected(m_day, m_prizeConfig);
    }

    public void Setup(int dayNum, DailyRewardsPrizeConfig prizeConfig, GameObject itemPrefab)
    {
        m_day = dayNum;
        m_prizeConfig = prizeConfig;
        m_itemAnimation = m_itemRoot.GetComponent<Animation>();

        // The shown day is 1-based: day index 0 appears as Day 1.
        m_dayNumText.text = "Day " + (m_day + 1);

        // Determine state
        m_state = DetermineState(m_day);
        m_bClaimed = false;

        // Spawn and set details for the prize's view
        GameObject item = GameObject.Instantiate(itemPrefab);
        item.transform.SetParent(m_itemRoot);
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = Vector3.zero;

        m_itemSpawnedPrefab = item.GetComponent<UIDailyRewardPrefab>();
        m_itemSpawnedPrefab.Setup(prizeConfig);

        // Update the appearance
        UpdateAppearance();

        // Starts at zero scale so the cell stays hidden until _Showing grows it.
        transform.localScale = Vector3.zero;
        StartCoroutine(_Showing());
    }

    IEnumerator _Showing()
    {
        // Introduce items one at a time
        yield return new WaitForSeconds(m_day * 0.04f);

        // Interpolation to overshoot position
        float t = 0f;
        // After a delay of m_day × 0.04 s (day 5 waits 0.2 s), t runs from 0 to 1 over 0.4 s and
        // is clamped so the last frame lands exactly on 1.
        float startTime = Time.time;

        Vector3 scale = new Vector3(0, 0, 0);
        while (t < 1f)
        {
            t = (Time.time - startTime) / 0.4f;
            if (t > 1f)
                t = 1f;

            // Only x and y are eased; z stays at 1.
            scale.x = scale.y = Mathfx.Berp(0, 1, t);
            scale.z = 1;
            transform.localScale = scale;

            yield return 0;
        }
        transform.localScale = Vector3.one;
    }

    void Update()
    {
        // Only a Waiting day changes state over time; the others stay fixed until the next Setup.
        if (m_state == State.Waiting)
        {
            // Update time text once every second
            if (Time.time - m_lastUpdatedTimeText >= 1f)
            {
                // When this reaches 0 the day unlocks here, without DetermineState running again.
                int timeRemaining = DailyRewards.GetSecondsRemainingUntilAvailable();
                m_timerText.text = Utils.SecondsToString(timeRemaining);
                m_lastUpdatedTimeText = Time.time;

                if (timeRemaining == 0)
                {
                    m_state = State.Available;
                    UpdateAppearance();
                }
            }
        }
    }

    void UpdateAppearance()
    {
        switch (m_state)
        {
            // A collected day fades its number to 20% alpha.
            case State.Acquired:
                // Text for day number
                m_dayNumText.color = new Color(1, 1, 1, 0.2f);

                // Hide all other extraneous texts
                m_timerText.gameObject.SetActive(false);
                m_readyToOpenText.gameObject.SetActive(false);
                m_banner.SetActive(false);

                // Stop animation
                m_itemAnimation.Rewind();
                m_itemAnimation.Stop();
                break;
            case State.Waiting:
                // Text for day number
                m_dayNumText.color = Color.white;

                // Text for state/timer
                m_timerText.gameObject.SetActive(true);
                m_timerText.text = Utils.SecondsToString(DailyRewards.GetSecondsRemainingUntilAvailable());
                m_readyToOpenText.gameObject.SetActive(false);

                UpdateBannerDisplay(m_prizeConfig);

                // Stop animation
                m_itemAnimation.Rewind();
                m_itemAnimation.Stop();
                break;
            case State.Available:
                // Text for day number
                m_dayNumText.color = Color.white;

                // Text for state/timer
                m_timerText.gameObject.SetActive(false);
                m_readyToOpenText.gameObject.SetActive(true);

                UpdateBannerDisplay(m_prizeConfig);

                // Play animation
                m_itemAnimation.Rewind();
                // Only Available plays the item animation; every other state rewinds it and stops
                // it at its start.
                m_itemAnimation.Play();
                break;
            case State.Unavailable:
                // Text for day number
                m_dayNumText.color = Color.white;

                // Text for next available
                m_timerText.gameObject.SetActive(false);
                m_readyToOpenText.gameObject.SetActive(false);

                UpdateBannerDisplay(m_prizeConfig);

                // Stop animation
                m_itemAnimation.Rewind();
                m_itemAnimation.Stop();
                break;
        }

        // Update the view
        m_itemSpawnedPrefab.SetState(m_state);
    }

    void UpdateBannerDisplay(DailyRewardsPrizeConfig prizeConfig)
    {
        // With no price reference the day number shows; with one, the banner takes its place.
        if (string.IsNullOrEmpty(prizeConfig.ItemPriceRef))
        {
            m_banner.SetActive(false);
            m_dayNumText.gameObject.SetActive(true);
        }
        else
        {
            m_banner.SetActive(true);
            m_dayNumText.gameObject.SetActive(false);

            // Also update the banner text
            StoreItemDefinition storeItem = DataStorage.GetStoreItem(prizeConfig.ItemPriceRef);
            if (storeItem != null)
            {
                // Get the cost of the item from the store item definition
                string amount = string.Empty;
                // Real-money price text is used as is; otherwise cost is divided by 100 with two
                // decimals, so 499 becomes "4.99 VALUE!".
                if (!string.IsNullOrEmpty(storeItem.realMoneyCost))
                {
                    amount = storeItem.realMoneyCost;
                }
                else
                {
                    amount = (storeItem.cost / 100f).ToString("F2");
                }

                // Update the text
                m_bannerText.text = amount + " VALUE!";
            }
            else
            {
                // The banner stays visible with its previous text when the store item is missing.
                Debug.LogError("Couldn't find store item: " + prizeConfig.ItemPriceRef);
            }
        }
    }

    State DetermineState(int dayNum)
    {
        // On a fresh save at day 0, day 0 is available at once, with no 24-hour wait.
        if (dayNum == 0 && GameSave.DailyRewards.Day == 0)
        {
            return State.Available;
        }
        else
        {
            // Days before the saved day are collected and days after it are locked; with saved day
            // 3, days 0–2 are Acquired and days from 4 on are Unavailable.
            if (dayNum < GameSave.DailyRewards.Day)
            {
                return State.Acquired;
            }
            else if (dayNum > GameSave.DailyRewards.Day)
            {
                return State.Unavailable;
            }
            else // Today
            {
                // 86400 seconds is 24 hours: collected 20 hours ago is 72000 s, so the day is
                // Waiting; 25 hours ago it is Available.
                if ((GameSystem.GetCurrentServerDateTime() - GameSave.DailyRewards.TimeLastCollected).TotalSeconds < 86400)
                {
                    return State.Waiting;
                }
                else
                {
                    return State.Available;
                }
            }
        }
    }
}
