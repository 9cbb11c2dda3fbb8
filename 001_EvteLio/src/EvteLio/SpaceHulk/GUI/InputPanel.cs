/*
 * Builds the key binding list from cInput and lets the player rebind a key's primary or secondary
 * slot. InitGUI creates one KeyBindButton per cInput entry, fills its labels and wires two
 * ForwardEvents aimed at ChangePrimaryBind and ChangeSecondaryBind on this object. A rebind runs
 * as a coroutine that starts cInput's key scan, waits for it to end and refreshes the labels.
 * While waiting, waitingForInput blocks further rebinds, turns scrolling off and shows the help
 * text, and a new left mouse binding keeps that state until Update sees the button released.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace EvteLio.SpaceHulk.GUI
{
    public class InputPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject keyBindButtonsContainer;

        [SerializeField]
        private UIScrollView scrollView;

        [SerializeField]
        private GameObject helpText;

        [SerializeField]
        private KeyBindButton keyBindButtonPrefab;

        private List<KeyBindButton> keybindButtons;
        private bool waitingForInput;
        /// <summary>
        /// Set when the new bind is the left mouse button; Update clears the waiting state on its
        /// release.
        /// </summary>
        private bool waitingForMouse0;

        private void Awake()
        {
            keybindButtons = new List<KeyBindButton>();
            InitGUI();
        }

        private void InitGUI()
        {
            // Old buttons are destroyed first, so a rebuild after a reset leaves no duplicates.
            Clear();
            for (int i = 0; i < cInput.length; i++)
            {
                KeyBindButton button = NGUITools.AddChild(keyBindButtonsContainer, keyBindButtonPrefab.gameObject).GetComponent<KeyBindButton>();
                keybindButtons.Add(button);

                // The index ties the button to the cInput entry it shows and rebinds.
                button.KeyIndex = i;

                InitButtonText(button);
                InitButtonEvents(button);

                // NGUI is really bad at positioning the buttons inside the panel
                // Doesn't respect it's padding settings
                // Therefore made own position calculation
                button.transform.localPosition = new Vector2(button.transform.localPosition.x, i * -30);
            }
        }

        private void InitButtonText(KeyBindButton keybindButton)
        {
            string inputName = cInput.GetText(keybindButton.KeyIndex, 0);
            string bind1 = cInput.GetText(keybindButton.KeyIndex, 1);
            string bind2 = cInput.GetText(keybindButton.KeyIndex, 2);

            // Unbound slots are shown as dashes.
            if (bind1 == "None")
                bind1 = "---";

            if (bind2 == "None")
                bind2 = "---";

            bind1 = ParseText(bind1);
            bind2 = ParseText(bind2);

            keybindButton.InitText(inputName, bind1, bind2);
        }

        private string ParseText(string text)
        {
            // Number-row names lose the Alpha prefix, so Alpha1 is shown as 1.
            if (text.StartsWith("Alpha"))
                text = text.Replace("Alpha", string.Empty);

            return text;
        }

        private void InitButtonEvents(KeyBindButton keybindButton)
        {
            string keyName = cInput.GetText(keybindButton.KeyIndex, 0);

            ForwardEvent fEvent1 = new ForwardEvent();
            fEvent1.Target = gameObject;
            fEvent1.FunctionName = "ChangePrimaryBind";
            fEvent1.Parameter = keyName;
            fEvent1.IncludeParameter = true;
            // The handlers read Sender to find which button was clicked, and Parameter carries the
            // action name.
            fEvent1.Sender = keybindButton.gameObject;

            ForwardEvent fEvent2 = new ForwardEvent();
            fEvent2.Target = gameObject;
            fEvent2.FunctionName = "ChangeSecondaryBind";
            fEvent2.Parameter = keyName;
            fEvent2.IncludeParameter = true;
            fEvent2.Sender = keybindButton.gameObject;

            keybindButton.InitEvents(fEvent1, fEvent2);
        }

        private void Clear()
        {
            foreach (KeyBindButton button in keybindButtons)
                Destroy(button.gameObject);

            keybindButtons.Clear();
        }

        private IEnumerator WaitForKey(KeyBindButton button, int bindIndex)
        {
            // bindIndex: 0 == inputname, 1 == first key, 2 == alternate key
            cInput.ChangeKey(button.KeyName, bindIndex);

            // Set before the scan so clicks on other bind buttons are ignored meanwhile.
            SetWaitingForInput(true);

            if (bindIndex == 1)
                button.SetPrimaryBindWaitingForInput();
            else
                button.SetSecondaryBindWaitingForInput();

            // Polls once per frame until cInput finishes scanning.
            while (cInput.scanning)
                yield return null;

            // The labels are read back from cInput, so they show whatever key the scan stored.
            InitButtonText(button);

            // Wait for "Left Mouse Button up" to prevent "button clicks" leaking into the game
            // eg. Primary fire button is set to LMB, but this will auto select a unit
            if ((bindIndex == 1 && button.KeyBind1 == "Mouse0") || (bindIndex == 2 && button.KeyBind2 == "Mouse0"))
            {
                SetWaitingForInput(true);
                waitingForMouse0 = true;
            }
            else
                SetWaitingForInput(false);

            yield return true;
        }

        private void ChangePrimaryBind(ForwardEvent e)
        {
            // Ignored while a scan or a mouse release wait is pending, so only one rebind runs at
            // a time.
            if (waitingForInput)
                return;

            StartCoroutine(WaitForKey(e.Sender.GetComponent<KeyBindButton>(), 1));
        }

        private void ChangeSecondaryBind(ForwardEvent e)
        {
            if (waitingForInput)
                return;

            StartCoroutine(WaitForKey(e.Sender.GetComponent<KeyBindButton>(), 2));
        }

        private void Update()
        {
            if (waitingForMouse0 && Input.GetMouseButtonUp(0))
            {
                SetWaitingForInput(false);
                waitingForMouse0 = false;
            }
        }

        private void SetWaitingForInput(bool waiting)
        {
            waitingForInput = waiting;
            // Scrolling is turned off while waiting so the scan's key or click does not move the
            // list.
            scrollView.enabled = !waiting;
            helpText.SetActive(waiting);
        }

        private void OnDefaultPressed()
        {
            // Restores cInput's defaults and rebuilds the whole list from them.
            cInput.ResetInputs();
            InitGUI();
        }
    }
}
