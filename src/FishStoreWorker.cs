/*
 * Sets the animator's FacingNorthSouth parameter to -1 once, at Start.
 */
using UnityEngine;

public class FishStoreWorker : MonoBehaviour
{
    private Animator m_animator;

    private void Start()
    {
        m_animator = GetComponent<Animator>();
        m_animator.SetFloat("FacingNorthSouth", -1);
    }
}
