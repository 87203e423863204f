/*
 * Shows one body type in the Findex: its name, or Undiscovered, and how many of the 21 fin types
 * have been bred with it. Clicks are passed back to the owning UIFindexView.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIFindexCategoryItem : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Text m_bodyNameText;

    [SerializeField]
    private Text m_quantityText;

    private int m_bodyType;
    private UIFindexView m_findexView;

    public void Setup(int bodyType, UIFindexView findexView)
    {
        m_bodyType = bodyType;
        m_findexView = findexView;

        int totalFins = 0;
        int discovered = 0;

        // A fin combination counts as discovered when GetBreedPrice returns more than -1.
        // totalFins always ends at 21, so 4 discovered shows 4/21.
        for (int finType = 0; finType < 21; finType++)
        {
            totalFins++;

            int currentPrice = GameSave.GetBreedPrice(bodyType, finType);

            if (currentPrice > -1)
            {
                discovered++;
            }
        }

        if (discovered > 0)
        {
            FishPartDef bodyDef = DataStorage.FishDefs.GetBodyDef(bodyType);
            m_bodyNameText.text = bodyDef.Name;            
        }
        else
        {
            m_bodyNameText.text = "Undiscovered";
        }

        m_quantityText.text = discovered + "/" + totalFins;
    }

    public void OnPointerClick( PointerEventData eventData )
    {
        m_findexView.CategorySelected( m_bodyType );
    }
}
