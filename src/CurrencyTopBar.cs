/*
 * Exposes the enabled top bar's holder objects through static calls that return null while no
 * instance is enabled; GetHolder knows only the "fd" code.
 */
using UnityEngine;

public class CurrencyTopBar : MonoBehaviour
{
    [SerializeField]
    private GameObject m_holderFood;

    private static CurrencyTopBar s_instance = null;

    public static GameObject HolderFood()
    {
        if (!Exists()) return null;
        return s_instance.m_holderFood;
    }

    public static GameObject GetHolder(string code)
    {
        if (!Exists()) return null;
        switch (code)
        {
            case "fd": return s_instance.m_holderFood;
            default: return null;
        }
    }

    public static CurrencyTopBar instance
    {
        get
        {
            if (Exists())
            {
                return s_instance;
            }
            return null;
        }
    }

    public static bool Exists()
    {
        return s_instance != null;
    }

    private void OnEnable()
    {
        s_instance = this;
    }

    private void OnDisable()
    {
        // Clears the shared reference regardless of which instance set it.
        s_instance = null;
    }
}
