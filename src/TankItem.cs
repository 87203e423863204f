/*
 * Serves as the base class for objects placed in a tank. Init stores the item id, the object type
 * and the owning TankSystem, then calls the OnInit hook that subclasses override. TankIndex is
 * read through the stored tank, so it works only after Init. Plain items report IsSaveable as
 * false, and SaveableTankItem overrides this.
 */
using UnityEngine;


public class TankItem : MonoBehaviour 
{
	[SerializeField]
	string m_itemType;

	string m_id;
	string m_objectType;
	TankSystem m_tankSystem;
	
	public virtual bool IsSaveable { get { return false; } }

	public string Id { get { return m_id; } }
	public string ObjectType { get { return m_objectType; } }
	public int TankIndex { get { return m_tankSystem.TankIndex; } }

	public void Init( string itemId, string objectType, TankSystem tankSystem, bool bFreshlyCreated )
	{
		m_id = itemId;
		m_objectType = objectType;
		m_tankSystem = tankSystem;
		OnInit( bFreshlyCreated );
	}
	
	protected TankSystem Tank { get { return m_tankSystem; } }
	
	protected virtual void OnInit( bool bFreshlyCreated )
	{
	}
}
