/*
 * Forwards pointer clicks on this object to RippleEffect as screen positions.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RippleEffectTrigger : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        RippleEffect.Emit( eventData.position);
    }
}
