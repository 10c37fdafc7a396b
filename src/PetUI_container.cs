/*
 * Keeps one status widget per companion creature under a container. AddCompanion instantiates the
 * prefab and binds it, while OnDie and CheckComp destroy and drop widgets whose creature died or
 * is gone. The list pets holds the widgets, and pets_go holds creature objects already added so
 * they are not added twice. Init is lazy, so whichever of Awake and AddCompanion runs first sets
 * things up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PetUI_container : MonoBehaviour
{
    public GameObject PetUI_prefab;

    public Transform container;

    List<PetUI_stats> pets;

    List<GameObject> pets_go;

    

    private void Awake()
    {
        if(pets == null)
        {
            Init();
        }
    }

    void Init()
    {
        // Destroys any children the container already holds, so only widgets created here remain.
        ClearChilds();
        pets = new List<PetUI_stats>();
        pets_go = new List<GameObject>();
    }

    void ClearChilds()
    {
        if (container.childCount > 0)
        {
            for(int i = container.childCount - 1;i >=0; i--)
            {
                Destroy(container.GetChild(i).gameObject);
            }
        }
    }

    public void OnDie(Creature c)
    {
        if (pets != null && pets.Count > 0)
        {
            // Iterating backwards keeps RemoveAt from skipping the entry after a removed one.
            for (int i = pets.Count - 1; i >=0; i--)
            {
                if (pets[i].creature == c)
                {
                    if (pets[i] != null && pets[i].gameObject)
                    {
                        Destroy(pets[i].gameObject);
                    }
                      
                    pets.RemoveAt(i);
                }
            }
        }
    }

    public void CheckComp()
    {
        if (pets != null && pets.Count > 0)
        {
            for (int i = pets.Count - 1; i >= 0; i--)
            {
                // Destroyed Unity objects compare equal to null, so this also catches widgets or
                // creatures destroyed elsewhere.
                if (pets[i] == null || pets[i].creature == null)
                {
                    if (pets[i] != null && pets[i].gameObject)
                    {
                        Destroy(pets[i].gameObject);
                    }

                    pets.RemoveAt(i);
                }
            }
        }
    }

    public void AddCompanion(Creature c, Sprite icon)
    {
        Debug.Log("Добавляем UI для " + c.creatureID + " [" + c.lvl + "]");

        if (pets == null)
        {
            Init();
        }
        Debug.Log("ADD PET; lvl: " + c.lvl);
        if (c != null)
        {
            // A creature object that was already added returns early, so calling this twice for
            // one companion creates only one widget.
            if(pets_go.Contains(c.gameObject))
            {
                return;
            }

            pets.Add(Instantiate(PetUI_prefab, container).GetComponent<PetUI_stats>());
            pets[pets.Count - 1].SetCreature(c, icon);
            pets_go.Add(c.gameObject);
        }
    }
}
