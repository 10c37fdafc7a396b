/*
 * Keeps panelPress as the current state of the run control. It is read from a joystick with its
 * own run control, from the Run key binding, or from pointer presses on this panel, depending on
 * the input type. disableOnNoMana forces panelPress false until the run input is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RightPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    public bool panelPress;
    private UltimateJoystick UJ;
    public bool disableOnNoMana;
    public static RightPanel Instance;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        UJ = UltimateJoystick.GetUltimateJoystick("Movement");
    }


    void Update()
    {
        if (GameManager.Instance && GameManager.Instance.inputType == GameManager.InputTypes.TOUCH_TWO_STICKS && UJ && UJ.stickRun)
        {
            // Releasing the stick's run control clears the block.
            if (disableOnNoMana && !UJ.run)
            {
                disableOnNoMana = false;
            }
            panelPress = UJ.run;
        }
        else if(!GameManager.Instance || GameManager.Instance.inputType != GameManager.InputTypes.TOUCH_TWO_STICKS)
        {
            // In Arrows mode only the pointer handlers drive panelPress.
            if (!GameManager.Instance || GameManager.Instance.inputType != GameManager.InputTypes.ARROWS)
            {
                if (disableOnNoMana && KeyBinding.GetButtonUp((int)AllButtons.Run, false))
                {
                    disableOnNoMana = false;
                }
                panelPress = (KeyBinding.GetButton((int)AllButtons.Run, false));
            }
        }
        // Applied last, so it overrides every source, including a pointer press made earlier in
        // the frame.
        if (disableOnNoMana)
        {
            panelPress = false;
        }
        // The joystick lookup is retried each frame until it succeeds.
        if (!UJ) UJ = UltimateJoystick.GetUltimateJoystick("Movement");
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A stick not found yet counts as one without its own run control.
        if ((GameManager.Instance && GameManager.Instance.inputType == GameManager.InputTypes.TOUCH_TWO_STICKS && !(UJ && UJ.stickRun)) || (GameManager.Instance && GameManager.Instance.inputType == GameManager.InputTypes.ARROWS))
        {
            panelPress = true;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if ((GameManager.Instance && GameManager.Instance.inputType == GameManager.InputTypes.TOUCH_TWO_STICKS && !(UJ && UJ.stickRun)) || (GameManager.Instance && GameManager.Instance.inputType == GameManager.InputTypes.ARROWS)) 
        {
          disableOnNoMana = false;
            panelPress = false;
        }
    }

}
