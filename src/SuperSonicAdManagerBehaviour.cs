/*
 * Holds a user ID in a static field. setUserID is private and reachable from outside only through
 * the public idDel delegate, while getUserID reads the value back.
 */
using UnityEngine;

public class SuperSonicAdManagerBehaviour : MonoBehaviour
{
	static string m_pfid;
	public static string getUserID()
	{
		return m_pfid;
	}
	static void setUserID(string id)
	{
		m_pfid = id;
	}
	public static void_str_delegate idDel = new void_str_delegate(setUserID);
}
