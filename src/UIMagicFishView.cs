/*
 * Lists the seven magic fish in a grid and counts how many are discovered. It shows a fish's
 * description when that fish's cell reports a click.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMagicFishView : UISpeciesSectionView
{
    [SerializeField]
    private Text m_magicFishDiscoveredText;

    [SerializeField]
    private GameObject m_itemPrefab;

    [SerializeField]
    private GridLayoutGroup m_itemGrid;

    [SerializeField]
    private Text m_magicFishDescriptionText;

    /// <summary>
    /// An undiscovered fish clears the description instead of revealing it.
    /// </summary>
    public void FishSelected(MagicFish magicFish, bool bDiscovered)
    {
        SoundController.Play("SFX_TapButton3");

        if (bDiscovered)
        {
            m_magicFishDescriptionText.text = GameSave.GetMagicFishDescription(magicFish);
        }
        else
        {
            m_magicFishDescriptionText.text = string.Empty;
        }
    }

    protected override void OnShow()
    {
        base.OnShow();

        // Old cells are destroyed at the end of the frame, after the new ones have been added.
        for (int i = 0; i < m_itemGrid.transform.childCount; i++)
        {
            Destroy(m_itemGrid.transform.GetChild(i).gameObject);
        }

        // Display order of the grid. Its length is also the counter's total, so with 3 discovered
        // the label reads 3/7.
        MagicFish[] magicFishList = new MagicFish[]
        {
            MagicFish.Sustenance,
            MagicFish.Health,
            MagicFish.Curing,
            MagicFish.Growth,
            MagicFish.Fertility,
            MagicFish.Mutation,
            MagicFish.GoldenGuppy
        };

        int magicFishDiscovered = 0;
        int length = magicFishList.Length;
        for (int i = 0; i < length; i++ )
        {
            GameObject newItem = Instantiate(m_itemPrefab);
            newItem.transform.SetParent(m_itemGrid.transform);
            newItem.transform.localScale = Vector3.one;
            UIMagicFishViewItem itemScript = newItem.GetComponent<UIMagicFishViewItem>();
            // Setup returns whether the fish is discovered, which drives the count.
            if ( itemScript.Setup(magicFishList[i], this) )
            {
                magicFishDiscovered++;
            }
        }

        UIGridResizer gridResizer = m_itemGrid.GetComponent<UIGridResizer>();
        if (gridResizer != null)
        {
            gridResizer.Resize(length);
        }

        m_magicFishDiscoveredText.text = magicFishDiscovered + "/" + length;
        // Each time the view is shown, the prompt replaces any earlier description.
        m_magicFishDescriptionText.text = "Select a fish to view its description";
    }
}
