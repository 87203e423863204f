/*
 * Treats each child present at Awake as one light and switches them on, off or over by index.
 * Children added later are not tracked.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightGroup : MonoBehaviour
{
    private Transform m_transform;
    private int m_numLights;
    private List<GameObject> m_lights;

    public int NumLights
    {
        get
        {
            return m_numLights;
        }
    }

    public void TurnOnLight(int lightNum)
    {
        // The index must be non-negative. Only the upper bound is checked, and out-of-range
        // indices are ignored.
        if (lightNum < m_lights.Count)
        {
            m_lights[lightNum].SetActive(true);
        }
    }

    public void TurnOnAll()
    {
        for (int i = 0; i < m_numLights; ++i)
        {
            TurnOnLight(i);
        }
    }

    public void TurnOffLight(int lightNum)
    {
        if (lightNum < m_lights.Count)
        {
            m_lights[lightNum].SetActive(false);
        }
    }

    public void TurnOffAll()
    {
        for (int i = 0; i < m_numLights; ++i)
        {
            TurnOffLight(i);
        }
    }

    public void ToggleLight(int lightNum)
    {
        if (lightNum < m_lights.Count)
        {
            // Uses activeInHierarchy, so a light under an inactive parent counts as off and gets
            // activated.
            m_lights[lightNum].SetActive(!m_lights[lightNum].activeInHierarchy);
        }
    }

    public void ToggleAll()
    {
        for (int i = 0; i < m_numLights; ++i)
        {
            ToggleLight(i);
        }
    }

    private void Awake()
    {
        m_transform = GetComponent<Transform>();
        // The count is fixed at Awake.
        m_numLights = transform.childCount;
        m_lights = new List<GameObject>(m_numLights);

        for (int i = 0; i < m_numLights; ++i)
        {
            m_lights.Add(m_transform.GetChild(i).gameObject);
        }
    }
}
