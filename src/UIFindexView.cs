/*
 * Drives the Findex page. Each time the page is shown, it rebuilds one category entry per body
 * type, in alphabetical order of name. It then rebuilds the fish cells for the selected body type,
 * one cell per fin type, also in alphabetical order, and refreshes the save statistics. The
 * name-to-id lookups are built on the first show and reused afterwards. Clicking a category calls
 * CategorySelected, which rebuilds only the fish cells.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using Prime31;

public class UIFindexView : UISpeciesSectionView
{
    [SerializeField]
    private Text m_speciesDiscoveredText;

    [SerializeField]
    private Text m_coinsEarnedText;

    [SerializeField]
    private Text m_fishCuredText;

    [SerializeField]
    private Text m_fishSoldText;

    [SerializeField]
    private GameObject m_categoryPrefab;

    [SerializeField]
    private Transform m_categoriesRoot;

    [SerializeField]
    private GameObject m_itemPrefab;

    [SerializeField]
    private Transform m_itemsRoot;

    /// <summary>
    /// The selected body type; it starts at 0 and persists between shows.
    /// </summary>
    private int m_bodyType;
    private List<string> m_sortedBodyNames = new List<string>();
    private List<string> m_sortedFinNames = new List<string>();
    /// <summary>
    /// These map definition names to ids; sorting the key lists gives the display order while the
    /// ids stay attached.
    /// </summary>
    private Dictionary<string, int> m_bodyNamesToIdLookup = new Dictionary<string, int>();
    private Dictionary<string, int> m_finNamesToIdLookup = new Dictionary<string, int>();

    /// <summary>
    /// Called when a UIFindexCategoryItem is clicked; it remembers the body so the next OnShow
    /// reopens it.
    /// </summary>
    public void CategorySelected( int bodyType )
    {
        m_bodyType = bodyType;
        SpawnAllFishForBodyType( m_bodyType );

        SoundController.Play("SFX_TapButton1");
    }

    protected override void OnShow()
    {
        base.OnShow();

        // Cleanup
        for( int i = 0; i < m_categoriesRoot.childCount; i++ )
        {
            Destroy( m_categoriesRoot.GetChild(i).gameObject );
        }

        // An empty sorted list marks the lookups as not yet built.
        if ( m_sortedBodyNames.Count == 0 )
        {
            // Body ids 0 to 20 are probed and missing definitions are skipped. Dictionary.Add
            // throws if two bodies share a name.
            for (int i = 0; i < 21; i++)
            {
                FishPartDef bodyDef = DataStorage.FishDefs.GetBodyDef(i);

                if (bodyDef != null)
                {
                    m_bodyNamesToIdLookup.Add(bodyDef.Name, bodyDef.Id);
                }
            }

            m_sortedBodyNames = m_bodyNamesToIdLookup.Keys.ToList();
            m_sortedBodyNames.Sort();
            
            for (int i = 0; i < 21; i++)
            {
                FishPartDef finDef = DataStorage.FishDefs.GetFinDef(i);

                if (finDef != null)
                {
                    m_finNamesToIdLookup.Add(finDef.Name, finDef.Id);
                }
            }

            m_sortedFinNames = m_finNamesToIdLookup.Keys.ToList();
            m_sortedFinNames.Sort();
        }

        int length = m_sortedBodyNames.Count;
        for (int i = 0; i < length; i++)
        {
            int bodyType = m_bodyNamesToIdLookup[m_sortedBodyNames[i]];

            GameObject newItem = Instantiate(m_categoryPrefab);
            newItem.transform.SetParent(m_categoriesRoot);
            newItem.transform.localScale = Vector3.one;
            UIFindexCategoryItem itemScript = newItem.GetComponent<UIFindexCategoryItem>();
            itemScript.Setup(bodyType, this);
        }

        UIGridResizer gridResizer = m_categoriesRoot.GetComponent<UIGridResizer>();
        if (gridResizer != null)
        {
            // Sized for 21 entries regardless of how many bodies were found.
            gridResizer.Resize(21);
        }

        // Rebuilds the fish grid for the body selected last, or body 0 on the first show.
        SpawnAllFishForBodyType(m_bodyType);

        m_coinsEarnedText.text = GameSave.CoinsEarnings.ToString();
        m_fishCuredText.text = GameSave.FishCured.ToString();
        m_fishSoldText.text = GameSave.FishSold.ToString();
        m_speciesDiscoveredText.text = GameSave.GetNumBreedsDiscovered().ToString();
    }

    private void SpawnAllFishForBodyType( int bodyType )
    {
        // Destroy is deferred, so the old cells are not removed until the frame ends.
        for( int i = 0; i < m_itemsRoot.childCount; i++)
        {
            Destroy( m_itemsRoot.GetChild(i).gameObject );
        }

        int itemCount = 0;

        int length = m_sortedFinNames.Count;
        for (int i = 0; i < length; i++)
        {
            // The names are sorted alphabetically, so cells follow fin names, not fin ids.
            int finType = m_finNamesToIdLookup[m_sortedFinNames[i]];

            GameObject newItem = Instantiate( m_itemPrefab );
            newItem.transform.SetParent( m_itemsRoot );
            newItem.transform.localScale = Vector3.one;
            UIFindexItem itemScript = newItem.GetComponent<UIFindexItem>();
            itemScript.Setup(bodyType, finType);
            itemCount++;
        }

        UIGridResizer gridResizer = m_itemsRoot.GetComponent<UIGridResizer>();
        if (gridResizer != null)
        {
            gridResizer.Resize(itemCount);
        }
    }
}
