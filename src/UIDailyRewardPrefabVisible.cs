/*
 * Prize view that shows the store item named by the prize's Icon id, faded to 20% alpha once that
 * day is collected.
 */
using UnityEngine;

public class UIDailyRewardPrefabVisible : UIDailyRewardPrefab
{
    [SerializeField]
    private UnityEngine.UI.Image m_itemImage;

    public override void Setup(DailyRewardsPrizeConfig prizeConfig)
    {
        // Grab sprite for item
        StoreItemDefinition itemDefinition = DataStorage.GetStoreItem(prizeConfig.Icon);

        // Keeps the sprite's proportions inside the image rect.
        m_itemImage.preserveAspect = true;
        m_itemImage.sprite = StoreMenu.GetSpriteForItemDefinition(itemDefinition);
    }

    public override void SetState(UIDailyRewardItem.State state)
    {
        m_itemImage.color = (state == UIDailyRewardItem.State.Acquired) ? new Color(1, 1, 1, 0.2f) : Color.white;
    }
}
