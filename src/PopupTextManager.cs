/*
 * Each floating text is made from popupTextPrefab under canvas and destroyed after lifeTime
 * seconds. The world-position call projects its point through Camera.main first. The RPC rebuilds
 * a point with z 0 and an opaque colour from plain floats so that Photon can send them.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

// Floating texts (damage, gold, XP...) made from a prefab under the HUD canvas.
public class PopupTextManager : MonoBehaviour
{
    public GameObject popupTextPrefab;
    public Transform canvas;
    public float lifeTime = 1f;

    public void CreatePopupText(Vector3 screenPosition, string text, Color color, float scale = 1)
    {
        GameObject popup = Instantiate(popupTextPrefab, canvas);
        popup.transform.position = screenPosition;
        // Multiplies the prefab's own scale, so a scale of 2 doubles it.
        popup.transform.localScale *= scale;
        Text label = popup.GetComponentInChildren<Text>();
        label.text = text;
        label.color = color;
        Destroy(popup, lifeTime);
    }

    public void CreatePopupText_WorldPosition(Vector3 worldPosition, string text, Color color, float scale = 1)
    {
        CreatePopupText(Camera.main.WorldToScreenPoint(worldPosition), text, color, scale);
    }

    [PunRPC]
    public void CreatePopupRPC(float x, float y, string text, float r, float g, float b)
    {
        CreatePopupText_WorldPosition(new Vector3(x, y, 0f), text, new Color(r, g, b));
    }
}
