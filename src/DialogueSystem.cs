/*
 * Runs the on-screen conversation with the nearest NPC. StartDialogue picks the closest NPC within
 * two units of the player and opens the panel. NextDialogueNode fills in the speaker's name, the
 * line and one button per answer whose condition holds, and pressed buttons call it again to move
 * on. Update lets the player choose an answer with number keys on PC or a stepped highlight on
 * gamepad, and FixedUpdate closes the panel once the player is more than two units from the
 * target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class DialogueSystem : MonoBehaviour
{
    public bool show;
    Animator anim;
    CameraController CC;
    //static UI
    public static DialogueSystem    Instance;
    [Header("UI")]
    public Text                     NPC_Name;
    public Text                     NPC_Text;

    public Transform                AnswersContainer;
    public GameObject               AnswerButtonPrefab;
    [Header("Data")]
    public NPC                      target;
    public Transform                player;
    public bool         ResetAllConditions;
    public string[]     ConditionsToReset;
    public AudioClip              clickSound;
    [HideInInspector]
    public DialogueNode currentNode;
    /// <summary>
    /// Index into currentButtons of the answer highlighted for gamepad input; it is reset to 0 when
    /// a node is built under gamepad input.
    /// </summary>
    int                 selectedGamepadIndex;
    bool                updAnswersList;


    private void Awake()
    {
        anim = GetComponent<Animator>();
        // With ResetAllConditions on, each listed key is deleted from the saved prefs, so
        // conditions on those keys read the default 0 again.
        if(ResetAllConditions)
        {
            foreach(string key in ConditionsToReset)
            {
                FileBasedPrefs.DeleteKey(key);
            }
        }

        if (Camera.main)
        {
            CC = Camera.main.GetComponent<CameraController>();
        }
        Instance = this;
    }

    IEnumerator Start()
    {
        // Polls once per physics step until the local player exists, because StartDialogue and
        // FixedUpdate both read player.
        while (GameManager.Instance.Player_Mine() == null) {yield return new WaitForFixedUpdate();}
        player = GameManager.Instance.Player_Mine().transform;
    }

    private void Update()
    {
        if (show)
        {
            if (currentButtons!=null && currentButtons.Count>0)
            {
                if(SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
                {
                    // Number key n presses the n-th visible button: KeyCode.Alpha1 + 0 is the 1
                    // key, so with three answers the keys 1, 2 and 3 work.
                    for (int numeral = 0; numeral < currentButtons.Count; numeral++)
                    {
                        if (Input.GetKeyDown(KeyCode.Alpha1 + numeral))
                        {
                            currentButtons[numeral].OnPressAnswer();
                        }
                    }
                    
                }
                else if(SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
                {
                    Debug.Log("Gamepad Index: " + selectedGamepadIndex);
                    if(KeyBinding.Instance.playerActions.Confirm.WasPressed)
                    {
                        // Confirm takes priority, so a move pressed in the same frame is ignored.
                        currentButtons[selectedGamepadIndex].OnPressAnswer();
                    }
                    else
                    {
                        if (KeyBinding.Instance.playerActions.UseItem.WasPressed || KeyBinding.Instance.playerActions.PrevSlot.WasPressed)
                        {
                            selectedGamepadIndex--;
                            updAnswersList = true;
                        }
                        else if (KeyBinding.Instance.playerActions.NextRightMenu.WasPressed || KeyBinding.Instance.playerActions.NextSlot.WasPressed)
                        {
                            selectedGamepadIndex++;
                            updAnswersList = true;
                        }
                        if(updAnswersList)
                        {
                            // The highlight is clamped, not wrapped: with three buttons, stepping
                            // back from 0 stays at 0 and stepping forward from 2 stays at 2.
                            if(selectedGamepadIndex < 0)
                            {
                                selectedGamepadIndex = 0;
                            }
                            else if(selectedGamepadIndex > currentButtons.Count-1)
                            {
                                selectedGamepadIndex = currentButtons.Count-1;
                            }
                            for(int numeral = 0; numeral<currentButtons.Count; numeral++)
                            {
                                if(numeral == selectedGamepadIndex)
                                {
                                    currentButtons[numeral].GetComponent<Image>().color = Color.white;
                                }
                                else
                                {
                                    currentButtons[numeral].GetComponent<Image>().color = Color.grey;
                                }
                            }
                            updAnswersList = false;
                        }
                        
                    }
                }

            }
        }
    }

    public void FixedUpdate()
    {
        if (show && target)
        {
            // A sqrMagnitude above 4 means a distance above 2 units, the same radius that
            // StartDialogue searches.
            if ((player.position - target.transform.position).sqrMagnitude > 4)
            {
                CloseDialog();
            }
        }
    }

    public void StartDialogue()
    {
        // Among the colliders within radius 2 that carry an NPC, keeps the one whose transform is
        // nearest by squared distance; 99 is the starting bound for that comparison.
        Collider2D[] hit = Physics2D.OverlapCircleAll((Vector2) player.position, 2);
        
        float minDistance = 99f;
        foreach (var col in hit)
        {
            if (col.GetComponent<NPC>())
            {
                if ((player.position - col.transform.position).sqrMagnitude < minDistance)
                {
                    target = col.GetComponent<NPC>();
                    minDistance = (player.position - col.transform.position).sqrMagnitude;
                }
            }
        }
        // An NPC whose Dialogue string is null cannot be talked to, even if it has nodes.
        if (target == null || target.Dialogue == null) return;
        if (target.Nodes != null && target.Nodes.Length != 0)
        {
            currentNode = null;
            // currentNode is cleared first so the check below can tell whether NextDialogueNode
            // closed the panel instead of showing a node; the start node is chosen by the NPC's
            // dialogueIndex.
            NextDialogueNode(target.Nodes[target.dialogueIndex], target);
            // A first node with no answers ends the dialogue before it opens.
            if (currentNode == null) return;
        }
        show = true;
        anim.SetBool("show", show);
        anim.SetTrigger("changeState");
        if (CC == null)
        {
            CC = Camera.main.GetComponent<CameraController>();
        }
        // Tells the camera a dialogue is open; the controller is looked up here if Awake found no
        // main camera.
        CC.dialogueOffset = show;
    }

    
    public void CloseDialog()
    {
        show = false;
        anim.SetBool("show", show);
        anim.SetTrigger("changeState");
        // CC is unset only when no dialogue has opened yet, so there is no offset to clear.
        if (CC) CC.dialogueOffset = show;
        EventSystem.current.SetSelectedGameObject(null);
    }
    
    /// <summary>
    /// Closes only when the given NPC is the current target and the panel is open, so another NPC
    /// cannot shut a conversation it is not part of.
    /// </summary>
    public void CloseDialog(NPC target)
    {
        if (target == this.target && show)
        {
            CloseDialog();
        }
    }

    public void NextDialogueNode(DialogueNode node, NPC target=null)
    {
        if (target==null) {target = this.target;}
        // An answer whose nextNode is null ends the conversation here, and so does a node with no
        // answers.
        if (node == null || node.answersList.Count == 0) { CloseDialog(); return; }
        currentNode=node;
        NPC_Name.text = SmartLocalization.LanguageManager.Instance.GetTextValue("NPC_" + target.creatureID);
        if (FileBasedPrefs.GetInt("lang", 0) == 1)
        {
            NPC_Text.text = node.dialogueRU;
        }
        else
        {
            NPC_Text.text = node.dialogueEN;
        }

        if (AnswersContainer.childCount>0)
        {
            // Children are destroyed from the last index down. Destroy only takes effect at the
            // end of the frame, so input reads currentButtons afterwards, not the container.
            for(int i = AnswersContainer.childCount-1; i>=0; i--)
            {
                Destroy(AnswersContainer.GetChild(i).gameObject);
            }
        }
        currentButtons.Clear();
        for (int i=0; i< node.answersList.Count; i++)
        {
            // An answer is shown when it has no condition variable, or when the saved int under
            // that variable equals its value. An unset key reads as 0, so a condition with value 0
            // holds until the key is set. If every answer is filtered out, the panel stays open
            // with no buttons.
            if (node.answersList[i].condition.variable == "" || ( node.answersList[i].condition.variable != "" && FileBasedPrefs.GetInt(node.answersList[i].condition.variable,0) == node.answersList[i].condition.value))
            {
                DialogueButton button = Instantiate(AnswerButtonPrefab, AnswersContainer).GetComponent<DialogueButton>();
                button.clickSound = clickSound;
                // The number shown is the answer's position among the visible answers, the key
                // that presses it.
                button.SetNode(node.answersList[i], currentButtons.Count + 1);
                currentButtons.Add(button);
                if(GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD)
                {
                    if(currentButtons.Count == 1)
                    {
                        selectedGamepadIndex = 0;
                        button.GetComponent<Image>().color = Color.white;
                    }
                    else
                    {
                        button.GetComponent<Image>().color = Color.grey;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Buttons for the current node in display order; an index here matches both the number key and
    /// the gamepad highlight.
    /// </summary>
    private List<DialogueButton> currentButtons = new List<DialogueButton>();
}
