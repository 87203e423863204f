/*
 * Handles drops and inventory use on a tank. A TankIndex of -1 marks the breeding tank. A dropped
 * fish is moved into the tank if there is room. The breeder also refuses non-adult fish and fish
 * with no health, and a full tank shows an alert only for fish coming from another tank. Inventory
 * items are applied to this tank, except the allure potion, which is always applied to the
 * breeder.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TankSystem))]
public class TankDropZone : MonoBehaviour, IDropHandler
{
    TankSystem m_tankSystem;

    void Awake() 
    {
        m_tankSystem = GetComponent<TankSystem>();

        // Only regular tanks listen for the use button. OnDestroy checks the same condition to
        // unsubscribe, so TankIndex must not change in between.
        if( m_tankSystem.TankIndex != -1 )
        {
            EventManager.Game.InventoryHitUseButton += HandleInventoryHitUseButton;
        }
    }

    void OnDestroy()
    {
        if( m_tankSystem.TankIndex != -1 )
        {
            EventManager.Game.InventoryHitUseButton -= HandleInventoryHitUseButton;
        }
    }

    void HandleInventoryHitUseButton( UIInventoryItem item )
    {
        if( item.Item.ItemId == "supplies_allurepotion" ) // Packed right!
        {
            // The allure potion goes to Breeder.Tank no matter which tank's handler receives it.
            GameControl.Instance.UseInventoryItemOnTank( item.Item, Breeder.Tank, Vector3.zero );
        } else if( m_tankSystem.TankIndex != -1 ) // Breeder doesn't count
        {
            GameControl.Instance.UseInventoryItemOnTank( item.Item, m_tankSystem, Vector3.zero );
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        // Drops that are not the end of a drag are ignored.
        if( !eventData.dragging )
            return;

		Fish fish = eventData.pointerDrag.GetComponent<Fish>();

        if( fish != null )
        {
            if( m_tankSystem.NumFish < m_tankSystem.Capacity )
            {
                if( m_tankSystem.TankIndex == -1 ) // Breeder!
                {
                    if( fish.Age < GameSettings.ageUntilAdult )
                    {
                        AlertPop.ShowAlert("babyBreeding", "REMEMBER", "FISH CANNOT BREED UNTIL THEY REACH ADULTHOOD!", null, false, AlertType.NoScroll, 400);
                        return;
                    } else if( fish.Health <= 0 )
                    {
                        return;
                    }
                }

                GameControl.Instance.CheckThenMoveFishToTank( fish.Id, fish.TankIndex, m_tankSystem.TankIndex );
				SoundController.PlayEffect("dropSplash");
                return;
            } else
            {
                // Tank is full
                if( fish.TankIndex != m_tankSystem.TankIndex )
                {
                    if( m_tankSystem.TankIndex != -1 )
                    {
                        // The message shows the first entry of GameSettings.tankCapacity, not this
                        // tank's Capacity.
                        AlertPop.ShowAlert("tooManyFish", "REMEMBER", "TANKS CAN HOLD " + GameSettings.tankCapacity[0] + " FISH EACH.\nTHIS TANK IS FULL!", null, false, AlertType.NoScroll, 400);
                    } else
                    {
                        AlertPop.ShowAlert("tooManyFish", "REMEMBER", "THE BREEDING TANK CAN ONLY HOLD 2 FISH.\nTHIS TANK IS FULL!", null, false, AlertType.NoScroll, 400);
                    }
                }
            }
        }

        // Full-tank fish drops fall through to this point. The dragged object is then checked for
        // an inventory item, which is applied at the drop's world position.
        UIInventoryItem item = eventData.pointerDrag.GetComponent<UIInventoryItem>();

        if( item != null )
        {
            if( item.Item.ItemId == "supplies_allurepotion" ) // Packed right!
            {
                GameControl.Instance.UseInventoryItemOnTank( item.Item, Breeder.Tank, eventData.pointerCurrentRaycast.worldPosition );

            } else if( m_tankSystem.TankIndex != -1 ) // Breeder doesn't count
            {
                GameControl.Instance.UseInventoryItemOnTank( item.Item, m_tankSystem, eventData.pointerCurrentRaycast.worldPosition );                
            }
        }
    }
}
