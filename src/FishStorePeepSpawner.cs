/*
 * Spawns customer peeps from random prefabs as children of this object, tracking them in a list
 * plus a count. A coroutine spawns an initial batch after two frames. Afterwards, every 20
 * seconds, or 10 during a sale, a check adds to a pending count, which Update drains one spawn at
 * a time at random 0.5 to 2 second gaps. Kill events destroy a peep and reselect at random if it
 * was selected, and mascot activation forces an immediate top-up check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishStorePeepSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_peepPrefabs;

    private static FishStorePeepSpawner s_instance;

    private List<FishStorePeep> m_peeps = new List<FishStorePeep>();
    private int m_numPeeps = 0;

    private float m_timeToCheckToAddMorePeeps = 0.0f;
    private int m_numPeepsToSpawn = 0;
    private float m_timeToCheckToSpawnPeep = 0.0f;
    
    /// <summary>
    /// Reads the instance set in Awake, so it fails before any spawner has awoken.
    /// </summary>
    public static int NumPeeps { get { return s_instance.m_numPeeps; } }
    
    public static void SelectRandomPeep()
    {
        if(s_instance != null)
            s_instance.SelectRandomPeepImp();
    }
    
	private void Awake()
    {
        s_instance = this;
    }
    
	private void Start()
    {
        StartCoroutine(_AddInitialPeeps());
        m_timeToCheckToAddMorePeeps = Time.time + 20.0f;
        m_timeToCheckToSpawnPeep = Time.time + 0.5f;
        
        // Event registration.
        EventManager.FishStore.KillPeep += HandleKillPeep;
        EventManager.FishStore.MascotActivated += HandleMascotActivated;
    }

    private void OnDestroy()
    {
        // Event de-registration.
        EventManager.FishStore.KillPeep -= HandleKillPeep;
        EventManager.FishStore.MascotActivated -= HandleMascotActivated;
    }
	
    private void Update()
    {
        CheckToSpawnPeep();
        CheckToAddMorePeeps();
    }
    
    private void CheckToSpawnPeep()
    {
        // Pending spawns are released one per call, spaced by the randomized delay set below.
        if(m_numPeepsToSpawn <= 0 || Time.time < m_timeToCheckToSpawnPeep)
            return;
        
        SpawnPeep();
        
        m_numPeepsToSpawn--;
        m_timeToCheckToSpawnPeep = Time.time + Random.Range(0.5f, 2.0f);
    }
    
    private FishStorePeep SpawnPeep()
    {
        int peepIndex = Random.Range(0, m_peepPrefabs.Length);
        GameObject obj = GameObject.Instantiate(m_peepPrefabs[peepIndex]) as GameObject;
        
        obj.transform.parent = transform;
        obj.transform.localScale = new Vector3(1, 1, 1);
        
        FishStorePeep peep = obj.GetComponent<FishStorePeep>();
        m_peeps.Add(peep);
        m_numPeeps++;
        
        return peep;
    }
    
    private void CheckToAddMorePeeps()
    {
        if(Time.time < m_timeToCheckToAddMorePeeps)
            return;
        
        // Without a sale, peeps are topped up only when three or fewer exist; during a sale every
        // check adds more.
        if(!FishStoreMascot.IsSaleActive)
        {
            if(m_numPeeps <= 3)
                AddAdditionalPeeps();
        }
        else
            AddAdditionalPeeps();
        
        float delay = FishStoreMascot.IsSaleActive ? 10.0f : 20.0f;
        m_timeToCheckToAddMorePeeps = Time.time + delay;
    }
    
    private IEnumerator _AddInitialPeeps()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        int numToSpawn = GetNumInitialPeeps();
        
        for(int i = 0; i < numToSpawn; i++)
        {
            FishStorePeep peep = SpawnPeep();
            // Only the initial batch is flagged to spawn inside; the staggered peeps from Update
            // are not.
            peep.SpawnInside = true;
        }
    }
    
    private static int GetNumInitialPeeps()
    {
        // Integer Random.Range excludes its upper bound, giving 10 to 12 during a sale; otherwise
        // 1 to 3 plus two per advertising level, e.g. 5 to 7 at level 2.
        if(FishStoreMascot.IsSaleActive)
            return Random.Range(10, 13);
        
        int fishStoreLevel = GameSave.GetAdvertisingLevel();
        return Random.Range(1, 4) + 2 * fishStoreLevel;
    }
    
    private void AddAdditionalPeeps()
    {
        int fishStoreLevel = GameSave.GetAdvertisingLevel();
        // Gives 3 to 5 during a sale, otherwise 0 or 1 plus two per level, so level 0 may add
        // none.
        int numPeepsToSpawn = FishStoreMascot.IsSaleActive ? Random.Range(3, 6) : Random.Range(0, 2) + 2 * fishStoreLevel;
        
        m_numPeepsToSpawn += numPeepsToSpawn;
    }
    
    private void HandleKillPeep(FishStorePeep peep)
    {
        int index = m_peeps.FindIndex(x => x == peep);
        
        if(index != -1)
        {
            GameObject.Destroy(m_peeps[index].gameObject);
            m_peeps.RemoveAt(index);
            m_numPeeps--;
        }
        
        // Selection is checked even when the peep was not in the list, and a replacement is picked
        // from the peeps that remain.
        if(peep.Selected)
            SelectRandomPeepImp();
    }
    
    private void HandleMascotActivated()
    {
        // Setting the next check to now makes the next Update run the top-up at once.
        m_timeToCheckToAddMorePeeps = Time.time;
    }
    
    private void SelectRandomPeepImp()
    {
        if(m_numPeeps == 0)
            return;
        
        int peepIndex = Random.Range(0, m_peeps.Count);
        EventManager.FishStore.OnPeepSelected(m_peeps[peepIndex]);
    }
}
