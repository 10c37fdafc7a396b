/*
 * Advances the run when the stairs are used. It saves prefs and records depth, an achievement and
 * the clear streak, then picks the next scene from the current location. Regular floors go one
 * level deeper until level 5, where outside endless mode the boss floor loads instead. Boss floors
 * unlock the next area and this area's endless mode, and shop, ambush and treasury go back to
 * where the player came from. Afterwards the temporary save flags listed in tso__LIST are reset,
 * unless the player is returning through one of those side locations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UO_Stairs : IUO
{
    public bool DisconnectPhotonOnUse;
    public TempSavingManager TSM;

    public override void OnUse()
    {
        GameManager GM = GameManager.Instance;

        bool clearTempSavedList = true;

        // The temp saving manager's teardown runs before SavePrefs is called.
        if (TSM != null)
            TSM.OnDestroyFunction();

        FileBasedPrefs.DeleteKey("SeedJSON");
        GM.SavePrefs();

        #region levels
        // realDeep is incremented in endless mode or on any level other than 5, but never on shop
        // or ambush visits; for example catacombs at level 3 raises it from 7 to 8.
        if (PlayerPrefs.GetInt("Endless") != 0 || GM.curDungLvl != 5)
        {
            if (GM.location != Locations._shop
                && GM.location != Locations._ambush)
                FileBasedPrefs.SetInt("realDeep", FileBasedPrefs.GetInt("realDeep", 0) + 1);
        }
        #endregion

        FileBasedPrefs.SetInt("FirstAwake", 1);

        #region ach
        // The achievement unlocks only on a regular floor where no Container objects remain in the
        // scene and SteamManager is initialized.
        if (GM.location != Locations._shop 
            && GM.location != Locations._ambush 
                && GM.location != Locations._treasury &&SteamManager.Initialized
                && FindObjectsOfType<Container>().Length == 0)
        {
            SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQEw");
        }
        #endregion
        #region clears
        // clearsList is a streak: it grows by one when the floor was marked clear or no mobs
        // remain, so 2 becomes 3, and leaving any floor with mobs alive resets it to 0.
        if (FileBasedPrefs.GetInt("thisIsClear", 0) == 1 || GM.mobsCount == 0)
            FileBasedPrefs.SetInt("clearsList", FileBasedPrefs.GetInt("clearsList", 0) + 1);
        else FileBasedPrefs.SetInt("clearsList", 0);
        #endregion

        // The tutorial marks itself complete and shows the passive skills UI before the delayed
        // load of the first catacombs floor.
        if (GM.location == Locations.tutorial)
        {
            FileBasedPrefs.SetInt("tutorialComplete", 1);
            PassiveSkillsUI.Instance.ShowUI();
            StartCoroutine(LoadAfterPause("floor_catacombs"));
        }
        else switch (GM.location)
        {
            case Locations.catacombs:
                // At level 5 or deeper outside endless mode, curDeep resets to 1 and the boss
                // floor is unlocked and loaded. Otherwise curDeep becomes curDungLvl + 1, for
                // example 3 to 4, and the same floor scene loads again.
                if (GM.curDungLvl >= 5 && PlayerPrefs.GetInt("Endless") != 1)
                {
                    FileBasedPrefs.SetInt("clearFloors", 0);
                    PlayerPrefs.SetInt("curDeep", 1);

                    if (FileBasedPrefs.GetInt("catacombsBoss", 0) == 0)
                        FileBasedPrefs.SetInt("catacombsBoss", 1);

                    MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.BOSS);

                    Fading.LoadScene("floor_catacombsBoss");
                }
                else
                {
                    PlayerPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                    Fading.LoadScene("floor_catacombs", false, true, true);
                }
                break;
            case Locations.crypt:
                PlayerPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                Fading.LoadScene("floor_crypt", false, true, true);
                break;

            // After a boss, clearFloors resets, dungeon music resumes and the unlock flags are
            // written; each flag is set to 1 only while it is still 0, so existing values are
            // kept.
            case Locations.catacombsBoss:
                FileBasedPrefs.SetInt("clearFloors", 0);
                MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);

                if (FileBasedPrefs.GetInt("prison", 0) == 0)
                    FileBasedPrefs.SetInt("prison", 1);
                if (FileBasedPrefs.GetInt("catacombsEndless", 0) == 0)
                    FileBasedPrefs.SetInt("catacombsEndless", 1);

                Fading.LoadScene("floor_prison", true, true, true);

                break;

            case Locations.prison:
                if (GM.curDungLvl >= 5 && PlayerPrefs.GetInt("Endless") != 1)
                {
                    FileBasedPrefs.SetInt("clearFloors", 0);
                    MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.BOSS);
                    PlayerPrefs.SetInt("curDeep", 1);

                    if (FileBasedPrefs.GetInt("prisonBoss", 0) == 0)
                        FileBasedPrefs.SetInt("prisonBoss", 1);

                    Fading.LoadScene("floor_prisonBoss");
                }
                else
                {
                    PlayerPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                    Fading.LoadScene("floor_prison", false, true, true);
                }
                break;
            case Locations.prisonBoss:
                FileBasedPrefs.SetInt("clearFloors", 0);
                MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);

                // The tomb flag is set only when neither tomb nor tombEndless is set yet.
                if (FileBasedPrefs.GetInt("tomb", 0) == 0 && FileBasedPrefs.GetInt("tombEndless", 0) == 0)
                    FileBasedPrefs.SetInt("tomb", 1);
                if (FileBasedPrefs.GetInt("prisonEndless", 0) == 0)
                    FileBasedPrefs.SetInt("prisonEndless", 1);


                Fading.LoadScene("floor_waterDung", true, true, true);

                break;

            case Locations.tomb:
                PlayerPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                Fading.LoadScene("floor_tomb", false, true, true);
                break;

            case Locations.waterDung:
                if (GM.curDungLvl >= 5 && PlayerPrefs.GetInt("Endless") != 1)
                {
                    FileBasedPrefs.SetInt("clearFloors", 0);
                    PlayerPrefs.SetInt("curDeep", 1);

                    if (FileBasedPrefs.GetInt("waterDungBoss", 0) == 0)
                        FileBasedPrefs.SetInt("waterDungBoss", 1);

                    Fading.LoadScene("floor_waterDungBoss");
                }
                else
                {
                    PlayerPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                    Fading.LoadScene("floor_waterDung", false, true, true);
                }
                break;
            case Locations.waterDungBoss:
                FileBasedPrefs.SetInt("clearFloors", 0);
                MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);

                if (FileBasedPrefs.GetInt("ruins", 0) == 0 && FileBasedPrefs.GetInt("ruinsEndless", 0) == 0)
                    FileBasedPrefs.SetInt("ruins", 1);
                if (FileBasedPrefs.GetInt("waterDungEndless", 0) == 0)
                    FileBasedPrefs.SetInt("waterDungEndless", 1);

                Fading.LoadScene("floor_ruins", false, true, true);

                break;

            case Locations.ruins:
                // Level 5 of the ruins leads to no boss: it switches the run to endless, unlocks
                // altarOfLight and ruinsEndless, and keeps going deeper in the same scene.
                if (GM.curDungLvl >= 5 && PlayerPrefs.GetInt("Endless") != 1)
                {
                    PlayerPrefs.SetInt("curDeep", GM.curDungLvl+1);
                    FileBasedPrefs.SetInt("clearFloors", 0);
                    if (FileBasedPrefs.GetInt("altarOfLight", 0) == 0)
                        FileBasedPrefs.SetInt("altarOfLight", 1);
                    if (FileBasedPrefs.GetInt("ruinsEndless", 0) == 0)
                        FileBasedPrefs.SetInt("ruinsEndless", 1);
                    PlayerPrefs.SetInt("Endless", 1);

                    Fading.LoadScene("floor_ruins", false, true, true);
                }
                else
                {
                    PlayerPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                    Fading.LoadScene("floor_ruins", false, true, true);
                }
                break;

            case Locations._shop:
            case Locations._ambush:
            case Locations._treasury:
                // With prevLocation stored, the player returns there, the key is removed and
                // tso__LIST is kept so that floor keeps its temporary saves; otherwise the floor
                // stored under "loc" loads.
                if (PlayerPrefs.HasKey("prevLocation"))
                {
                    Fading.LoadScene(PlayerPrefs.GetString("prevLocation"), false, true, true);
                    PlayerPrefs.DeleteKey("prevLocation");
                    clearTempSavedList = false;
                }
                else
                {
                    Fading.LoadScene(FileBasedPrefs.GetString("loc"), false, true, true);
                }
                break;
        }

        PlayerPrefs.SetInt("helloFromGates", 0);

        Debug.Log("clearTempSavedList: " + clearTempSavedList + ", tso empty: " + (string.IsNullOrEmpty(PlayerPrefs.GetString("tso__LIST"))));
        // tso__LIST holds ids separated by colons; "a:b" resets tso_a and tso_b to 0, and then the
        // list itself is deleted.
        if (clearTempSavedList && !string.IsNullOrEmpty(PlayerPrefs.GetString("tso__LIST")))
        {
            foreach (var item in PlayerPrefs.GetString("tso__LIST").Split(':'))
            {
                PlayerPrefs.SetInt("tso_" + item, 0);
                Debug.Log("deleted str: " + item);
            }
            PlayerPrefs.DeleteKey("tso__LIST");
        }
    }

    public override bool Condition(Creature t)
    {
        // Offline, or with no GameManager, any creature may use the stairs; in a connected session
        // only a creature owned by the master client can.
        return GameManager.Instance == null || !GameManager.Instance.isConnected || t.photonView.Owner.IsMasterClient;
    }

    IEnumerator LoadAfterPause(string location)
    {
        if (!GameManager.Instance || !GameManager.Instance.isConnected)
            Time.timeScale = 0;

        yield return new WaitForSeconds(0.2f);
        // The use sound is played here, right before the delayed scene load.
        SFXController.Instance.PlaySFX(GetComponent<UsableObject>().SFX_OnUse);
        Fading.LoadScene(location, false, true, true);
        
    }
}
