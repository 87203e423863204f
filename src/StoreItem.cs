/*
 * Renders one store entry from a StoreItemDefinition and handles its purchase outcomes. Setup
 * fills each assigned UI part: sale banner, bonus badge, spend button and price, place-in-tank
 * button, labels, and cost and reward visuals. It can also start a pulse animation for a tutorial
 * step. A purchase tap sends real-money items to in-app purchase and others to a cloud purchase
 * event after a balance check, and the Valid, Delayed and Failed handlers react to the result.
 * Inventory updates re-check whether the spend button should show.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class StoreItem : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] CurrencySpendButton m_spendButton = null;
    [SerializeField] GameObject m_placeButton = null;
    [SerializeField] Text m_costText = null;
    [SerializeField] NicerOutline m_costOutline = null;
    [SerializeField] Image m_rewardImage = null;
    [SerializeField] Image m_rewardType = null;
    [SerializeField] Text m_rewardAmount = null;
    [SerializeField] NicerOutline m_rewardOutline = null;
    [SerializeField] Image m_costImage = null;
    [SerializeField] Text m_nameLabel = null;
    [SerializeField] Text m_descLabel = null;
    [SerializeField] GameObject m_saleHolder = null;
    [SerializeField] Text m_saleText = null;
    [SerializeField] Text m_previousPriceText = null;
    [SerializeField] GameObject m_animatedHolder = null;
    [SerializeField] GameObject m_bonusHolder = null;
    [SerializeField] Image m_bonusImage = null;
    [SerializeField] TinyDictionary.StringSprite m_currencySprites = null;
    [SerializeField] TinyDictionary.StringColor m_currencyColors = null;

    private StoreItemDefinition m_definition;
    private bool m_bPulsing;

    /// <summary>
    /// Every UI reference is checked for null, so the same component works when a layout leaves
    /// some parts unassigned.
    /// </summary>
    public void Setup( StoreItemDefinition item, Sprite image, StoreMenu menu ) {
        m_definition = item;

        if( m_saleHolder != null ) {
            SetupSaleBanner();
        }

        if( m_animatedHolder != null ) {
            m_animatedHolder.SetActive( m_definition.animated );
        }

        if( m_bonusHolder != null ) {
            SetupBonusItem();
        }

        if( m_spendButton != null ) {

            bool available = ShouldItemBeAvailableForSale(); 
            m_spendButton.gameObject.SetActive( available );

            m_spendButton.m_id = item.id;
            if( available ) {
                m_spendButton.gameObject.SetActive( true );
                // Real-money items show a cost converted with the menu's inverse exchange rate and
                // rounded up: a cost of 5 at 1.35 gives 6.75, shown as 7. Other currencies use the
                // raw cost with offset 1 and no user currency.
                if( item.currency == "RM" ) {
                    m_spendButton.m_currency = "RM";
                    m_spendButton.m_realMoneyCost = item.realMoneyCost;
                    m_spendButton.m_cost = Mathf.CeilToInt( item.cost * menu.UsdExchangeInverse );
                    m_spendButton.m_currencyOffset = menu.CurrencyOffset;
                    m_spendButton.m_userCurrency = menu.UserCurrency;
                } else {
                    m_spendButton.m_currency = item.currency;
                    m_spendButton.m_cost = item.cost;
                    m_spendButton.m_currencyOffset = 1;
                    m_spendButton.m_userCurrency = string.Empty;
                }
                m_spendButton.m_reason = "Buy " + item.id;
                // Called directly because SetActive(true) on an object that is already active does
                // not run OnEnable again, and the button has to pick up the fields just set.
                m_spendButton.OnEnable();
            }
        }

        if (m_placeButton != null) {
            // A decoration shows the place button only when the player owns it and a save record
            // with tank index -999 exists for it. PlaceButtonSelected moves that record into the
            // current tank, after which this lookup no longer matches it.
            if (item.tab == "decorate") {
                InventoryItem inventoryItem = GameSave.GetInventoryItem(m_definition.id);
                if (inventoryItem != null) {
                    // check to make sure item isn't already placed in tank
                    TankItemSave tankItemSave = GameSave.GetTankItemData(inventoryItem.ItemId, -999);
                    if (tankItemSave == null) {
                        m_placeButton.SetActive(false);
                    } else {
                        m_placeButton.SetActive(true);
                    }
                } else {
                    m_placeButton.SetActive(false);
                }
            } else {
                m_placeButton.SetActive(false);
            }
        }

        if( m_nameLabel != null ) {
            m_nameLabel.text = item.name;
        }
        if( m_descLabel != null ) {
            m_descLabel.text = item.description;
        }

        if( m_rewardImage != null ) {
            m_rewardImage.sprite = image;
            m_rewardImage.SetNativeSize();
        }

        // An unknown currency makes the cost icon fully transparent, and the text and outline then
        // fall back to white and gray.
        if( m_costImage != null ) {
            if( m_currencySprites.ContainsKey( item.currency ) ) {
                m_costImage.sprite = m_currencySprites[item.currency];
            } else {
                m_costImage.color = Color.clear;
            }

            if( m_currencyColors.ContainsKey( item.currency ) ) {
                Color textColor = m_currencyColors[item.currency];
                if( m_costText != null ) {
                    m_costText.color = textColor;
                }
                if( m_costOutline != null ) {
                    // The outline is the text color at half brightness with the same alpha, so (1,
                    // 0.8, 0.2) gives (0.5, 0.4, 0.1).
                    m_costOutline.effectColor = new Color( textColor.r * 0.5f, textColor.g * 0.5f, textColor.b * 0.5f, textColor.a );
                }
            } else {
                if( m_costText != null ) {
                    m_costText.color = Color.white;
                }
                if( m_costOutline != null ) {
                    m_costOutline.effectColor = Color.gray;
                }
            }
        }

        if( m_rewardType != null && m_rewardAmount != null ) {
            // Only the first reward key drives the display. If the player already holds at least
            // that currency's maximum, the spend button is made non-interactive.
            List<string> keys = new List<string>( m_definition.rewards.Keys );
            if( keys.Count > 0 ) {
                if( m_spendButton != null ) {
                    if( DataStorage.MainControl.CurrenciesMaximum.ContainsKey( keys[0] )
                            && GameSave.GetCurrency( keys[0] ) >= DataStorage.MainControl.CurrenciesMaximum[keys[0]] ) {
                        m_spendButton.GetButton.interactable = false;
                    } else {
                        m_spendButton.GetButton.interactable = true;
                    }
                }

                m_rewardAmount.text = "+" + Utils.NumberFormat( m_definition.rewards[keys[0]] );
                if( m_currencySprites.ContainsKey( keys[0] ) ) {
                    m_rewardType.sprite = m_currencySprites[keys[0]];
                } else {
                    m_rewardType.sprite = null;
                }

                if( m_currencyColors.ContainsKey( keys[0] ) ) {
                    Color textColor = m_currencyColors[keys[0]];
                    m_rewardAmount.color = textColor;
                    m_rewardOutline.effectColor = new Color( textColor.r * 0.5f, textColor.g * 0.5f, textColor.b * 0.5f, textColor.a );
                } else {
                    m_rewardAmount.color = Color.white;
                    m_rewardOutline.effectColor = Color.gray;
                }
            }
        }

        // StartCoroutine needs an active object, hence the activeInHierarchy test; m_bPulsing
        // stops a second coroutine when OnEnable also matches.
        if( item.id == "research_icon_environment0"
                && GameSave.GetTutorialState(TutorialStepId.BuyEnvironmentResearch) == TutorialStepData.TutorialState.Active
                && gameObject.activeInHierarchy && !m_bPulsing ) {
            StartCoroutine( _PulsePurchaseButton() );
        }
    }

    /// <summary>
    /// Hides the bonus badge when there is no bonus id, the bonus is already acquired, its
    /// definition is missing or it has no sprite. Otherwise it shows the sprite at native size and
    /// then forces a 160 by 160 box.
    /// </summary>
    void SetupBonusItem() {
        if( string.IsNullOrEmpty( m_definition.bonusItem ) ) {
            m_bonusHolder.SetActive( false );
            return;
        }

        if( GameSave.IsInventoryItemAcquired( m_definition.bonusItem ) ) {
            m_bonusHolder.SetActive( false );
            return;
        }

        StoreItemDefinition bonusItem = DataStorage.GetStoreItem( m_definition.bonusItem );
        if( bonusItem == null ) {
            m_bonusHolder.SetActive( false );
            return;
        }

        Sprite sprite = StoreMenu.GetSpriteForItemDefinition( bonusItem );
        if( sprite == null ) {
            m_bonusHolder.SetActive( false );
            return;
        }

        m_bonusHolder.SetActive( true );
        m_bonusImage.sprite = sprite;
        m_bonusImage.SetNativeSize();
        m_bonusImage.rectTransform.sizeDelta = new Vector2(160f, 160f);
    }

    /// <summary>
    /// Moves the item's record from tank index -999 into the current tank with z -9999 in its
    /// position, stamps the server time, raises the added event, hides the button and saves.
    /// Nothing happens if the item is not owned or has no such record.
    /// </summary>
    public void PlaceButtonSelected() {
        InventoryItem inventoryItem = GameSave.GetInventoryItem(m_definition.id);
        if (inventoryItem != null) {
            TankItemSave tankItemSave = GameSave.GetTankItemData(inventoryItem.ItemId, -999);
            if (tankItemSave != null) {
                tankItemSave.tankIndex = GameControl.Instance.CurrentTankIndex;
                tankItemSave.timePlacedInTank = GameSystem.GetCurrentServerDateTime();
                tankItemSave.position = new Vector3(0f, 0f, -9999f);
                GameSave.TankItems.SetObject(tankItemSave);

                EventManager.Game.OnDecorationAddedToTank(tankItemSave, GameControl.Instance.CurrentTankIndex);
                m_placeButton.SetActive(false);
                SaveController.SaveGame();
            }
        }
    }

    /// <summary>
    /// Restarts the tutorial pulse when the entry is enabled after Setup has run; m_definition
    /// stays null until the first Setup.
    /// </summary>
    void OnEnable() {
        if( m_definition != null
                && m_definition.id == "research_icon_environment0"
                && GameSave.GetTutorialState(TutorialStepId.BuyEnvironmentResearch) == TutorialStepData.TutorialState.Active
                && !m_bPulsing ) {
            StartCoroutine( _PulsePurchaseButton() );
        }
    }

    /// <summary>
    /// Never ends by itself. t advances 5 radians per second and wraps at 2π, so the x and y scale
    /// swing between 0.9 and 1.1 roughly every 1.26 seconds.
    /// </summary>
    IEnumerator<object> _PulsePurchaseButton() {
        m_bPulsing = true;

        float t = 0f;
        Transform buttonTransform = m_spendButton.transform;
        Vector3 scale = Vector3.one;
        float PiPi = Mathf.PI * 2f;
        while( true ) {
            t += Time.deltaTime * 5f;
            while( t > PiPi ) {
                t -= PiPi;
            }
            scale.x = 1f + Mathf.Sin( t ) * 0.1f;
            scale.y = 1f + Mathf.Sin( t ) * 0.1f;
            buttonTransform.localScale = scale;
            yield return 0;
        }
    }

    #region IPointerClickHandler implementation
    /// <summary>
    /// A tap anywhere on the entry selects it in the supply store.
    /// </summary>
    public void OnPointerClick( PointerEventData eventData ) {
        EventManager.SupplyStore.OnItemSelected( m_definition );
    }
    #endregion

    /// <summary>
    /// Real-money items go straight to in-app purchase. Other items compare the balance with the
    /// discounted price: when short, only an analytics event fires for coins or gems; otherwise the
    /// cloud purchase event is raised.
    /// </summary>
    public void HandlePurchaseButtonClicked() {
        DebugTool.LogWarning( "purchase button clicked " + m_definition.id );
        if( m_definition.currency == "RM" ) {
            EventManager.InAppPurchase.OnPurchase( m_definition.id );
        } else {
            int user_cash = GameSave.GetCurrency(m_definition.currency);
            if(user_cash < GameSave.CalculateDiscount(m_definition.id, m_definition.cost)){
                if (m_definition.currency == "CN") {
                    AnalyticSystem.ReportEvent("FT2.ECONOMY.INSUFFICIENT_COINS");
                } else if (m_definition.currency == "GM") {
                    AnalyticSystem.ReportEvent("FT2.ECONOMY.INSUFFICIENT_GEMS");
                }
            } else {
                EventManager.Cloud.OnPurchaseItem(m_definition);
            }
        }
    }

    /// <summary>
    /// Items bought with in-game currency are applied right here; for real-money items the store
    /// menu is closed if it is open.
    /// </summary>
    public void HandleValidPurchase() {
        if( m_definition.currency != "RM" ) {
            m_definition.ApplyProduct( gameObject, false );
        } else {
            if( StoreMenu.CheckOpen() ) {
                MenuController.Hide();
            }
        }
    }

    /// <summary>
    /// Raises the store purchase request, closes the store if it is open, and tells the player the
    /// item arrives once payment completes.
    /// </summary>
    public void HandleDelayedPurchase() {
        EventManager.Store.OnStorePurchaseRequest(m_definition.id);
        if( StoreMenu.CheckOpen() ) {
            MenuController.Hide();
        }
        AlertPop.ShowAlert("delayed",
                           "Purchase In Progress",
                           "Once the payment process has completed, you'll receive your purchase!",
                           null,
                           false,
                           AlertType.NoScroll,
                           150);
    }

	/// <summary>
	/// For currency ca the alert offers the cash store, and button 0 closes the current menu before
	/// opening it. Every other currency gets a plain failure alert.
	/// </summary>
	public void HandleFailedPurchase() {
        if( m_definition.currency == "ca" ) {
			AlertPop.ShowConfirmCancel(
				"failed",
                "Purchase Failed",
                "Not enough cash! Check out the cash store?",
				( id, button ) => {
					if( button == 0 ) {
						MenuController.Hide();
						StoreMenu.ShowStore("cash");
					}
				},
				false,
				AlertType.NoScroll,
				215 );
		} else {
			AlertPop.ShowAlert(
				"failed",
                "Purchase Failed",
                "Couldn't complete your purchase!",
				null,
				false,
				AlertType.NoScroll,
				150);
		}

	}

    /// <summary>
    /// This subscription lasts from Start to OnDestroy, whether or not Setup has run.
    /// </summary>
    void Start() {
        EventManager.Cloud.InventoryUpdated += HandleInventoryUpdated;
    }

    void OnDestroy() {
        EventManager.Cloud.InventoryUpdated -= HandleInventoryUpdated;
    }


	private void HandleInventoryUpdated() {
        if( m_spendButton == null ) {
            return;
        }
        m_spendButton.gameObject.SetActive( ShouldItemBeAvailableForSale() );
	}
    /// <summary>
    /// Real-money items and items not in the inventory are available. Owned items with
    /// RemainingUses -1 are not, and any other owned item stays available.
    /// </summary>
    private bool ShouldItemBeAvailableForSale() {
        if (m_definition.currency == "RM") {
            return true;
        }

        InventoryItem inventoryItem = GameSave.GetInventoryItem(m_definition.id);
        if (inventoryItem == null) {
            return true;
        }

        if (inventoryItem.RemainingUses == -1) {
            // if the item isnt purchaseable limitlessly, then it can only be bought when not already purchased
            return false;
        }

        return true;
    }

    /// <summary>
    /// Shown only for real-money items with a sale active. The reference item is the first
    /// definition sharing this icon whose id is shorter than this one's; if none is found, this
    /// item is its own reference and no banner appears. The banner also stays hidden when the
    /// computed discount is zero or less.
    /// </summary>
    private void SetupSaleBanner() {
        m_saleHolder.SetActive( false );

        if( m_definition.currency != "RM" || !m_definition.saleActive ) {
            return;
        }

        List<StoreItemDefinition> itemDefinitions = DataStorage.StoreItems.FindAll( (x) => { return x.icon == m_definition.icon; } );
        StoreItemDefinition coreItemDefinition = m_definition;
        foreach( StoreItemDefinition itemDefinition in itemDefinitions ) {
            if( itemDefinition.id.Length < coreItemDefinition.id.Length ) {
                coreItemDefinition = itemDefinition;
                break;
            }
        }

        if( m_definition == coreItemDefinition ) {
            return;
        }

        int discountPercentage = CalculateDiscount( coreItemDefinition, m_definition );
        if( discountPercentage <= 0 ) {
            return;
        }
        m_saleHolder.SetActive( true );
        m_saleText.text = "<size=36>" + discountPercentage + "%</size>\n off";
        m_previousPriceText.text = "WAS " + coreItemDefinition.GetCostString();
    }

    /// <summary>
    /// Returns the percentage by which otherItem's realAmount falls short of coreItem's, truncated:
    /// 100 and 80 give 20, while 100 and 66.7 give 100 - 66 = 34.
    /// </summary>
    private static int CalculateDiscount( StoreItemDefinition coreItem, StoreItemDefinition otherItem ) {
        float unitAmount = (float)coreItem.realAmount;
        float unitNewAmount = (float)otherItem.realAmount;

        return 100 - (int)(unitNewAmount / unitAmount * 100f);
    }
}
