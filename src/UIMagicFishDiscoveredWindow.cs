/*
 * Presents one newly discovered magic fish: a large static fish, its name shrinking and fading
 * into place, its magic description, and a row of all seven magic fish where undiscovered ones are
 * blacked out and the new one fades in with an animation and confetti. IsShowing tells
 * UIFishDiscoveryCenter the window is busy, and dismissing it by OK or back button hides it and
 * calls WindowDismissed so the next queued fish can appear. The share button appears only when FB
 * reports a logged-in user.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class UIMagicFishDiscoveredWindow : MonoBehaviour
{
    [SerializeField]
    private GameObject m_staticFishPrefab;

    [SerializeField]
    private Transform m_fishRoot;

    [SerializeField]
    private float m_staticFishScale;

    [SerializeField]
    private Text m_fishNameText;

    [SerializeField]
    private Text m_fishDescriptionText;

    [SerializeField]
    private RuntimeAnimatorController m_animController;

    [SerializeField]
    private GameObject m_shareButton;

    [SerializeField]
    private GameObject m_confettiPrefab;

    private Color m_textColor;

    private FishData m_fishData;

    public bool IsShowing { get; private set; }

    public void Show(FishData magicFishData)
    {
        if (FB.IsLoggedIn)
        {
            m_shareButton.SetActive(true);
        }
        else
        {
            m_shareButton.SetActive(false);
        }

        m_fishData = magicFishData;

        // Set before building the content so the discovery center opens no other window meanwhile.
        IsShowing = true;
        gameObject.SetActive(true);

        // Destroy all child objects on the root
        for (int i = 0; i < m_fishRoot.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so the children stay in place and
            // indexing up to childCount reaches each of them.
            Destroy(m_fishRoot.GetChild(i).gameObject);
        }

        // Create the new fish and have it do its thing
        GameObject newFishObj = Instantiate(m_staticFishPrefab);
        newFishObj.transform.SetParent(m_fishRoot);
        newFishObj.transform.localPosition = Vector3.zero;
        newFishObj.transform.localScale = Vector3.one;

        UIStaticFish uiFish = newFishObj.GetComponent<UIStaticFish>();
        uiFish.Init(magicFishData.bodyType, magicFishData.finType);

        // Scale this fish appropriately
        newFishObj.transform.localScale = new Vector3(m_staticFishScale, m_staticFishScale, 1f);

        // Set the text appropriately
        m_fishNameText.text = DataStorage.FishDefs.GetName(magicFishData.bodyType, magicFishData.finType, false);

        // The original name colour is saved before alpha is zeroed; _ShowText fades back to it and
        // SelectedOkButton restores it.
        m_textColor = m_fishNameText.color;
        Color modifiedColor = m_textColor;
        modifiedColor.a = 0;
        m_fishNameText.color = modifiedColor;

        // set the magic description text appropriately
      int magicIndex = GameSave.IsFishMagic(magicFishData.bodyType, magicFishData.finType);
        if (magicIndex > -1)
        {
          // The magic index is one above the MagicFish value, so an index of 1 maps to the enum
          // value 0.
          MagicFish magicfish = (MagicFish)(magicIndex - 1);
          m_fishDescriptionText.text = GameSave.GetMagicFishDescription(magicfish);
        }

        // Create other magic fish, but keep them blacked out
        CreateOtherMagicFish(magicFishData);

        // Play sound
        SoundController.Play("SFX_BubbleReveal");

        // Starts after 0.8 seconds, the same delay before the new fish in the row fades in.
        StartCoroutine(_ShowText(0.8f));
      GameSystem.AddBackButtonListener(gameObject);
    }

    public void SelectedOkButton()
    {
        // Destroy any fish that may be more than 1
        // These partial fish can occur if the player speeds through the experience
        for (int i = 0; i < m_fishRoot.childCount; i++)
        {
            Destroy(m_fishRoot.GetChild(i).gameObject);
        }

        m_fishNameText.color = m_textColor;
        gameObject.SetActive(false);
        // Marked not showing before WindowDismissed, because the center's Show checks IsShowing
        // before opening the next window.
        IsShowing = false;

        UIFishDiscoveryCenter.WindowDismissed();

        if (m_fishData.bodyType != 8 || m_fishData.finType != 12)
        {
            // Skip this for Whale Shark because it spams the analytics a bit much.
            AnalyticSystem.ReportEvent("FT2.ACTION.DISMISS_MAGIC_FISH");
        }

      GameSystem.RemoveBackButtonListener(gameObject);
    }

    public void SelectFacebookShareButton()
    {
        if (FacebookController.Exists())
        {
            var url = "http://cdn.gamestudio.example/ft2/facebook/shareimages/ShareDialog_MagicFish.html";
            FB.ShareLink(new Uri(url), "This is my title", "This is my description", new Uri(url), null);
        }
    }

    // Use this for initialization
    private void Start()
    {
        IsShowing = false;
        // Starts hidden; Show reactivates it.
        gameObject.SetActive(false);
    }

    private void CreateOtherMagicFish(FishData magicFishData)
    {
        GameObject newFish = null;

        // The row starts at x = -320 and steps 110 right, so the seventh fish (i = 6) sits at x =
        // 340, all at z = 1.
        Vector3 pos = new Vector3(-320, -300, 1);

        // Fish is located at 110 px away from each other
        for (int i = 0; i < 7; i++)
        {
            GameObject fishObj = Instantiate(m_staticFishPrefab);
            fishObj.transform.SetParent(m_fishRoot);
            fishObj.transform.localPosition = pos + new Vector3(110, 0, 0) * i;
            fishObj.transform.localScale = Vector3.one;

            UIStaticFish uiFish = fishObj.GetComponent<UIStaticFish>();
            // Slots 1 to 7 of the paired body and fin tables each name one magic fish.
            uiFish.Init(GetMagicBodyID(i + 1), GetMagicFinID(i + 1));

            // Scale this fish appropriately
            fishObj.transform.localScale = new Vector3(m_staticFishScale * 0.35f, m_staticFishScale * 0.35f, 1f);

            // if not discovered - BLACK OUT
            if (!GameSave.HasFishBeenDiscovered(GetMagicBodyID(i + 1), GetMagicFinID(i + 1)))
            {
                BlackOutFish(fishObj);
            }

            // Check for new magic fish
            if ( magicFishData.bodyType == GetMagicBodyID(i+1) && magicFishData.finType == GetMagicFinID(i+1))
            {
                // The row copy of the fish being shown starts at zero scale with its own Animator;
                // _AnimateFish hides it with a CanvasGroup, then after 0.8 seconds sets
                // BeginAnimation true and fades it in, so BeginAnimation stays false until then.
                fishObj.transform.localScale = Vector3.zero;
                newFish = fishObj;

                Animator fishAnim = fishObj.AddComponent<Animator>();
                fishAnim.runtimeAnimatorController = m_animController;

                StartCoroutine(_AnimateFish(fishObj));
                fishAnim.SetBool("BeginAnimation", false);
            }
        }

        // Move newFish to the front for its animation
        if (newFish != null)
        {
            // Moved to the last sibling so the UI draws it above the other row fish during its
            // animation.
            newFish.transform.SetAsLastSibling();
        }
    }

    private void BlackOutFish(GameObject fish)
    {
        Image[] images = fish.GetComponentsInChildren<Image>(true);
        foreach (Image img in images)
        {
            // Every Image under the fish, inactive ones included, turns black, leaving only its
            // silhouette.
            img.color = Color.black;
        }
    }

    private IEnumerator _ShowText(float startDelay)
    {
        yield return new WaitForSeconds(startDelay);

        float startTime = Time.time;
        const float duration = 0.35f;
        float t = 0;

        Vector3 startScale = new Vector3(3, 3, 1);
        Vector3 endScale = Vector3.one;

        Color color = m_textColor;

        // Over 0.35 seconds the name shrinks from 3× to normal scale while its alpha rises with t;
        // at 0.175 seconds scale is 2 and alpha 0.5. The end values are then set exactly.
        while (t < 1)
        {
            t = (Time.time - startTime) / duration;
            if (t > 1) t = 1;

            m_fishNameText.transform.localScale = Vector3.Lerp(startScale, endScale, t);

            color.a = t;
            m_fishNameText.color = color;

            yield return 0;
        }

        m_fishNameText.transform.localScale = endScale;
        m_fishNameText.color = m_textColor;
    }

    private IEnumerator _AnimateFish(GameObject newFish)
    {
        CanvasGroup canvasGroup = newFish.AddComponent<CanvasGroup>();
        // The CanvasGroup keeps the fish and all its images invisible until the fade begins.
        canvasGroup.alpha = 0;

        yield return new WaitForSeconds(0.8f);

        newFish.GetComponent<Animator>().SetBool("BeginAnimation", true);

        float startTime = Time.time;
        const float duration = 0.5f;
        float t = 0;

        while (t < 1)
        {
            t = (Time.time - startTime) / duration;
            if (t > 1) t = 1;

            canvasGroup.alpha = t;

            yield return 0;
        }

        // Also show particle effects
        GameObject effect = Instantiate(m_confettiPrefab);
        // Confetti is parented under the fish root, so the next Show or dismissal destroys it with
        // the fish.
        effect.transform.SetParent(m_fishRoot);
    }

    #region Magic fish ids

      /// <summary>
      /// Paired lookups: the same index in both tables gives one magic fish's body and fin IDs;
      /// indexes outside 1 to 7 give -1.
      /// </summary>
      private int GetMagicBodyID(int index)
      {
        switch (index)
        {
          case 1:  return 9 ;
          case 2:  return 8 ;
          case 3:  return 18 ;
          case 4:  return 15;
          case 5:  return 6 ;
          case 6:  return 19 ;
          case 7:  return 7 ;
          default: return -1;
        }
      }

      private int GetMagicFinID(int index)
      {
        switch (index)
        {
          case 1:  return 7 ;
          case 2:  return 12;
          case 3:  return 15;
          case 4:  return 8 ;
          case 5:  return 2 ;
          case 6:  return 3 ;
          case 7:  return 13;
          default: return -1;
        }
      }

    #endregion

    private void BackButtonPressed()
    {
        // The back button dismisses through the same path as OK, including removal of the back
        // button listener.
        SelectedOkButton();
    }
}
