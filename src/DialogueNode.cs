/*
 * Defines a dialogue step as a ScriptableObject that XmlSerializer can read and write, holding the
 * line in two languages, its answers and a condition. Load reads a node from StreamingAssets, and
 * Save writes one under the data path.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using UnityEngine.Networking;
using System.Xml;
using System.Xml.Serialization;
[CreateAssetMenu(menuName = "Quests/Dialogues/DialogNode")]
[XmlRoot("DialogueNode")]
[XmlInclude(typeof(DialogueAnswerNode))]
public class DialogueNode : ScriptableObject
{
    [TextArea(5, 12)]
    [XmlElement("RUS")]
    public string dialogueRU;
    [TextArea(5,12)]
    [XmlElement("ENG")]
    public string dialogueEN;
    [XmlArray("answersList")]
    [XmlArrayItem(typeof(DialogueAnswerNode), ElementName = "answerNode")]
    public List<DialogueAnswerNode> answersList;

    public SerializedVarialbe condition;

    const string fullPath = "/DialoguesData/_testDialog2.xml";

    /// <summary>
    /// Spins until the WWW request reports done, then deserializes the downloaded bytes; path is
    /// relative to StreamingAssets/DialoguesData/.
    /// </summary>
    public static DialogueNode Load(string path)
    {
        WWW loadingDialogue = new WWW(Application.streamingAssetsPath + "/DialoguesData/" + path);
        do{}while( !loadingDialogue.isDone );
        XmlSerializer serializer = new XmlSerializer(typeof(DialogueNode));

        MemoryStream loadedFile = new MemoryStream(loadingDialogue.bytes);
        // DTD processing is prohibited and no resolver is set, so the XML cannot pull in external
        // entities or documents.
        XmlReader reader = XmlReader.Create(loadedFile, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
        DialogueNode deserializedNode = serializer.Deserialize(reader) as DialogueNode;
        loadedFile.Close();
        return deserializedNode;
    }

    /// <summary>
    /// path is appended directly to Application.dataPath, so the default writes into
    /// Resources/DialoguesData under it.
    /// </summary>
    public static void Save(DialogueNode node, string path =  "/Resources/DialoguesData/" )
    {
        XmlSerializer serializer = new XmlSerializer(typeof(DialogueNode));

        // The file is named after the English text, with each character a file name cannot hold
        // made '_', so two nodes with the same text overwrite each other.
        string file = Application.dataPath + path + string.Join("_", node.dialogueEN.Split(Path.GetInvalidFileNameChars())) + ".xml";
        FileStream stream = new FileStream(file, FileMode.Create);
        serializer.Serialize(stream, node);
        stream.Close();
        Debug.LogFormat("Saved Successfully ({0})", file);
    }

}

[System.Serializable]
[XmlType("SerializedVarialbe")]
public class SerializedVarialbe {

    /// <summary>
    /// The integer compared against, or stored under, variable; an empty variable means there is no
    /// condition to check or nothing to set.
    /// </summary>
    public int value;
    public string variable="";
}
