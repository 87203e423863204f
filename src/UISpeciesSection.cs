/*
 * Runs the species panel, which holds three views (findex, species and magic fish) with a tab
 * button each. Opening and closing arrive as events, and opening starts on the species view. The
 * close button and the back button only raise the close event, whose handler hides the panel. The
 * panel's visibility is driven through its CanvasGroup, while views are switched by activating
 * their objects. Every switch hides all views first, so exactly one stays active.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISpeciesSection : MonoBehaviour
{
	[SerializeField]
	private UISpeciesSectionView m_findexView;

	[SerializeField]
	private UISpeciesSectionView m_speciesView;

	[SerializeField]
	private UISpeciesSectionView m_magicFishView;

	[SerializeField]
	private Text m_headerText;

	[SerializeField]
	private UISpeciesSectionButton m_findexButton;

	[SerializeField]
	private UISpeciesSectionButton m_speciesButton;

	[SerializeField]
	private UISpeciesSectionButton m_magicFishButton;

	private CanvasGroup m_canvasGroup;

	public void SelectFindexView()
	{
		HideViews();
		m_findexView.Show();
		m_headerText.text = m_findexView.ViewName;
		m_speciesButton.Deselect();
		m_findexButton.Select();
		m_magicFishButton.Deselect();
		Show();
		SoundController.Play("SFX_TapButton3");
	}

	public void SelectSpeciesView()
	{
		HideViews();
		m_speciesView.Show();
		m_headerText.text = m_speciesView.ViewName;
		m_speciesButton.Select();
		m_findexButton.Deselect();
		m_magicFishButton.Deselect();
		Show();
		SoundController.Play("SFX_TapButton3");
	}

	public void SelectMagicFishView()
	{
		HideViews();
		m_magicFishView.Show();
		m_headerText.text = m_magicFishView.ViewName;
		m_speciesButton.Deselect();
		m_findexButton.Deselect();
		m_magicFishButton.Select();
		Show();
		SoundController.Play("SFX_TapButton3");
	}

	public void SelectClose()
	{
		EventManager.SpeciesSection.OnCloseSpeciesSection();
		SoundController.Play("SFX_TapButton2");
	}

	private void Awake()
	{
		m_canvasGroup = GetComponent<CanvasGroup>();
	}

	/// <summary>
	/// The panel is hidden before subscribing, so it starts invisible with every view inactive
	/// until the first open event.
	/// </summary>
	private void Start()
	{
		Hide();
		EventManager.SpeciesSection.OpenSpeciesSection += HandleOpenSpeciesSection;
		EventManager.SpeciesSection.CloseSpeciesSection += HandleCloseSpeciesSection;
	}

	private void OnDestroy()
	{
		EventManager.SpeciesSection.OpenSpeciesSection -= HandleOpenSpeciesSection;
		EventManager.SpeciesSection.CloseSpeciesSection -= HandleCloseSpeciesSection;
	}

	private void HandleOpenSpeciesSection()
	{
		// Unlike SelectSpeciesView, this leaves the header text unchanged and plays no sound.
		HideViews();
		m_speciesView.Show();
		m_speciesButton.Select();
		m_findexButton.Deselect();
		m_magicFishButton.Deselect();
		Show();
		// Registers for back-button handling while the panel is open; the close handler removes
		// the registration.
		GameSystem.AddBackButtonListener(base.gameObject);
	}

	private void HandleCloseSpeciesSection()
	{
		Hide();
		GameSystem.RemoveBackButtonListener(base.gameObject);
	}

	private void Show()
	{
		m_canvasGroup.alpha = 1f;
		m_canvasGroup.interactable = true;
		m_canvasGroup.blocksRaycasts = true;
	}

	private void Hide()
	{
		HideViews();
		m_canvasGroup.alpha = 0f;
		m_canvasGroup.interactable = false;
		m_canvasGroup.blocksRaycasts = false;
	}

	private void HideViews()
	{
		m_findexView.Hide();
		m_speciesView.Hide();
		m_magicFishView.Hide();
	}

	/// <summary>
	/// Treats the back button the same as the close button, including its sound.
	/// </summary>
	private void BackButtonPressed()
	{
		SelectClose();
	}
}
