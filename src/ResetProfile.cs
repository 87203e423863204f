/*
 * Its Awake destroys the whole GameObject it is attached to as soon as it wakes.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab.CloudScriptModels;
using PlayFab;
using PlayFab.ClientModels;

public class ResetProfile : MonoBehaviour
{
    void Awake()
    {
        Destroy(gameObject);
    }

    public void ResetMyProfile()
    {

    }
}
