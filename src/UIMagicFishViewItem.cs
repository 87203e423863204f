/*
 * Fills one magic fish cell. It asks GameSave which body and fin make up the fish, spawns a static
 * preview, and shows names and colors when that breed is discovered, or an UNDISCOVERED label over
 * a black silhouette when it is not. The discovered flag is returned to UIMagicFishView for its
 * counter. It is also stored for clicks, which pass it back so the view can decide whether to
 * reveal the description.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIMagicFishViewItem : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private GameObject m_fishPrefab;

    [SerializeField]
    private Transform m_fishRoot;

    [SerializeField]
    private Text m_fishNameText;

    [SerializeField]
    private Text m_speciesNameText;

    private UIMagicFishView m_magicFishView;
    private MagicFish m_magicFish;
    private bool m_bDiscovered;

    public bool Setup(MagicFish magicFish, UIMagicFishView magicFishView)
    {
        m_magicFish = magicFish;
        m_magicFishView = magicFishView;

        int bodyType = GameSave.GetBodyForMagicFish(magicFish);
        int finType = GameSave.GetFinForMagicFish(magicFish);

        GameObject newItem = Instantiate(m_fishPrefab);
        newItem.transform.SetParent(m_fishRoot);
        newItem.transform.localPosition = Vector3.zero;
        newItem.transform.localScale = Vector3.one;
        UIStaticFish staticFish = newItem.GetComponent<UIStaticFish>();
        staticFish.Init(bodyType, finType);

        Image[] imageObjects = newItem.GetComponentsInChildren<Image>(true);
        int currentPrice = GameSave.GetBreedPrice(bodyType, finType);

        // Discovery uses the same rule as the Findex: a breed price above -1.
        m_bDiscovered = (currentPrice > -1);

        if (m_bDiscovered)
        {
            // GetName is called twice: with false for the fish name, which is tinted per magic
            // fish, and with true for the species name line.
            m_fishNameText.text = DataStorage.FishDefs.GetName(bodyType, finType, false);
            m_fishNameText.color = GetNameColorForMagicFish( m_magicFish );
            m_speciesNameText.text = DataStorage.FishDefs.GetName(bodyType, finType, true);

            foreach (Image image in imageObjects)
            {
                image.color = Color.white;
            }
        }
        else
        {
            m_fishNameText.text = "UNDISCOVERED";
            // Unlike discovered names, the undiscovered label stays white.
            m_fishNameText.color = Color.white;
            m_speciesNameText.text = string.Empty;

            foreach (Image image in imageObjects)
            {
                // The black tint, which also reaches inactive child images, hides the fish as a
                // silhouette.
                image.color = Color.black;
            }
        }    

        return m_bDiscovered;
    }

    /// <summary>
    /// Forwards the fish and the discovery flag stored by Setup.
    /// </summary>
    public void OnPointerClick( PointerEventData eventData )
    {
        m_magicFishView.FishSelected(m_magicFish, m_bDiscovered);
    }

    /// <summary>
    /// Maps each of the seven magic fish to a fixed name tint; any other value falls back to white.
    /// </summary>
    static private Color GetNameColorForMagicFish(MagicFish magicFish)
    {
        switch (magicFish)
        {
            case MagicFish.Fertility:
                {
                    return new Color(1, 0.8f, 1);
                }
            case MagicFish.Sustenance:
                {
                    return new Color(0.73333335f, 1, 0.5686275f);
                }
            case MagicFish.Curing:
                {
                    return new	Color(0.7882353f,0.7882353f,1);
                }
            case MagicFish.Growth:
                {
                    return new	Color(0.92941177f,0.5686275f,1);
                }
            case MagicFish.Health:
                {
                    return new	Color(1,0.59607846f,0.59607846f);
                }
            case MagicFish.Mutation:
                {
                    return new	Color(0.47843137f,1,0.5137255f);
                }
            case MagicFish.GoldenGuppy:
                {
                    return new	Color(1,0.90588236f,0.3019608f);
                }
            default:
                {
                    return Color.white;
                }
        }
    }
}
