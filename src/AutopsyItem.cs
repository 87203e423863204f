/*
 * One damage row: Setup turns a 0-to-1 share into a truncated whole percent (0.756 gives 75),
 * shows it as "-75% health" and hides the row when the share is zero; tapping raises
 * OpenSolutionCenter with the row's damage type.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class AutopsyItem : MonoBehaviour
{
    #region SERIALIZED_FIELDS

    [SerializeField]
    private Autopsy.DamageType m_damageType;
    [SerializeField]
    private Text m_healthLossText;

    #endregion

    #region PUBLIC_PROPERTIES

    public int HealthLost { get; private set; }

    #endregion

    #region PUBLIC_METHODS

    public void SelectItem()
    {
        SoundController.Play("SFX_TapButton2");
        EventManager.Autopsy.OnOpenSolutionCenter(m_damageType);
    }

    public void Setup(float healthLost)
    {
        HealthLost = (int)(healthLost * 100f);
        m_healthLossText.text = HealthLost*-1 + "% health";
        bool show = healthLost > 0;
        gameObject.SetActive(show);
    }

    #endregion

}
