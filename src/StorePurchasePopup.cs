/*
 * Shows a summary popup after an upgrade or research item is bought, filling the image, title,
 * header, name and description from the store definition. Start hides the popup and subscribes to
 * ItemsPurchased there, so the handler stays attached while the object is inactive. A Facebook
 * share button appears only when the user is logged in, and sharing posts a link built from the
 * item id.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class StorePurchasePopup : MonoBehaviour
{
    private static StorePurchasePopup s_instance;

    [SerializeField]
    private Image displayImage;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text headerText;

    [SerializeField]
    private Text objectTextName;

    [SerializeField]
    private Text objectTextDescription;

    [SerializeField]
    private GameObject shareButton;

    private bool m_bAwaking = false;
    private bool IsShowing = false;

    private string shareMessageSmall;
    private string shareMessageLarge;
    private string shareMessageImageLink;

    public static StorePurchasePopup Instance
    {
        get
        {
            return s_instance;
        }
    }

    void Awake()
    {
        m_bAwaking = true;

        s_instance = this;

        m_bAwaking = false;
    }

    void Start()
    {
        Hide();

        EventManager.Cloud.ItemsPurchased += HandleItemsPurchased;
    }

    void Update()
    {
    }

    /// <summary>
    /// Handles the purchased items in order; when several items qualify, the texts and link of the
    /// last one stay on screen.
    /// </summary>
    private void HandleItemsPurchased(List<InventoryItem> items)
    {
        StoreItemDefinition item;
        bool anyShareableEvent = false;
        for (int i = 0; i < items.Count; i++)
        {
            Debug.Log("BOUGHT ITEM NAME: " + items[i].DisplayName);
            item = DataStorage.GetStoreItem(items[i].ItemId);

            if (item != null)
            {
                // Only upgrades and research items fill the popup; items with no definition are
                // skipped.
                if (item.tab == "upgrades" || item.tab == "research")
                {
                    displayImage.sprite = StoreMenu.GetSpriteForItemDefinition(item);
                    displayImage.SetNativeSize();
                    objectTextDescription.text = item.description;
                    objectTextName.text = item.name;

                    if (item.tab == "research")
                    {
                        titleText.text = "Research Complete!";
                        headerText.text = "You Researched:";
                        shareMessageSmall = "I just finished researching " + item.name + "!";
                        shareMessageLarge = "New Research Level!";
                        anyShareableEvent = true;
                    }
                    else if (item.tab == "upgrades" && item.constructTime > 0)
                    {
                        // This branch is reached for upgrades with a positive construction time;
                        // instant upgrades fall through to the branch below.
                        titleText.text = "Construction Purchased!";
                        headerText.text = "You are constructing:";
                        shareMessageSmall = "I just finished constructing the " + item.name + "! Build your own Fish Empire today!";
                        shareMessageLarge = "New Attraction!";
                        anyShareableEvent = true;
                    }
                    else
                    {
                        titleText.text = "Upgrade Purchased!";
                        headerText.text = "You Unlocked:";
                        shareMessageLarge = "New Upgrade!";
                        shareMessageSmall = "I just unlocked the " + item.name + "! Check out Fish Tycoon 2 and create your own tanks!";
                        anyShareableEvent = true;
                    }

                    // Spaces are stripped from the item id to form the page name. This is the only
                    // place where the share link is set.
                    shareMessageImageLink = "http://cdn.example/ft2/facebook/shareimages/" + item.id.Replace(" ", string.Empty) + ".html";
                }
                else
                {
                    anyShareableEvent = false;
                }
            }
        }

        if (anyShareableEvent)
        {
            Show();
        }
    }

    private void Show()
    {
        // The share button is shown only to users already logged in to Facebook.
        if (FB.IsLoggedIn)
        {
            shareButton.SetActive(true);
        }
        else
        {
            shareButton.SetActive(false);
        }

        IsShowing = true;

        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        IsShowing = false;
        this.gameObject.SetActive(false);
    }

    public void SelectFacebookShareButton()
    {
        if( !FacebookController.Exists() )
        {
            return;
        }

        // The link was set when a shareable purchase opened the popup. The same URI is passed as
        // both the content link and the photo link, with fixed title and description text.
        System.Uri link = new System.Uri( shareMessageImageLink );
        FB.ShareLink(
            link,
            "This is my title",
            "This is my description",
            link,
            null);
    }
}
