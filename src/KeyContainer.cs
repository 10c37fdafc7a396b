/*
 * Shows one action's name and up to three of its binding names on three buttons, and lets the
 * player rebind one of them. SetNewKey puts InControl into listening mode. A coroutine then waits
 * for listening to end and calls KeyBinding_UI.Initialize, which redraws every row through SetKey.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using InControl;

public class KeyContainer : MonoBehaviour
{
    public AllButtons keyCode;
    public Text title;

    public Button but1;
    public Button but2;
    public Button but3;

    // private
    private int index;
    private KeyBinding_UI KB;
    private PlayerAction action;
    private IEnumerator bindingRoutine;
    
    public void OnEnable()
    {
        // A row that already has an action refreshes its labels on enable, and KB is looked up
        // again each time.
        if (action != null)
            SetKey();

        KB = FindObjectOfType<KeyBinding_UI>();
    }

    public void SetKey( AllButtons keyCode, PlayerAction action )
    {
        this.keyCode = keyCode;
        this.action = action;
        SetKey(); 
    }

    public void SetKey()
    {
        // The title comes from the localization key "key_" plus the enum name. A button with no
        // binding in its slot gets empty text, and every button goes back to the idle tint.
        title.text = LanguageManager.Instance.GetTextValue( "key_" + keyCode.ToString() );

        but1.GetComponentInChildren<Text>().text = action.Bindings.Count >= 1 ? action.Bindings[0].Name : "";
        but1.GetComponent<Image>().color = new Color( 0, 0, 0, 0.45f );

        but2.GetComponentInChildren<Text>().text = action.Bindings.Count >= 2 ? action.Bindings[1].Name : "";
        but2.GetComponent<Image>().color = new Color( 0, 0, 0, 0.45f );

        but3.GetComponentInChildren<Text>().text = action.Bindings.Count >= 3 ? action.Bindings[2].Name : "";
        but3.GetComponent<Image>().color = new Color( 0, 0, 0, 0.45f );
    }

    public void SetNewKey(int index)
    {
        if (index == 0)
        {
            but1.GetComponent<Image>().color = new Color( 0, 0, 0, 0.7f );
            but1.GetComponentInChildren<Text>().text = "...";

            // An existing binding in this slot is replaced; otherwise a new binding is added.
            if (action.Bindings.Count >= 1)
                action.ListenForBindingReplacing( action.Bindings[0] );
            else
                action.ListenForBinding();
        }
        else if (index == 1)
        {
            but2.GetComponent<Image>().color = new Color( 0, 0, 0, 0.7f );
            but2.GetComponentInChildren<Text>().text = "...";

            if (action.Bindings.Count >= 2)
                action.ListenForBindingReplacing( action.Bindings[1] );
            else
                action.ListenForBinding();
        }
        else if (index == 2)
        {
            but3.GetComponent<Image>().color = new Color( 0, 0, 0, 0.7f );
            but3.GetComponentInChildren<Text>().text = "...";

            if (action.Bindings.Count >= 3)
                action.ListenForBindingReplacing( action.Bindings[2] );
            else
                action.ListenForBinding();
        }

        

        this.index = index;

        // Only one wait coroutine runs at a time; a second click stops the first before starting a
        // new one.
        if (bindingRoutine != null)
            StopCoroutine( bindingRoutine );
        bindingRoutine = SetNewKeyCoroutine();
        StartCoroutine( bindingRoutine );
    }

    IEnumerator SetNewKeyCoroutine()
    {
        // Waits 0.05 s of real time, then checks IsListeningForBinding once per frame; the rows
        // are redrawn only after listening stops.
        yield return new WaitForSecondsRealtime( 0.05f );
        Debug.Log( "START BINDING." );

        while (action.IsListeningForBinding)
        {
            Debug.Log("try change "+ keyCode.ToString() + "...");
            yield return null;
        }

        KB.Initialize();
    }

    public void SelectVertical()
    {
        KB.SelectVertical( gameObject );
    }
}
