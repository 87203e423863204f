/*
 * Effect pooling. Each EffectType builds a fixed ring of inactive prefab instances in SetupList
 * and hands them out round-robin, stopping an instance that is still active. EffectsController is
 * a singleton kept alive across scene loads that builds every pool in Awake. Its static methods
 * find a pool either by key or by which pool holds a given instance. Return deactivates an
 * instance and puts it back under its pool parent. A destroyed instance is replaced in the same
 * slot, so pool sizes stay fixed.
 */
using UnityEngine;

using System.Collections.Generic;

[System.Serializable]
public class EffectType
{
    [SerializeField]
    private string key;

    [SerializeField]
    private GameObject m_prefab;
    /// <summary>
    /// Per-platform prefab overrides, with m_prefab as the fallback.
    /// </summary>
    [SerializeField]
    private TinyDictionary.PlatformGameObject m_platformPrefabs;

    [SerializeField]
    private Transform m_parent;

    /// <summary>
    /// Pool size, fixed once SetupList runs.
    /// </summary>
    [SerializeField]
	private int m_count;

	[SerializeField]
	private Vector3 m_defaultScale = Vector3.one;
	[SerializeField]
	private Vector3 m_defaultRotation;

    /// <summary>
    /// Null until SetupList runs, and Spawn returns null while it is null.
    /// </summary>
    private BaseEffect[] m_list;
    /// <summary>
    /// Index of the next slot to hand out.
    /// </summary>
    private int m_current;

	public string Key
	{
		get
		{
			return key;
		}
	}

	public Transform Parent
	{
		get
		{
			return m_parent;
		}
	}

	public Vector3 DefaultRotation
	{
		get
		{
			return m_defaultRotation;
		}
	}

	public Vector3 DefaultScale
	{
		get
		{
			return m_defaultScale;
		}
	}

    public void SetupList()
    {
        m_list = new BaseEffect[m_count];

        GameObject item = null;
        // Uses the first override whose platform flags match the current platform, otherwise
        // m_prefab.
        GameObject prefab = m_platformPrefabs.GetForPlatform(TinyDictionary.PlatformGameObject.GetCurrentPlatform(), m_prefab);

        for (int i = 0; i < m_count; ++i)
        {
            item = GameObject.Instantiate(prefab);
            m_list[i] = item.GetComponent<BaseEffect>();
            item.SetActive(false);
            item.transform.SetParent(m_parent);
            // Names get a three-digit index, for example key "spark" and index 7 give "spark_007".
            item.transform.name = key + "_" + i.ToString("D3");
            item.transform.localPosition = Vector3.zero;
            item.transform.localRotation = Quaternion.identity;
        }
    }

	public bool Contains(BaseEffect effect)
	{
		if(m_list != null)
		{
			for(int i = 0; i < m_list.Length; ++i)
			{
				if(m_list[i] == effect)
				{
					return true;
				}
			}
		}

		return false;
	}

    public BaseEffect Spawn(Vector3 position, Quaternion rotation, Vector3 scale)
    {
        if (m_list == null)
        {
            return null;
        }

        // Round-robin reuse: with a count of 3, spawns take slots 0, 1, 2, 0, so the oldest
        // instance is recycled even if it is still playing.
        BaseEffect item = m_list[m_current];
        if (item.Active())
        {
            item.Stop();
        }

        item.transform.position = position;
        item.transform.rotation = rotation;
		// Position and rotation are set in world space, and scale is local.
		item.transform.localScale = scale;
        item.gameObject.SetActive(true);
        // Spawned runs after activation so that subclasses can start coroutines, which fail on an
        // inactive object.
        item.Spawned();

        m_current = (m_current + 1) % m_list.Length;

        return item;
    }

	/// <summary>
	/// Puts a fresh inactive instance into the destroyed effect's slot, keeping the ring's size and
	/// order.
	/// </summary>
	public void EffectDestroyed(BaseEffect effect)
    {
        int location = -1;
        for (int i = 0; i < m_list.Length; ++i)
        {
            if (m_list[i] == effect)
            {
                location = i;
                break;
            }
        }

        if (location < 0)
        {
            // Ignores an effect that is not in this pool.
            return; // we couldnt find this !!
        }

        GameObject item = null;
        GameObject prefab = m_platformPrefabs.GetForPlatform( TinyDictionary.PlatformGameObject.GetCurrentPlatform(), m_prefab );
        item = GameObject.Instantiate(prefab);
        m_list[location] = item.GetComponent<BaseEffect>();
        item.SetActive(false);
        item.transform.SetParent(m_parent);
        item.transform.name = key + "_" + location.ToString("D3");
        item.transform.localPosition = Vector3.zero;
        item.transform.localRotation = Quaternion.identity;
	}
}

