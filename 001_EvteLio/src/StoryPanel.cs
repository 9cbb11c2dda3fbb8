/*
 * Shows a story popup with a localized title and body, sizes its background to fit the body text
 * and picks an intro or outro picture for a campaign key. ShowPanel fills the widgets and then
 * calls Show. The show handler raises an input blocker, and the hide handler drops it and clears
 * the picture. Update calls OnContinuePressed, and so Hide, when Escape is pressed. The GameObject
 * is deactivated in OnAwake.
 */
using System.Collections.Generic;
using EvteLio.SpaceHulk.GUI;
using UnityEngine;


public class StoryPanel : GUIScreen
{
    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UILabel textLabel;

    [SerializeField]
    private UIWidget background;

    [SerializeField]
    private UITexture storyImage;

    [SerializeField]
    private GameObject inputBlocker;

    [SerializeField]
    private Texture sodIntro;

    [SerializeField]
    private Texture sodOutro;

    [SerializeField]
    private Texture fojIntro;

    [SerializeField]
    private Texture fojOutro;

    [SerializeField]
    private Texture haaIntro;

    [SerializeField]
    private Texture haaOutro;

    [SerializeField]
    private Texture bsIntro;

    [SerializeField]
    private Texture bsOutro;

    [SerializeField]
    private Texture ataIntro;

    [SerializeField]
    private Texture ataOutro;

    [SerializeField]
    private Texture bosIntro;

    [SerializeField]
    private Texture bosOutro;

    [SerializeField]
    private Texture tutorialIntro;

    [SerializeField]
    private Texture tutorialOutro;

    /// <summary>
    /// -1 marks that the background's designed height has not been captured yet; ShowPanel stores
    /// it on its first call.
    /// </summary>
    private int startBGHeight = -1;

    private static Dictionary<string, int> aka;
    
    #region Unity Functions
    protected override void OnAwake()
    { 
        // Starts the panel inactive until it is shown.
        base.gameObject.SetActive(false);
    }

    #endregion Unity Functions

    #region UI Event Receivers and Handlers

    protected override void OnShowHandler()
    {
        this.inputBlocker.SetActive(true);
    }

    protected override void OnHideHandler()
    {
        // Clearing the texture means a later ShowPanel with an unmatched campaign key shows no
        // picture rather than the previous one.
        this.storyImage.mainTexture = null;
        this.inputBlocker.SetActive(false);
    }

    #endregion UI Event Receivers and Handlers

    /// <param name="campaignKey">Campaign key is used to choose sprites to show.</param>
    public void ShowPanel(string titleId, string textId, bool isIntro, string campaignKey)
    {
        if (this.startBGHeight == -1)
        {
            this.startBGHeight = this.background.height;
        }
        // Resetting to the captured height on every call stops growth from earlier, longer texts
        // from adding up.
        this.background.height = this.startBGHeight;

        // Room the text has before the background must grow. Example: a background of 400 and a
        // label y of -120 give 400 - 120 - 85 = 195.
        int minYPos = this.background.height + (int)this.textLabel.transform.localPosition.y - 85;
        this.titleLabel.text = Localizer.GetText(titleId);
        this.textLabel.text = Localizer.GetText(textId);


        // The label height is read after its new text is assigned. With minYPos 195 and a label
        // 260 high, the background grows by 65 to 465; otherwise it stays at the captured height.
        if (this.textLabel.height > minYPos)
        {
            this.background.height += this.textLabel.height - minYPos;
        }
        else
        {
            this.background.height = this.startBGHeight;
        }

        // Each recognised key maps to one intro/outro texture pair chosen by isIntro. Keys are
        // matched as exact, case-sensitive strings.
        switch (campaignKey)
        {
            case "Tutorial":
                if (isIntro)
                {
                    this.storyImage.mainTexture = this.tutorialIntro;
                }
                else
                {
                    this.storyImage.mainTexture = this.tutorialOutro;
                }
                break;
            case "OfMenAndHonour":

                if (isIntro)
                {
                    this.storyImage.mainTexture = this.haaIntro;
                }
                else
                {
                    this.storyImage.mainTexture = this.haaOutro;
                }
                break;
            case "SinOfDamnation":

                if (isIntro)
                {
                    this.storyImage.mainTexture = this.sodIntro;
                }
                else
                {
                    this.storyImage.mainTexture = this.sodOutro;
                }
                break;
            case "FallOfJotunheim":

                if (isIntro)
                {
                    this.storyImage.mainTexture = this.fojIntro;
                }
                else
                {
                    this.storyImage.mainTexture = this.fojOutro;
                }
                break;
            case "BorrowedShield":

                if (isIntro)
                {
                    this.storyImage.mainTexture = this.bsIntro;
                }
                else
                {
                    this.storyImage.mainTexture = this.bsOutro;
                }
                break;
            case "AshesToAshes":

                if (isIntro)
                {
                    this.storyImage.mainTexture = this.ataIntro;
                }
                else
                {
                    this.storyImage.mainTexture = this.ataOutro;
                }
                break;
            case "BringerOfSorrow":

                if (isIntro)
                {
                    this.storyImage.mainTexture = this.bosIntro;
                }
                else
                {
                    this.storyImage.mainTexture = this.bosOutro;
                }
                break;
            default:
                // Unknown keys only log a warning, and storyImage keeps whatever texture it had.
                Debug.LW("Campaign images not implemented for " + campaignKey);
                break;
        }

        
        
        Show();
    }

    /// <summary>
    /// Declared with new, so it hides rather than overrides the Update on GUIScreen. Escape closes
    /// the panel the same way as the continue action.
    /// </summary>
    public new void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.OnContinuePressed();
        }
        
    }

    private void OnContinuePressed()
    {
        this.Hide();
    }


}
