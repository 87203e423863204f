/*
 * Base class for a panel view that is shown or hidden by toggling its object. Subclasses override
 * OnShow and OnHide, which run after the activation change, to refresh or save their content.
 */
using UnityEngine;

public class UISpeciesSectionView : MonoBehaviour
{
	public enum ViewTypeEnum
	{
		Findex,
		Species,
		MagicFish
	}

	[SerializeField]
	private ViewTypeEnum m_viewType;

	[SerializeField]
	private string m_viewName;

	public ViewTypeEnum ViewType => m_viewType;

	public string ViewName => m_viewName;

	public void Show()
	{
		base.gameObject.SetActive(value: true);
		OnShow();
	}

	public void Hide()
	{
		base.gameObject.SetActive(value: false);
		OnHide();
	}

	protected virtual void OnShow()
	{
	}

	protected virtual void OnHide()
	{
	}
}
