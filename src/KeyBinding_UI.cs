/*
 * Builds the key-rebinding list, with one KeyContainer row per action in KeyBinding's action set,
 * and wires gamepad up/down navigation between the rows. Each row is named by its position, so
 * SelectVertical can turn the selected row into a scroll target for VerticalLerp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class KeyBinding_UI : MonoBehaviour
{
    public GameObject KeyContainer_Prefab;
    public Transform ContainerTransform;
    public Scrollbar VerticalScroll;

    // private
    private int containerSize;
    private Navigation nav;
    private Coroutine tempCoroutine;

    public void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        Debug.Log( "Inialize" );

        // Row i is labelled with the i-th AllButtons value, so the enum's order must match the
        // order of Actions, and the enum must have at least as many values.
        AllButtons[] allKeys = System.Enum.GetValues( typeof( AllButtons ) ) as AllButtons[];

        // Existing child rows are reused and only missing ones are created, so calling Initialize
        // again after a rebinding refreshes the rows in place.
        for (int i = 0; i < KeyBinding.Instance.playerActions.Actions.Count; i++)
        {
            // KeyContainer
            if (i >= ContainerTransform.childCount)
                Instantiate( KeyContainer_Prefab, ContainerTransform ).GetComponent<KeyContainer>().SetKey( allKeys[i], KeyBinding.Instance.playerActions.Actions[i] );
            else
                ContainerTransform.GetChild( i ).GetComponent<KeyContainer>().SetKey( allKeys[i], KeyBinding.Instance.playerActions.Actions[i] );

            // navigation
            ContainerTransform.GetChild( i ).name = i.ToString();
            // Children 1 to 3 of each row are linked to the same children of the row above. The
            // first row has no row above, so it is skipped.
            for (int j = 1; j <= 3; j++)
            {
                if (i > 0)
                    Nav( i, j );
            }
        }

        containerSize = ContainerTransform.childCount;
    }

    private void Nav(int row, int column)
    {
        // Navigation is a struct, so each side is copied, changed and assigned back; changing only
        // the copy would leave the button as it was.
        nav = ContainerTransform.GetChild( row ).GetChild( column ).GetComponent<Button>().navigation;
        nav.selectOnUp = ContainerTransform.GetChild( row - 1 ).GetChild( column ).GetComponent<Button>();
        ContainerTransform.GetChild( row ).GetChild( column ).GetComponent<Button>().navigation = nav;

        nav = ContainerTransform.GetChild( row - 1 ).GetChild( column ).GetComponent<Button>().navigation;
        nav.selectOnDown = ContainerTransform.GetChild( row ).GetChild( column ).GetComponent<Button>();
        ContainerTransform.GetChild( row - 1 ).GetChild( column ).GetComponent<Button>().navigation = nav;
    }

    public void SelectVertical( GameObject go )
    {
        if (SettingsManager.Instance.input_type != GameManager.InputTypes.GAMEPAD)
            return;

        float pos = 0;
        if (float.TryParse( go.name, out pos ))
        {
            if (tempCoroutine != null)
                StopCoroutine( tempCoroutine );
            // The row position becomes a scrollbar value as a fraction of the row count, with one
            // row less from the sixth row on. Example: with 20 rows, row 3 gives 17/20 = 0.85 and
            // row 10 gives 9/20 = 0.45.
            if (pos < 5)
                tempCoroutine = StartCoroutine( VerticalLerp( (containerSize - pos) / containerSize ) );
            else
                tempCoroutine = StartCoroutine( VerticalLerp( (containerSize - pos - 1) / containerSize ) );
        }
    }

    IEnumerator VerticalLerp( float yPos )
    {
        Debug.Log( "Vertical: "+yPos );
        // This loop stops once the bar is within a thousandth of the target. A fresh target stops
        // the previous coroutine before starting a new one.
        while (Mathf.Abs(VerticalScroll.value - yPos) > 0.001f)
        {
            // Unscaled time keeps the scroll moving while timeScale is 0. Each step covers 6.5
            // times the frame time of the remaining distance, about 11% at 60 fps.
            VerticalScroll.value = Mathf.Lerp( VerticalScroll.value, yPos, 6.5f * Time.unscaledDeltaTime );
            yield return new WaitForEndOfFrame();
        }
    }
}
