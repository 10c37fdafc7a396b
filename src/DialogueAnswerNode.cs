/*
 * Holds one selectable dialogue answer: its Russian and English text, the node it leads to, an
 * optional message for a named scene object, and variables that gate it and that it sets.
 */
using UnityEngine;
using System.Xml.Serialization;

[CreateAssetMenu(menuName = "Quests/Dialogues/AnswerNode")]
[XmlType("DialogueAnswerNode")]
public class DialogueAnswerNode : ScriptableObject {
    [TextArea]       public string answerRU;
    [TextArea]       public string answerEN;
    [Space]
    public DialogueNode nextNode;
    public string targetObjectName;
    public string targetObjectEvent;
    [XmlElement("ConditionVariable")]
    public SerializedVarialbe condition;
    [XmlElement("SetVariable")]
    public SerializedVarialbe value;
    [HideInInspector]public MonoBehaviour targetObject {
        get{
            return GameObject.Find(targetObjectName).GetComponent<MonoBehaviour>();
        }
    }
}
