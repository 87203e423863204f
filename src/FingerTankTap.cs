using System.Collections.Generic;
using UnityEngine;

public class FingerTankTap : MonoBehaviour
{
    //--------------------
    // Editor
    [Range(0f, 1f)]
    [SerializeField] private float m_percentageOfFishToAttract;
    [Range(0f, 1f)]
    [SerializeField] private float m_plusMinusRandomAmount;


    //--------------------
    // Unity API
    void Awake()
    {
        EventManager.Game.TankTapped += HandleTankTapped;
    }


    void OnDestroy()
    {
        EventManager.Game.TankTapped -= HandleTankTapped;
    }


    //--------------------
    // Event Handlers
    private void HandleTankTapped(Vector3 tapPosWorld)
    {
        // Find the fish nearest the cursor position
        List<Fish> closestFishList = FindClosestFish(tapPosWorld);
        if (closestFishList == null)
        {
            return;
        }

        // Change the state of the fish
        for (int i = 0; i < closestFishList.Count; ++i)
        {
            closestFishList[i].ChangeToTapState_Request(tapPosWorld);
        }
    }


    //--------------------
    private List<Fish> FindClosestFish(Vector3 cursorPos)
    {
        if (GameControl.Instance.CurrentTank == null)
        {
            return null;
        }


        // add living fish to the list
        List<Fish> fishList = new List<Fish>();
        List<Fish> currentTankFish = GameControl.Instance.CurrentTank.Fish;
        int fishCount = currentTankFish.Count;
        for (int index = 0; index < fishCount; ++index)
        {
            // Only fish with Health above zero can be drawn.
            if (currentTankFish[index].Health > 0)
            {
                fishList.Add(currentTankFish[index]);
            }
        }

        //calc how many fish to return
        float percentageOfFishToAttract = m_percentageOfFishToAttract + Random.Range(-m_plusMinusRandomAmount, m_plusMinusRandomAmount);
        percentageOfFishToAttract = Mathf.Clamp(percentageOfFishToAttract, 0f, 1f);
        int numFishToReturn = (int)(fishList.Count * percentageOfFishToAttract);

        //return the list if there are more fish asked for than fish in the list
        if (fishList.Count <= numFishToReturn)
        {
            return fishList;
        }

        //sort the list to be closest at front of list
        fishList.Sort(delegate(Fish a, Fish b)
        {
            // Vector2 distance ignores depth, so nearness is judged as seen on screen.
            float aDistance = Vector2.Distance(cursorPos, a.transform.position);
            float bDistance = Vector2.Distance(cursorPos, b.transform.position);
            return aDistance.CompareTo(bDistance);
        });

        //return the range asked for
        return fishList.GetRange(0, numFishToReturn);

    }
}
