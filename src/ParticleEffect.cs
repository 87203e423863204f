using UnityEngine;

public class ParticleEffect : BaseEffect
{
    /// <summary>
    /// Called when the effect comes out of the pool. Leftover particles are cleared first so an
    /// effect reused from the pool starts empty.
    /// </summary>
    public override void Spawned()
    {
		m_particle = GetComponent<ParticleSystem>();

		if (clearOnPlay)
		{
			if (m_particle.IsAlive (true)) 
			{
				m_particle.Clear ();
			}
		}

		m_particle.Play();
    }

    public override bool Active()
    {
        // Before Spawned has run, m_particle is null and the effect counts as inactive.
        if (m_particle != null)
        {
            return m_particle.IsAlive(true);
        }

        return false;
    }

    protected override void OnUpdate()
    {
		// When the particle system no longer shows any particles, then return this effect to the pool
		if (m_particle != null) 
		{
			// IsAlive(true) also checks child systems, so the effect goes back to the pool only
			// once every child has finished.
			if (!m_particle.IsAlive (true)) 
			{
				EffectsController.Return (this);
			}
		}
    }

    public override void Stop()
    {
        m_particle.Stop();
    }

    //------------------
    // Data
    private ParticleSystem m_particle;

    [SerializeField] private bool clearOnPlay = true;
}
