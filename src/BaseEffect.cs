/*
 * Base class for pooled effects. Unity's Update forwards to OnUpdate, Spawned runs after the pool
 * activates the object, and destroying the object lets EffectsController refill its pool slot.
 */
using UnityEngine;

public abstract class BaseEffect : MonoBehaviour
{
    public abstract bool Active();
    
    private void Update()
    {
        OnUpdate();
    }

    protected virtual void OnUpdate()
    { 
    }


    public virtual void Spawned()
    {
		Stop();
    }

    public virtual void Stop()
    {
    }

    private void OnDestroy()
    {
        EffectsController.EffectDestroyed(this);
    }
}
