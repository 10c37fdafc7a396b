// Stand-in for LapinerTools.uMyGUI's popup manager: popups are the children of the manager's object, found by name.
using UnityEngine;

namespace LapinerTools.uMyGUI
{
    public interface IuMyGUI_TreeBrowser_Node
    {
        void uMyGUI_TreeBrowser_InitNode(object p_data);
    }

    public class uMyGUI_Popup : MonoBehaviour
    {
    }

    public class uMyGUI_PopupManager : MonoBehaviour
    {
        static uMyGUI_PopupManager instance;

        public static uMyGUI_PopupManager Instance => instance != null ? instance : instance = FindObjectOfType<uMyGUI_PopupManager>();

        void Awake()
        {
            instance = this;
        }

        Transform FindPopup(string p_name)
        {
            for (int i = 0; i < transform.childCount; i++)
                if (transform.GetChild(i).name == p_name)
                    return transform.GetChild(i);
            return null;
        }

        /// <summary>
        /// Only an existing child of that name can be shown, and an unknown name gives null. The
        /// library's manager creates popups from its configured prefabs.
        /// </summary>
        public uMyGUI_Popup ShowPopup(string p_name)
        {
            Transform popup = FindPopup(p_name);
            if (popup == null)
                return null;
            popup.gameObject.SetActive(true);
            return popup.GetComponent<uMyGUI_Popup>();
        }

        public bool HidePopup(string p_name)
        {
            Transform popup = FindPopup(p_name);
            if (popup == null || !popup.gameObject.activeSelf)
                return false;
            popup.gameObject.SetActive(false);
            return true;
        }
    }
}
