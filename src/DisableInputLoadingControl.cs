/*
 * Matches ObjectToEnable's active state to whether this component is enabled.
 */
using UnityEngine;

public class DisableInputLoadingControl : MonoBehaviour
{
    public GameObject ObjectToEnable;
    
    private void OnDisable()
    {
        ObjectToEnable.SetActive(false);
    }

    private void OnEnable()
    {
        ObjectToEnable.SetActive(true);
    }
}
