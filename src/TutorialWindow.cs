/*
 * Tutorial popup that holds one callback, run when OK or the back button is pressed. It registers
 * with the back button listener while shown and unregisters when closed.
 */
using UnityEngine;

public class TutorialWindow : MonoBehaviour
{
	private System.Action m_okAction;
	
	public void Show( System.Action okAction )
	{
		m_okAction = okAction;
		
		gameObject.SetActive( true );

        GameSystem.AddBackButtonListener( this.gameObject );
	}
	
	public void SelectedOkButton()
	{
		// A null action is allowed; the window still closes.
		if( m_okAction != null )
		{
			m_okAction();
		}
		
		SoundController.Play( "SFX_TapButton1" );
		
		gameObject.SetActive( false );

        GameSystem.RemoveBackButtonListener( this.gameObject );
	}
	
	private void Start()
	{
		// Hidden at start so it appears only through Show.
		gameObject.SetActive( false );
	}

    void BackButtonPressed()
    {
        this.SelectedOkButton();
    }
}
