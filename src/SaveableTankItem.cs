/*
 * Extends TankItem by keeping the save record it was created from. The record is stored before the
 * base Init runs, so overrides of OnInit(bool) can already read Data. The base Init then calls
 * OnInit(bool), after which OnInit(TankItemSave, bool) runs.
 */
using UnityEngine;


public class SaveableTankItem : TankItem 
{
	TankItemSave m_data;

	public override bool IsSaveable { get { return true; } }
	
	public void Init( TankItemSave data, TankSystem tankSystem, bool bFreshlyCreated )
	{
		m_data = data;
		Init( m_data.id, m_data.objectType, tankSystem, bFreshlyCreated );
		OnInit( data, bFreshlyCreated );
	}
	
	protected TankItemSave Data { get { return m_data; } }
	
	protected virtual void OnInit( TankItemSave data, bool bFreshlyCreated )
	{
		// This base call reaches TankItem's empty hook directly, without virtual dispatch, so
		// subclass OnInit(bool) overrides run only once, from the base Init.
		base.OnInit( bFreshlyCreated );
	}
}