public class EffectsController : MonoBehaviour
{
	/// <summary>
	/// Set by the most recent Awake and cleared on destroy. The static methods return early while
	/// it is null.
	/// </summary>
	static private EffectsController s_instance = null;
	
    [SerializeField]
    private List<EffectType> m_effects;

	static public bool Exists()
	{
		return s_instance != null;
	}

    private void Awake()
    {
        // Keeps the pools alive across scene loads.
        DontDestroyOnLoad(gameObject);
        s_instance = this;

        if (m_effects != null)
        {
            for (int i = 0; i < m_effects.Count; ++i)
            {
                m_effects[i].SetupList();
            }
        }
    }

    private void OnDestroy()
    {
        s_instance = null;
    }

    /// <summary>
    /// Reached from BaseEffect.OnDestroy. It does nothing during teardown, once the instance is
    /// gone.
    /// </summary>
    static public void EffectDestroyed(BaseEffect effect)
    {
		if(s_instance == null)
		{
			return;
		}

        EffectType list = null;
        for (int i = 0; i < s_instance.m_effects.Count; ++i)
        {
            if (s_instance.m_effects[i].Contains(effect))
            {
                list = s_instance.m_effects[i];
                break;
            }
        }

        if (list == null)
        {
            return; // shouldnt happen, but someone is defining this reference incorrectly
        }

        list.EffectDestroyed(effect);
	}

	static public BaseEffect Spawn(string key, Vector3 position, Quaternion rotation, Vector3 scale, bool defaultRotation = false, bool defaultScale = false)
	{
		if(s_instance == null)
		{
			return null;
		}

		EffectType list = null;
		for(int i = 0; i < s_instance.m_effects.Count; ++i)
		{
			if(s_instance.m_effects[i].Key == key)
			{
				list = s_instance.m_effects[i];
				break;
			}
		}

		if(list == null)
		{
            return null; // shouldnt happen, but someone is defining this reference incorrectly
		}

		// With defaultRotation, the pool's Euler angles replace rotation. With defaultScale, the
		// pool's scale replaces scale.
		return list.Spawn(position, (defaultRotation)? Quaternion.Euler(list.DefaultRotation): rotation, (defaultScale) ? list.DefaultScale : scale);
	}

	static public BaseEffect Spawn(string key, Vector3 position, Quaternion rotation)
	{
		return Spawn(key, position, rotation, Vector3.one, false, false);
	}

	static public BaseEffect Spawn(string key, Vector3 position, Vector3 scale)
	{
		// Uses the pool's default rotation with the given scale.
		return Spawn(key, position, Quaternion.identity, scale, true, false);
	}

	static public BaseEffect Spawn(string key, Vector3 position, float scale)
	{
		// Turns a single number into uniform scale, for example 2 gives (2, 2, 2).
		return Spawn(key, position, Quaternion.identity, Vector3.one * scale, true, false);
	}

	static public BaseEffect Spawn(string key, Vector3 position)
	{
		// Uses both the pool's default rotation and its default scale.
		return Spawn(key, position, Quaternion.identity, Vector3.one, true, true);
	}

    static public void Return(BaseEffect effect)
    {
        if (effect == null || s_instance == null)
        {
            return;
        }
        EffectType list = null;
        for (int i = 0; i < s_instance.m_effects.Count; ++i)
        {
            // The loop has no break, so if an effect were in several pools, the last one found
            // would be used.
            if (s_instance.m_effects[i].Contains(effect))
            {
                list = s_instance.m_effects[i];
            }
        }

        if (list == null)
        {
            DebugTool.LogError("not sure where this came from.", effect);
        }
        else
        {
            effect.Stop();
            effect.gameObject.SetActive(false);
            // Moves the effect back under its pool parent in case the caller reparented it.
            effect.transform.SetParent(list.Parent);
        }
    }

    /// <summary>
    /// Stops the effect but leaves it active and where it is. Its slot stays in the rotation.
    /// </summary>
    static public void SoftReturn(BaseEffect effect)
    {
        if (effect == null || s_instance == null)
        {
            return;
        }

        EffectType list = null;
        for (int i = 0; i < s_instance.m_effects.Count; ++i)
        {
            if (s_instance.m_effects[i].Contains(effect))
            {
                list = s_instance.m_effects[i];
            }
        }

        if (list == null)
        {
            DebugTool.LogError("not sure where this came from.", effect);
        }
        else
        {
            effect.Stop();
        }
    }
}
