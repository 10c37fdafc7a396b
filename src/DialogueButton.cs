/*
 * Shows one dialogue answer on a UI button and carries out that answer's effects when it is
 * pressed. SetNode must run first, because OnPressAnswer reads the node it stores.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;

public class DialogueButton : MonoBehaviour {

    public Text                 answerText;
    private DialogueAnswerNode         AnswerNode;
    public AudioClip clickSound;

    public void SetNode(DialogueAnswerNode node, int index = -1)
    {
        AnswerNode = node;
        //switch for languadges;
        answerText.text = "";
        if(index!=-1)
        {
            answerText.text = index.ToString() + ". ";
        }
        // Pref "lang" equal to 1 picks the Russian text; 0, which is the default when the pref is
        // unset, or any other value picks English.
        if (FileBasedPrefs.GetInt("lang", 0) == 1)
        {
            answerText.text += AnswerNode.answerRU;
        }
        else
        {
            answerText.text += AnswerNode.answerEN;
        }
    }



    public void OnPressAnswer()
    {
        // The saved variable is written before the next node is built, so that node's answer
        // conditions already see the new value.
        if (AnswerNode.value.variable != "")
        {
            FileBasedPrefs.SetInt(AnswerNode.value.variable, AnswerNode.value.value);
        }
        if (!string.IsNullOrEmpty(AnswerNode.targetObjectName))
        {
            AnswerNode.targetObject.SendMessage(AnswerNode.targetObjectEvent);
        }
        SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);
        FindObjectOfType<DialogueSystem>().NextDialogueNode(AnswerNode.nextNode);
    }
}
