using UnityEngine;

/// <summary>
/// One row of the key-binding list: the action name with its primary and secondary bindings, where
/// clicking either binding raises that binding's event.
/// </summary>
public class KeyBindButton : MonoBehaviour {

    #region Consts

    /// <summary>
    /// Shown in a binding label while a new key is awaited. Only the label changes, so KeyBind1 and
    /// KeyBind2 still return the old binding until InitText runs again.
    /// </summary>
    private const string WaitingForInputText = "-Press any key-";

    #endregion

    #region SerializeFileds


    /// <summary>
    /// The key name label
    /// </summary>
    [SerializeField]
    private UILabel NameLabel;

    /// <summary>
    /// The primary bind
    /// </summary>
    [SerializeField]
    private UILabel PrimaryBindLabel;

    /// <summary>
    /// The secondary bind
    /// </summary>
    [SerializeField]
    private UILabel SecondaryBindLabel;

    #endregion

    #region Fields

    /// <summary>
    /// The current key
    /// </summary>
    private string key;

    /// <summary>
    /// The current bind1
    /// </summary>
    private string bind1;
    /// <summary>
    /// The current bind2
    /// </summary>
    private string bind2;

    /// <summary>
    /// The bind1 event
    /// </summary>
    private ForwardEvent bind1Event;

    /// <summary>
    /// The bind2 event
    /// </summary>
    private ForwardEvent bind2Event;

    #endregion

    #region Init

    /// <summary>
    /// Inits the text.
    /// </summary>
    /// <param name="inputKey">The input key.</param>
    /// <param name="primaryBind">The bind1.</param>
    /// <param name="secondaryBind">The bind2.</param>
    public void InitText(string inputKey, string primaryBind, string secondaryBind)
    {
        // The fields back the KeyBind properties. The labels only mirror them until a
        // Set...WaitingForInput call overwrites the label text.
        key = inputKey;
        bind1 = primaryBind;
        bind2 = secondaryBind;

        NameLabel.text = key;
        PrimaryBindLabel.text = bind1;
        SecondaryBindLabel.text = bind2;
    }

    /// <summary>
    /// Inits the events.
    /// </summary>
    /// <param name="primaryEvent">The bind1 event.</param>
    /// <param name="secondaryEvent">The bind2 event.</param>
    public void InitEvents( ForwardEvent primaryEvent, ForwardEvent secondaryEvent )
    {
        bind1Event = primaryEvent;
        bind2Event = secondaryEvent;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Set by whoever builds the list and never read inside this class.
    /// </summary>
    public int KeyIndex { get; set; }
    /// <summary>
    /// Gets the name of the key.
    /// </summary>
    public string KeyName
    { get { return key; } }

    /// <summary>
    /// Gets the bind1.
    /// </summary>
    public string KeyBind1
    { get { return bind1; } }

    /// <summary>
    /// Gets the bind2.
    /// </summary>
    public string KeyBind2
    { get { return bind2; } }

    #endregion

    #region Methods

    /// <summary>
    /// Sets the bind1 waiting for input.
    /// </summary>
    public void SetPrimaryBindWaitingForInput()
    {
        PrimaryBindLabel.text = WaitingForInputText;
    }

    /// <summary>
    /// Sets the bind2 waiting for input.
    /// </summary>
    public void SetSecondaryBindWaitingForInput()
    {
        SecondaryBindLabel.text = WaitingForInputText;
    }

    /// <summary>
    /// Only a left mouse click raises the event. Any other UICamera.currentKey that reaches this
    /// handler, keyboard presses included, is ignored.
    /// </summary>
    public void OnPrimaryBindPressed()
    {
        // Only execute on mouse click
        if (UICamera.currentKey == KeyCode.Mouse0)
        {
            // The event is passed itself as the argument. InitEvents must have run before the
            // first click, or bind1Event is null here.
            bind1Event.Execute(bind1Event);
        }
    }

    public void OnSecondaryBindPressed()
    {
        if (UICamera.currentKey == KeyCode.Mouse0)
        {
            bind2Event.Execute(bind2Event);
        }
    }

    #endregion
}
