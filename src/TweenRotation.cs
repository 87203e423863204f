using UnityEngine;

/// <summary>
/// Spins its object round the z axis while enabled: one turn every duration seconds.
/// </summary>
public class TweenRotation : MonoBehaviour
{
    public float duration = 1f;

    private void Update()
    {
        if (duration <= 0f)
            return;
        transform.Rotate(0f, 0f, -360f * Time.deltaTime / duration);
    }
}
