/*
 * An in-game text console: DebugLine puts each new line at the top of a container and trims the
 * oldest lines past a cap, and buttons step a four-level size state up or down. Each size step
 * slides a rect to a fixed height with a coroutine. Awake sets the static instance, empties the
 * container and starts at the two-line size. Only one slide runs at a time, because each size
 * change stops the stored coroutine before starting a new one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InEditor_Console : MonoBehaviour
{
    /// <summary>
    /// Most lines kept in the container; DebugLine removes the oldest line once this count is
    /// passed.
    /// </summary>
    public int maxConsoleLines;
    public RectTransform consoleRect;
    public Transform consoleContainer;
    public GameObject consoleLinePrefab;
    public GameObject btn_changeState_up;
    public GameObject btn_changeState_down;

    public static InEditor_Console Instance;
    private ConsoleStates state = ConsoleStates.TwoLines;
    /// <summary>
    /// The slide in progress. It is kept so a new size change can stop it, since two slides moving
    /// the same rect at once would fight.
    /// </summary>
    private IEnumerator tempCoroutine;

    private enum ConsoleStates
    {
        Hidded, TwoLines, ManyLines, FullScreen
    }

    void Awake()
    {
        Instance = this;
        ClearConsole();
        ChangeConsoleSize(ConsoleStates.TwoLines);
    }

    public void ClearConsole()
    {
        if(consoleContainer.childCount > 0)
        {
            for(int i = consoleContainer.childCount - 1; i >= 0; i--)
            {
                // Destroy takes effect only at the end of the frame, so the destroyed lines still
                // count as children until then.
                Destroy(consoleContainer.GetChild(i).gameObject);
            }
        }
    }

    public void DebugLine(string line)
    {
        GameObject lineObj = Instantiate(consoleLinePrefab, consoleContainer);
        lineObj.GetComponent<Text>().text = line;
        // The newest line becomes child 0, so the oldest line is always the last child.
        lineObj.transform.SetAsFirstSibling();

        // The oldest line is destroyed at once, so childCount drops before the next call of the
        // same frame, which removes the next old line.
        if (consoleContainer.childCount > maxConsoleLines)
        {
            DestroyImmediate(consoleContainer.GetChild(consoleContainer.childCount - 1).gameObject);
        }
    }

    /// <summary>
    /// Steps one level, and stays put at either end: for example TwoLines down gives Hidded, and
    /// FullScreen up stays FullScreen.
    /// </summary>
    public void ChangeConsoleSize(bool up)
    {
        switch (state)
        {
            case ConsoleStates.Hidded:
                state = up ? ConsoleStates.TwoLines : ConsoleStates.Hidded;
                break;
            case ConsoleStates.TwoLines:
                state = up ? ConsoleStates.ManyLines : ConsoleStates.Hidded;
                break;
            case ConsoleStates.ManyLines:
                state = up ? ConsoleStates.FullScreen : ConsoleStates.TwoLines;
                break;
            case ConsoleStates.FullScreen:
                state = up ? ConsoleStates.FullScreen : ConsoleStates.ManyLines;
                break;
        }
        ChangeConsoleSize(state);
    }

    private void ChangeConsoleSize(ConsoleStates state)
    {
        this.state = state;
        // The down button is hidden only at Hidded and the up button only at FullScreen. The
        // target heights are -70, 0, 320 and 580.
        switch (state)
        {
            case ConsoleStates.Hidded:
                btn_changeState_down.SetActive(false);
                btn_changeState_up.SetActive(true);
                if (tempCoroutine != null) StopCoroutine(tempCoroutine);
                tempCoroutine = SwipeConsoleRect(-70);
                StartCoroutine(tempCoroutine);
                break;
            case ConsoleStates.TwoLines:
                btn_changeState_down.SetActive(true);
                btn_changeState_up.SetActive(true);
                if (tempCoroutine != null) StopCoroutine(tempCoroutine);
                tempCoroutine = SwipeConsoleRect(0);
                StartCoroutine(tempCoroutine);
                break;
            case ConsoleStates.ManyLines:
                btn_changeState_down.SetActive(true);
                btn_changeState_up.SetActive(true);
                if (tempCoroutine != null) StopCoroutine(tempCoroutine);
                tempCoroutine = SwipeConsoleRect(320);
                StartCoroutine(tempCoroutine);
                break;
            case ConsoleStates.FullScreen:
                btn_changeState_down.SetActive(true);
                btn_changeState_up.SetActive(false);
                if (tempCoroutine != null) StopCoroutine(tempCoroutine);
                tempCoroutine = SwipeConsoleRect(580);
                StartCoroutine(tempCoroutine);
                break;
        }
    }

    /// <summary>
    /// Moves the rect by 40 units a frame toward targetY, then snaps it exactly. For example, from
    /// 0 to -70 it goes to -40 and then -80, the loop stops and the rect snaps to -70. X is always
    /// reset to 0.
    /// </summary>
    IEnumerator SwipeConsoleRect(float targetY)
    {
        // True when the rect sits above the target, which makes the step negative.
        bool larger = consoleRect.anchoredPosition.y > targetY;
        float step = larger ? -1 : 1;
        step *= 40;

        while ((larger && consoleRect.anchoredPosition.y > targetY) || (!larger && consoleRect.anchoredPosition.y < targetY))
        {
            consoleRect.anchoredPosition = new Vector2(0, consoleRect.anchoredPosition.y + step);
            yield return null;
        }
        consoleRect.anchoredPosition = new Vector2(0, targetY);
    }
}
