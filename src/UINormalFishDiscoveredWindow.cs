/*
 * Presents the new-species window. Show spawns one animated card per discovered fish with
 * staggered delays, fades and shrinks in the count text after the last card, and registers for the
 * back button. SelectedOkButton, also reached through BackButtonPressed, removes the cards, hides
 * the window, restores the text colour and notifies UIFishDiscoveryCenter. The share button
 * appears only when a Facebook login is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;


public class UINormalFishDiscoveredWindow : MonoBehaviour
{
	[SerializeField]
	private Text								m_amountText				= null;
	[SerializeField]
	private GameObject 							m_itemPrefab 				= null;
	[SerializeField]
	private Transform 							m_itemRoot 					= null;
	[SerializeField]
	private GameObject							ShareButton					= null;


	public bool									IsShowing					{get; private set;}

	private int									fishCount;


	/// <summary>
	/// Full colour of the count text, captured in Show so it can be restored after the fade.
	/// </summary>
	private Color								m_textColor;


	public void Show(List<FishData> fishList)
	{
        if (FB.IsLoggedIn)
        {
            ShareButton.SetActive(true);
        }
        else
        {
            ShareButton.SetActive(false);
        }
		IsShowing = true;
		gameObject.SetActive(true);
		
		// Cards appear 0.2 seconds apart starting at 0.7. With three fish they start at 0.7, 0.9
		// and 1.1, and the loop leaves startDelay at 1.3 for the text.
		float startDelay = 0.7F;
		foreach(FishData fishData in fishList)
		{
			var item = Instantiate(m_itemPrefab);
			item.transform.SetParent(m_itemRoot);
			item.transform.localScale = Vector3.one;
			var display = item.GetComponent<UINormalFishDiscoveredItem>();

			display.Setup(fishData.bodyType, fishData.finType, startDelay);
			startDelay += 0.2F;
		}

		var gridResizer = m_itemRoot.GetComponent<UIGridResizer>();
		if(gridResizer != null)
		{
			gridResizer.Resize(fishList.Count);
		}
		
		m_amountText.text = fishList.Count + " NEW SPECIES!";
		fishCount		  = fishList.Count;
		// Captured before alpha is zeroed below, so the stored colour keeps its full alpha.
		m_textColor 	  = m_amountText.color;

		Color textColor = m_textColor;
		textColor.a = 0;
		m_amountText.color = textColor;
		
		SoundController.Play("SFX_BubbleReveal");
		StartCoroutine(_ShowText(startDelay));
		
		GameSystem.AddBackButtonListener(gameObject);
	}
	
    public void SelectedOkButton()
    {        
        for(int child = 0; child < m_itemRoot.childCount; child++)
		{
			Destroy(m_itemRoot.GetChild(child).gameObject);
		}

		gameObject.SetActive(false);
		IsShowing = false;
		// Deactivating the object stops _ShowText, so the colour is restored here in case the fade
		// never finished. Otherwise the next Show would capture a transparent colour.
		m_amountText.color = m_textColor;

		UIFishDiscoveryCenter.WindowDismissed();
		GameSystem.RemoveBackButtonListener(gameObject);
	}

    // Use this for initialization
    void Start()
    {
        IsShowing = false;
        gameObject.SetActive(false);
    }

    private IEnumerator _ShowText(float startDelay)
	{
		yield return new WaitForSeconds(startDelay);

		float startTime = Time.time;
		// Over 0.35 seconds the text shrinks from 3x to normal scale while its alpha rises with t.
		float duration = 0.35F;
		float t = 0.0F;

		Vector3 startScale = new Vector3(3.0F, 3.0F, 1.0F);
		Vector3 endScale = Vector3.one;

		Color color = m_textColor;
		while(t < 1.0F)
		{
			t = (Time.time - startTime) / duration;
			if(t > 1.0F)
				t = 1.0F;


			m_amountText.transform.localScale = Vector3.Lerp(startScale, endScale, t);
			color.a = t;
			m_amountText.color = color;
			yield return 0;
		}


		m_amountText.transform.localScale = endScale;
		m_amountText.color = m_textColor;
	}

    public void SelectFacebookShareButton()
    {
        // Shares a fixed link only when FacebookController.Exists() returns true; otherwise the
        // press does nothing.
        if (FacebookController.Exists())
        {
            string url = "http://cdn.example/ft2/facebook/shareimages/ShareDialog_NewSpecies.html";
            FB.ShareLink(new System.Uri(url), "This is my title", "This is my description", new System.Uri(url), callback: null);
        }
    }

    private void BackButtonPressed()
	{
		SelectedOkButton();
	}
}
