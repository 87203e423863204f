/*
 * Fills one Findex cell for a body and fin pair. It spawns a static fish preview and, depending on
 * whether the breed is discovered, shows either its name and rarity or a gray UNDISCOVERED label
 * over a black silhouette.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFindexItem : MonoBehaviour
{
    [SerializeField]
    private GameObject m_fishPrefab;

    [SerializeField]
    private Text m_statusText;

    [SerializeField]
    private Text m_fishNameText;

    [SerializeField]
    private Transform m_fishRoot;

    private GameObject m_spawnedFish;

    /// <summary>
    /// Indexed by GetRarity, so the rarity must be 0, 1 or 2; the colors array lines up with these
    /// labels.
    /// </summary>
    private static readonly string[] m_rarityStrings = new string[] { "COMMON", "UNCOMMON", "RARE" };
    private static readonly Color[] m_rarityColors = new Color[] 
    {
        new Color( 0.9372549f, 0.53333336f, 0.6392157f), 
        new Color( 0.60784316f, 0.99607843f, 0.99607843f), 
        new Color( 0.8392157f, 0.6862745f, 1f)
    };

    public void Setup(int bodyType, int finType)
    {
        GameObject newItem = Instantiate( m_fishPrefab);
        newItem.transform.SetParent(m_fishRoot);
        newItem.transform.localPosition = Vector3.zero;
        UIStaticFish staticFish = newItem.GetComponent<UIStaticFish>();
        staticFish.Init(bodyType, finType);
        // Scaled after Init, which shrinks the preview to 70% in x and y.
        newItem.transform.localScale = new Vector3( 0.7f, 0.7f, 1);

        // Passing true includes inactive children, so hidden fish parts are tinted too.
        Image[] imageObjects = newItem.GetComponentsInChildren<Image>( true );
        int currentPrice = GameSave.GetBreedPrice(bodyType, finType);

        // Any price above -1 counts as discovered.
        bool bDiscovered = ( currentPrice > -1 );

        if (bDiscovered)
        {
            m_fishNameText.text = DataStorage.FishDefs.GetName(bodyType, finType, false);
            m_fishNameText.color = Color.white;

            int rarity = DataStorage.FishDefs.GetRarity( bodyType, finType );

            m_statusText.text = m_rarityStrings[ rarity ];
            m_statusText.color = m_rarityColors[ rarity ];
            
            foreach( Image image in imageObjects )
            {
                image.color = Color.white;
            }
        }
        else
        {
            m_fishNameText.text = "UNDISCOVERED";
            m_fishNameText.color = Color.gray;
            m_statusText.text = string.Empty;

            foreach (Image image in imageObjects)
            {
                // The black tint turns the preview into a silhouette.
                image.color = Color.black;
            }
        }

        m_spawnedFish = newItem;
    }
}
