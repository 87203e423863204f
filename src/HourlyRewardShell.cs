/*
 * Displays the tappable hourly reward shell. A show event activates it at a randomly chosen preset
 * position. The first tap raises the shell-tapped event and hides it again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HourlyRewardShell : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] Vector3[] m_randomPostions = null;

    bool m_bTapped = false;

	public void OnPointerDown(PointerEventData eventData)
	{
        // Only handle the first tap
        if (m_bTapped) {
            return;
        }

        // Set before the event is raised, so further taps are ignored until the next show resets
        // the flag.
        m_bTapped = true;

        EventManager.HourlyRewards.OnShellTapped();

        gameObject.SetActive(false);
	}

	void Start()
	{
        gameObject.SetActive(false);
        EventManager.HourlyRewards.ShowShell += HandleShowShell;
	}

    void OnDestroy()
    {
        EventManager.HourlyRewards.ShowShell -= HandleShowShell;
    }

    void HandleShowShell()
    {
        m_bTapped = false;
        gameObject.SetActive(true);
        transform.localPosition = m_randomPostions[UnityEngine.Random.Range(0, m_randomPostions.Length)];
    }
}
