/*
 * Remembers which listed scene objects were removed during a run and hides them again when the
 * scene is reloaded. A removed object gets its PlayerPrefs key "tso_" plus its key set to -1, and
 * any other object gets 0. When a load is flagged, Awake deactivates every object marked -1. It
 * also stores the joined key list as "tso__LIST", which WorldManager.Awake later reads to reset
 * those keys to 0 before deleting the list.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class TempSavingManager : MonoBehaviour
{
    [System.Serializable]
    public struct TempSavingObject
    {
        public string key;
        public GameObject go;
        /// <summary>
        /// When set, a parent IUO component is disabled before the object is deactivated.
        /// </summary>
        public bool useDelayForUO;
    }

    public List<TempSavingObject> objects = new List<TempSavingObject>();
    public void Awake()
    {
        // A load is flagged by either the PlayerPrefs "helloFromGates" flag or the FileBasedPrefs
        // "NeedLoading" flag.
        bool load = PlayerPrefs.GetInt("helloFromGates") == 1 || FileBasedPrefs.GetInt("NeedLoading", 0) == 1;


        if (load)
        {
            var builder = new StringBuilder();
            foreach (var item in objects)
            {
                // Each key is followed by a colon, so keys A and B give "A:B:".
                builder.Append(item.key);
                builder.Append(":");

                Debug.Log(item.key + " : " + PlayerPrefs.GetInt("tso_" + item.key));
                if (PlayerPrefs.GetInt("tso_" + item.key) == -1)
                {
                    if (item.useDelayForUO)
                    {
                        // The bare test works because Unity objects convert to bool, giving false
                        // when no parent IUO is found.
                        if (item.go.GetComponentInParent<IUO>())
                        {
                            item.go.GetComponentInParent<IUO>().DisableIUO();
                        }

                        item.go.SetActive(false);
                    }
                    else
                    {

                        item.go.SetActive(false);
                    }
                }
            }

            PlayerPrefs.SetString("tso__LIST", builder.ToString());
            Debug.Log("SAVED STRING: " + builder.ToString());
        }
        else
        {
            foreach (var item in objects)
            {
                // Without a load, every listed object starts as present.
                PlayerPrefs.SetInt("tso_" + item.key, 0);
            }
        }
    }

    public void OnDestroyFunction()
    {
        foreach (var item in objects)
        {
            // A destroyed or inactive object is marked -1 only while a load is flagged; in every
            // other case the key is written as 0.
            if (item.go == null || item.go.activeInHierarchy == false)
            {

                if (PlayerPrefs.GetInt("helloFromGates") == 1 || FileBasedPrefs.GetInt("NeedLoading", 0) == 1)
                {
                    Debug.Log(item.key + " : -1");
                    PlayerPrefs.SetInt("tso_" + item.key, -1);
                    continue;
                }
            }
            Debug.Log(item.key + " : 0");
            PlayerPrefs.SetInt("tso_" + item.key, 0);

        }


    }



}
