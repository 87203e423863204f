/*
 * Shows a rewarded-ad button only while VeltaliaAdSystem reports the ad named by AdId as playable.
 * It re-checks on start, on enable, every five seconds and after each ad ends. A tap plays the ad,
 * and a successful result fires OnSuccess before the visibility is refreshed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RewardedVideoButton : MonoBehaviour
{
    [SerializeField] private string AdId = string.Empty;
    [SerializeField] public UnityEvent OnSuccess;

    /// <summary>
    /// Seconds until the next availability poll; UpdateVisibility resets it to 5.
    /// </summary>
    float updateTimer = 5;

    Button button;

    void Start()
    {
        if ( button == null )
        {
            button = transform.GetComponentInChildren<Button>();
        }

        if ( button != null )
        {
            button.onClick.AddListener( this.HandleButton );
        }

        UpdateVisibility();
    }

    private void OnDestroy()
    {
        if ( button != null )
        {
            // This removes every listener on the button, not only HandleButton.
            button.onClick.RemoveAllListeners();
        }

        OnSuccess.RemoveAllListeners();
    }

    private void OnEnable()
    {
        if (button == null)
        {
            button = transform.GetComponentInChildren<Button>();
        }

        if (button == null)
        {
            return;
        }

        UpdateVisibility();
    }

    public void UpdateVisibility()
    {
        if ( VeltaliaAdSystem.CanPlay(AdId) == VeltaliaAdSystem.CanPlayResult.Yes )
        {
            button.gameObject.SetActive( true );
        }
        else
        {
            button.gameObject.SetActive( false );
        }

        updateTimer = 5f;
    }

    private void Update()
    {
        if ( updateTimer <= 0 )
        {
            UpdateVisibility();
        }

        updateTimer -= Time.deltaTime;
    }

    public void HandleButton()
    {
        VeltaliaAdSystem.PlayAd(AdId, HandleAd, false);
    }

    /// <summary>
    /// Callback from PlayAd; the button is re-checked whether or not the ad succeeded.
    /// </summary>
    void HandleAd(bool success)
    {
        if ( success && OnSuccess != null )
        {
            OnSuccess.Invoke();
        }

        UpdateVisibility();
    }
}
