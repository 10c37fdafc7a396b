/*
 * Stores tutorial IDs, a GameManager field and range flag only.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpTable : MonoBehaviour
{
    public string tutorialID;
    GameManager GM;
    public string[] randomTutorials;
    bool inRange;
}
