/*
 * Draws an action-point bar as two fill sliders or sprites, a row of dots and a number. SetValue
 * stores the committed AP and maximum and draws them, IndicateValue draws a preview without
 * storing it, and CancelIndication redraws the stored pair. Points above the maximum spill into
 * the second slider and into dots tinted by the unit class set through SetClass.
 */
using System.Linq;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class ApBarHandler : MonoBehaviour {

    [SerializeField] private GameObject apNumberContainer;
    [SerializeField] private GameObject apNodesContainer;

    [SerializeField] private UILabel apNumber;
    [SerializeField] private GameObject[] apNodes;
    [SerializeField] private UISlider apSlider;
    [SerializeField] private UISlider cpSlider;
    [SerializeField] private UISprite apSprite;
    [SerializeField] private UISprite cpSprite;

    /// <summary>
    /// Overflow dots use cpColor for Librarians and apotColor for Apothecaries, while apColor marks
    /// ordinary points.
    /// </summary>
    private readonly Color apColor = new Color(0.3f, 0.9f, 0.6f, 1f);
    private readonly Color cpColor = new Color(1f, 0.392f, 0f, 1f);
    private readonly Color apotColor = new Color(0.329f, 1f, 0f, 1f);

    private float indicateValue = 0f;
    public int ValueAP { get; private set; }
    public int Max { get; private set; }

    private UnitClassID classId;

    public void SetClass(UnitClassID classId)
    {
        this.classId = classId;
    }

    public void SetValue(int ap, int max)
    {
        ValueAP = ap;
        Max = max;
        IndicateValue(ap, max);
    }

    public void IndicateValue(int ap, int max)
    {
        SetSliders((float)ap / max);
        SetDotsAndNumbers(ap, max);
    }

    public void CancelIndication()
    {
        IndicateValue(ValueAP, Max);
    }

    public void ShowBar()
    {
        ActivateBar(true);
    }

    public void HideBar()
    {
        ActivateBar(false);
    }

    private void ActivateBar(bool active)
    {
        if (apSlider)
            IngameGUIManager.SetActive(apSlider.gameObject, active);
        if (cpSlider)
            IngameGUIManager.SetActive(cpSlider.gameObject, active);
        if (apSprite)
            IngameGUIManager.SetActive(apSprite.gameObject, active);
        if (cpSprite)
            IngameGUIManager.SetActive(cpSprite.gameObject, active);
        if (apNumberContainer)
            IngameGUIManager.SetActive(apNumberContainer, active);
        if (apNodesContainer)
            IngameGUIManager.SetActive(apNodesContainer, active);
    }

    private void SetDotsAndNumbers(int ap, int max)
    {
        // Points above the maximum: for ap 6 and max 4 this is 2, and for ap 3 it is 0.
        int indicateValue = Mathf.Max(0, ap - max);
        // Dots stay visible up to the larger of the stored and previewed AP, so a cheaper preview
        // shows the spent points as empty dots instead of hiding them.
        int displayValue = ValueAP;
        if (ap > ValueAP)
            displayValue = ap;

        if (apNumber)
            apNumber.text = "" + ap;
        // The dot row is centred on the max: with 10 nodes and max 4, startIndex is 5 - 2 = 3.
        // With stored 4 and a preview of 2, dots 3-4 are filled, 5-6 are empty and the rest are
        // hidden; with a preview of 6, dots 3-8 show and 7-8 take the class colour.
        int middleIndex = (int)Mathf.Floor(apNodes.Length * 0.5f);
        int halfMax = (int)Mathf.Floor(max * 0.5f);
        int startIndex = middleIndex - halfMax;
        var emptyIcon = "MiniAPEmptyIcon";
        var filledIcon = "MiniAPFilledIcon";
        for (int i = 0; i < apNodes.Length; ++i)
        {
            GameObject dot = apNodes[i];
            UISprite sprite = dot.GetComponent<UISprite>();
            bool visible = true;
            if (i < startIndex || i >= startIndex + displayValue)
            {
                visible = false;
            }
            else if (i >= startIndex + ap)
            {
                sprite.spriteName = emptyIcon;					
            }
            else
            {
                dot.SetActive(true);
                if (i >= (startIndex + ap) - indicateValue)
                {
                    sprite.spriteName = filledIcon;
                    if (classId == UnitClassID.Librarian)
                        sprite.color = cpColor;
                    else if (classId == UnitClassID.Apothecary)
                        sprite.color = apotColor;
                }
                else
                {
                    sprite.spriteName = filledIcon;
                    sprite.color = apColor;
                }
            }
            // Visibility is applied here for every dot; only indices outside startIndex to
            // startIndex + displayValue are hidden.
            IngameGUIManager.SetActive(dot, visible);
        }
    }

    private void SetSliders(float value)
    {
        float firstValue = 0f;
        float secondValue = 0f;
        // A ratio up to 1 fills only the first bar; beyond that the first bar is full and the
        // remainder goes to the second, so 6 of 4 gives 1 and 0.5.
        if (value <= 1f)
        {
            firstValue = value;
        }
        else
        {
            firstValue = 1f;
            secondValue = value - 1f;
        }

        if (apSlider)
            apSlider.value = firstValue;
        if (cpSlider)
            cpSlider.value = secondValue;
        if (apSprite)
            apSprite.fillAmount = firstValue;
        if (cpSprite)
            cpSprite.fillAmount = secondValue;
    }

}
