/*
 * Stores pet prefabs and sets up, levels and scales each pet's stats. Awake sets the static
 * instance and sizes two tables: base stats per pet, and cached pet objects per character slot.
 * InstantiatePet spawns a pet over the network once per slot and records its base HP, damage and
 * armor. LoadPet derives a level from upgrade points stored under pet-and-slot keys and refunds
 * points above level 50. It then scales the stats from the recorded base values.
 */
using UnityEngine;

public class PetsDB : MonoBehaviour
{
    public GameObject[] AllPets;
    public PetSkills AllSkills;

    private static PetsDB _instance;

    public static PetsDB Instance { get { return _instance; } }

    [SerializeField]
    public GameObject[][] pets;
    public float[][] _defs;

    void Awake()
    {
        // Instance points at whichever PetsDB ran Awake most recently.
        _instance = this;
        _defs = new float[AllPets.Length][];
        for (int i = 0; i < AllPets.Length; i++)
        {
            _defs[i] = new float[3];
        }

        // There are six character slots, indexed by the saved "curChar" value.
        pets = new GameObject[6][];
        for (int i = 0; i < pets.Length; i++)
        {
            pets[i] = new GameObject[AllPets.Length];
        }
    }

    /// <summary>
    /// GetPet indexes AllPets by this enum's value, so the order of AllPets must match it. _MAX is
    /// the pet count used in loops.
    /// </summary>
    public enum Pets
    {
        dog,
        lynx,
        golem,

        _MAX
    }

    public GameObject GetPet(Pets pet)
    {
        return AllPets[(int)pet];
    }

    public GameObject InstantiatePet(Pets pet, bool instantiate)
    {
        // Only the first request per slot and pet spawns an object; later calls return the cached
        // one.
        if (pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet] == null)
        {
            pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet] = Photon.Pun.PhotonNetwork.Instantiate(GetPet(pet).name, transform.position, transform.rotation, 0);
            // Base stats come from the newly spawned pet, before LoadPet applies upgrades. The row
            // is per pet, so it is rewritten whenever any slot spawns that pet.
            _defs[(int)pet][0] = pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet].GetComponent<Mob>().HP_max;
            _defs[(int)pet][1] = pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet].GetComponent<Mob>().attackDamage;
            _defs[(int)pet][2] = pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet].GetComponent<Mob>().Armor;
        }

        return pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet];
    }
    public GameObject LoadPet(Pets pet, bool instance)
    {
        GameObject _go = InstantiatePet(pet, instance);
        Mob mob = _go.GetComponent<Mob>();

        // The level is 1 plus the hp, dmg and def points; for example, 20, 20 and 15 give 56.
        mob.lvl = mob.lvl = 1 + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", 0)
            + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", 0) + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", 0);

        // Above 50, points come from the largest stat, with ties going to hp first and then dmg.
        // The loop runs level − 50 times. Each pass adds the stat's current value to curPoints and
        // then lowers it by 1. With hp 20, dmg 20, def 15 and level 56, it refunds
        // 20+19+18+17+16+15 = 105, leaves hp at 14 and gives a level of 50.
        if(mob.lvl > 50)
        {
            if(FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", 0) >= FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", 0) &&
                FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", 0) >= FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", 0))
            {
                for (int i = mob.lvl; i > 50; i--)
                {
                    FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString(), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString(), 0) + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", 0));
                    FileBasedPrefs.SetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", 0) - 1);
                }
            }
            else if(FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", 0) >= FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", 0) &&
                FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", 0) >= FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", 0))
            {
                for (int i = mob.lvl; i > 50; i--)
                {
                    FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString(), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString(), 0) + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", 0));
                    FileBasedPrefs.SetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", 0) - 1);
                }
            }
            else
            {
                for (int i = mob.lvl; i > 50; i--)
                {
                    FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString(), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString(), 0) + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", 0));
                    FileBasedPrefs.SetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", 0) - 1);
                }
            }

            mob.lvl = 1 + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", 0) + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", 0) + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", 0);
        }
        

        Debug.Log("FileBasedPrefs.GetInt(" + pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp): " + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", 0));
        Debug.Log("FileBasedPrefs.GetInt(" + pet+ FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp): " + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", 0));

        // HP grows 7% of the base per hp point, so base 100 with 10 points gives 170. Damage grows
        // 12% per point, so base 10 with 5 points gives 16. Armor is the truncated base plus 5 per
        // def point.
        mob.HP_max = _defs[(int)pet][0] + _defs[(int)pet][0] * 0.07f * FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", 0);
        mob.attackDamage = _defs[(int)pet][1] + _defs[(int)pet][1] * 0.12f * FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", 0);
        mob.Armor = (int)_defs[(int)pet][2] + 5 * FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", 0);
        return _go;
    }
}
