/*
 * Saves and restores a dungeon floor as four JSON files in a data folder under the persistent data
 * path, with one set for generated floors and a parallel static set. SaveFloor and
 * SaveStaticLocation fill the shared fields dung, DO, DO_mob and inv from the scene and player,
 * then write files 1, 2 and 3 and finally 0. LoadFloor must run before LoadObjects: it reads the
 * files back into those fields and rebuilds generated floor tiles. LoadObjects then places the
 * player and restores gear, scene objects, mobs and inventory. The two GetEffects overloads turn
 * item effects and quality into saved data and back.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using Path = System.IO.Path;

/// <summary>
/// Keeps the most recently loaded or saved floor in its fields, so LoadObjects works on whatever
/// LoadFloor or a save method last put there.
/// </summary>
public class DungeonSaving : MonoBehaviour {
    /// <summary>
    /// GM and Gen are looked up with FindObjectOfType the first time a load or save method finds
    /// them unset, and are reused afterwards.
    /// </summary>
    GameManager GM;
    GenerationManager Gen;

    /// <summary>
    /// Header record stored in file index 0: player stats, pose, flags, floor tiles and equipped
    /// slots.
    /// </summary>
    public Dung dung;
    /// <summary>
    /// Inventory entries stored in file index 3; each entry carries a path, a count, effect paths
    /// and a quality.
    /// </summary>
    public List<DungItem> inv;
    /// <summary>
    /// Scene objects and item drops stored in file index 1.
    /// </summary>
    List<DungObject> DO;
    /// <summary>
    /// Creatures, mercenaries included, stored in file index 2.
    /// </summary>
    List<DungMob> DO_mob;

    /// <summary>
    /// Returns true only when all four static files exist, so a partial set counts as no static
    /// save for LoadFloor and RemoveStaticSaves.
    /// </summary>
    public static bool HaveStaticSave() {
        return File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic0.json"))
                &&
               File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic1.json"))
                &&
               File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic2.json"))
               &&
               File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic3.json"));
    }

    /// <summary>
    /// Returns true only when all four regular files exist; a partial set counts as no save.
    /// </summary>
    public static bool HaveSave() {
        return File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data0.json"))
               &&
               File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data1.json"))
               &&
               File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data2.json"))
               &&
               File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data3.json"));
    }

    /// <summary>
    /// Reads only the header of the static save and does not check that the file exists, so
    /// File.ReadAllBytes throws if it is missing; HaveStaticSave can be checked first.
    /// </summary>
    public static Dung GetDungFromFile() {
        string path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic0.json");
        byte[] bytes = File.ReadAllBytes(path);
        string json = System.Text.Encoding.UTF8.GetString(bytes);
        return (Dung)JsonUtility.FromJson(json, typeof(Dung));
    }

    /// <summary>
    /// Fills dung, DO, DO_mob and inv from disk, sets the location, and for generated floors
    /// rebuilds tiles, grid and decorations. If no complete file set is found it logs a warning and
    /// returns before GM, Gen or any field is touched, so the fields keep their previous values.
    /// </summary>
    public void LoadFloor() {
        string path = "";
        string json = "";
        // In a boss arena the static set wins when complete and the regular set is the fallback;
        // outside a boss arena only the regular set is read.
        if(GameManager.Instance.BossArena)
        {
            if(HaveStaticSave())
            {
                // File index 0 holds the Dung header, 1 the objects, 2 the mobs and 3 the
                // inventory; the other branches read in the same order.
                path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic0.json");
                byte[] bytes = File.ReadAllBytes(path);
                json = System.Text.Encoding.UTF8.GetString(bytes);
                dung = (Dung)JsonUtility.FromJson(json, typeof(Dung));

                Debug.Log("LoadFloor starting... " + path);

                path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic1.json");
                bytes = File.ReadAllBytes(path);
                json = System.Text.Encoding.UTF8.GetString(bytes);
                DO = new List<DungObject>(JsonHelper.FromJson<DungObject>(json));

                path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic2.json");
                bytes = File.ReadAllBytes(path);
                json = System.Text.Encoding.UTF8.GetString(bytes);
                DO_mob = new List<DungMob>(JsonHelper.FromJson<DungMob>(json));

                path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic3.json");
                bytes = File.ReadAllBytes(path);
                json = System.Text.Encoding.UTF8.GetString(bytes);
                inv = new List<DungItem>(JsonHelper.FromJson<DungItem>(json));
            }
            else
            {
                if(HaveSave())
                {
                    path = Path.Combine(Application.persistentDataPath + "/data/", "_data0.json");
                    byte[] bytes = File.ReadAllBytes(path);
                    json = System.Text.Encoding.UTF8.GetString(bytes);
                    dung = (Dung)JsonUtility.FromJson(json, typeof(Dung));

                    Debug.Log("LoadFloor starting... " + path);

                    path = Path.Combine(Application.persistentDataPath + "/data/", "_data1.json");
                    bytes = File.ReadAllBytes(path);
                    json = System.Text.Encoding.UTF8.GetString(bytes);
                    DO = new List<DungObject>(JsonHelper.FromJson<DungObject>(json));

                    path = Path.Combine(Application.persistentDataPath + "/data/", "_data2.json");
                    bytes = File.ReadAllBytes(path);
                    json = System.Text.Encoding.UTF8.GetString(bytes);
                    DO_mob = new List<DungMob>(JsonHelper.FromJson<DungMob>(json));

                    path = Path.Combine(Application.persistentDataPath + "/data/", "_data3.json");
                    bytes = File.ReadAllBytes(path);
                    json = System.Text.Encoding.UTF8.GetString(bytes);
                    inv = new List<DungItem>(JsonHelper.FromJson<DungItem>(json));
                }
                else
                {
                    Debug.LogWarning("I DONT SEE SAVES");
                    return;
                }
            }
        }
        else {
            if (HaveSave()) {
                path = Path.Combine(Application.persistentDataPath + "/data/", "_data0.json");
                byte[] bytes = File.ReadAllBytes(path);
                json = System.Text.Encoding.UTF8.GetString(bytes);
                dung = (Dung)JsonUtility.FromJson(json, typeof(Dung));

                Debug.Log("LoadFloor starting... " + path);

                path = Path.Combine(Application.persistentDataPath + "/data/", "_data1.json");
                bytes = File.ReadAllBytes(path);
                json = System.Text.Encoding.UTF8.GetString(bytes);
                DO = new List<DungObject>(JsonHelper.FromJson<DungObject>(json));

                path = Path.Combine(Application.persistentDataPath + "/data/", "_data2.json");
                bytes = File.ReadAllBytes(path);
                json = System.Text.Encoding.UTF8.GetString(bytes);
                DO_mob = new List<DungMob>(JsonHelper.FromJson<DungMob>(json));

                path = Path.Combine(Application.persistentDataPath + "/data/", "_data3.json");
                bytes = File.ReadAllBytes(path);
                json = System.Text.Encoding.UTF8.GetString(bytes);
                inv = new List<DungItem>(JsonHelper.FromJson<DungItem>(json));
            }
            else {
                Debug.LogWarning("I DONT SEE SAVES");
                return;
            }
        }

        // Managers are found only after a save has been read, because the early returns above skip
        // everything below.
        if (!GM)
        {
            GM = FindObjectOfType<GameManager>();
        }

        if (!Gen)
        {
            Gen = FindObjectOfType<GenerationManager>();
        }

        // The saved int is cast back to Locations, so the enum's numbering must stay the same
        // between saving and loading or the wrong location comes back.
        GM.location = (Locations)dung.location;

        // prevLocation is written only when the pref is blank and the save has a non-blank name,
        // so an existing pref is never overwritten here.
        if(string.IsNullOrWhiteSpace(PlayerPrefs.GetString("prevLocation"))&&!string.IsNullOrWhiteSpace(dung.locationName)) {
            PlayerPrefs.SetString("prevLocation", dung.locationName);
        }

        
        // Static saves never fill dung.floor, and their geometry is not rebuilt; only generated
        // floors go through the tile rebuild below.
        if (!dung.staticLocation)
        {
            Gen.mapType = (Constants.MapTypes)dung.locationGen;

            // The Floor takes its size from the saved floorSize, but the grid size comes from
            // Gen.width and Gen.height plus 8; with width 40 and height 30 the grid is 48 by 38,
            // whatever floorSize says.
            Gen.GEN.floor = new Floor(dung.floorSize.x, dung.floorSize.y);
            Gen.GEN.sizeX = (int)Gen.width + 8;
            Gen.GEN.sizeY = (int)Gen.height + 8;

            // Uses the WorldGrid held by GameManager when set and otherwise searches the scene for
            // one.
            if(GameManager.Instance.WG) GameManager.Instance.WG.InitGrid(Gen.GEN.sizeX, Gen.GEN.sizeY);
            else {
                FindObjectOfType<WorldGrid>().InitGrid(Gen.GEN.sizeX, Gen.GEN.sizeY);
            }



            // Only floor tiles were saved, so each saved (x, y) is marked floor and every other
            // tile keeps what new Floor gave it.
            foreach (Vector2Int pos in dung.floor) Gen.GEN.floor.SetTile(pos.x, pos.y, c.TileTypes.floor);

            // NormalizeMap runs once all tiles are set and before the floor and decorations are
            // built from them.
            Gen.GEN.floor.NormalizeMap();

            Gen.GEN.BuildFloor(Gen.GEN.floor, true);
            Gen.GEN.BuildDecorations(true);
        }
    }

    /// <summary>
    /// Uses the fields set by LoadFloor, so it must run after it; with no prior load or save, dung,
    /// DO, DO_mob and inv may be null. It places the player, restores stats and gear on full saves,
    /// replaces scene objects, spawns mobs and refills the inventory.
    /// </summary>
    public void LoadObjects() {

        if (!GM) {
            GM = FindObjectOfType<GameManager>();
        }

        // If no player is registered yet, the Character of the scene's PlayerController is added
        // before any player field is read.
        if (!GM.Player_Mine())
        {
            GM.Player_Add(FindObjectOfType<PlayerController>().GetComponent<Character>());
        }
        Debug.Log("LoadObjects starting...");

        // Position and rotation are restored on every save, full or not.
        GM.Player_Mine().transform.position = dung.position;
        GM.Player_Mine().transform.rotation = dung.rotation;
        // Stats, equipment and artifacts come back only from full saves; partial saves keep the
        // player's current values.
        if (dung.fullSaving) {
            // FullHP is cleared before HP_cur is assigned; mobs below follow the same order.
            GM.Player_Mine().FullHP = false;
            GM.Player_Mine().checkPet = dung.petAlive;
            GM.Player_Mine().HP_cur = dung.hp_cur;
            GM.Player_Mine().ST_cur = dung.mp_cur;
            GM.Player_Mine().xp_cur = dung.xp_cur;
            GM.Player_Mine().inv_mod = dung.inv_mod;
            ((PlayerController)GM.Player_Mine().ctrl).ClearedFloorsSet(dung.deep);
            ((PlayerController)GM.Player_Mine().ctrl).AddScore(dung.score * 10);
            GM.Player_Mine().killedMobs = dung.killedMobs;

            string path;
            // An empty path marks an empty slot. The item is loaded by its full path, then by its
            // last segment when that fails: "A/B/Helmet" falls back to "Helmet". Copy is applied
            // to the loaded asset in both cases.
            if (!string.IsNullOrEmpty(dung.head.path)) {
                path = dung.head.path;
                SO_ItemHead item = Resources.Load<SO_ItemHead>(path);
                if(item == null ) {
                    string[] spath = path.Split('/');
                    item = SO_ItemHead.Copy(Resources.Load<SO_ItemHead>(spath[spath.Length-1]));
                }
                else item = SO_ItemHead.Copy(Resources.Load<SO_ItemHead>(path));

                // Quality and effects are reapplied before EquipItem, so the item is already
                // upgraded when equipped.
                GetEffects(item, dung.head);
                GM.Inventory.EquipItem(item);

            }

            if (!string.IsNullOrEmpty(dung.body.path)) {
                path = dung.body.path;
                SO_ItemBody item = Resources.Load<SO_ItemBody>(path);
                if(item == null ) {
                    string[] spath = path.Split('/');
                    item = SO_ItemBody.Copy(Resources.Load<SO_ItemBody>(spath[spath.Length-1]));
                }
                else item = SO_ItemBody.Copy(Resources.Load<SO_ItemBody>(path));
                GetEffects(item, dung.body);
                GM.Inventory.EquipItem(item);
            }
            
            if (!string.IsNullOrEmpty(dung.weapon.path)) {
                path = dung.weapon.path;
                SO_ItemWeapon item = Resources.Load<SO_ItemWeapon>(path);
                if(item == null ) {
                    string[] spath = path.Split('/');
                    item = SO_ItemWeapon.Copy(Resources.Load<SO_ItemWeapon>(spath[spath.Length-1]));
                }
                else item = SO_ItemWeapon.Copy(Resources.Load<SO_ItemWeapon>(path));
                GetEffects(item, dung.weapon);
                GM.Inventory.EquipItem(item);
            }

            if (!string.IsNullOrEmpty(dung.shieldWeapon.path)) {
                path = dung.shieldWeapon.path;
                SO_ItemWeapon item = Resources.Load<SO_ItemWeapon>(path);
                if(item == null ) {
                    string[] spath = path.Split('/');
                    item = SO_ItemWeapon.Copy(Resources.Load<SO_ItemWeapon>(spath[spath.Length-1]));
                }
                else item = SO_ItemWeapon.Copy(Resources.Load<SO_ItemWeapon>(path));
                GetEffects(item, dung.shieldWeapon);
                GM.Inventory.EquipItem(item);
            }

            if (!string.IsNullOrEmpty(dung.shield.path)) {
                path = dung.shield.path;
                SO_ItemShield item = Resources.Load<SO_ItemShield>(path);
                if(item == null ) {
                    string[] spath = path.Split('/');
                    item = SO_ItemShield.Copy(Resources.Load<SO_ItemShield>(spath[spath.Length-1]));
                }
                else item = SO_ItemShield.Copy(Resources.Load<SO_ItemShield>(path));
                GetEffects(item, dung.shield);
                GM.Inventory.EquipItem(item);
            }

            // Artifacts are saved with only a path and count, so no quality or effects are
            // restored; each is put in its slot and passed to EquipArtifact.
            if (!string.IsNullOrEmpty(dung.art1.path)) {
                path = dung.art1.path;
                SO_ItemTrash item = Resources.Load<SO_ItemTrash>(path);
                if(item == null ) {
                    string[] spath = path.Split('/');
                    item = SO_ItemTrash.Copy(Resources.Load<SO_ItemTrash>(spath[spath.Length-1]));
                }
                else item = SO_ItemTrash.Copy(Resources.Load<SO_ItemTrash>(path));
                GM.Player_Mine().Art1 = item;
                GM.Player_Mine().EquipArtifact(item);
            }

            if (!string.IsNullOrEmpty(dung.art2.path)) {
                path = dung.art2.path;
                SO_ItemTrash item = Resources.Load<SO_ItemTrash>(path);
                if(item == null ) {
                    string[] spath = path.Split('/');
                    item = SO_ItemTrash.Copy(Resources.Load<SO_ItemTrash>(spath[spath.Length-1]));
                }
                else item = SO_ItemTrash.Copy(Resources.Load<SO_ItemTrash>(path));
                GM.Player_Mine().Art2 = item;
                GM.Player_Mine().EquipArtifact(item);
            }

            if (!string.IsNullOrEmpty(dung.art3.path)) {
                path = dung.art3.path;
                SO_ItemTrash item = Resources.Load<SO_ItemTrash>(path);
                if(item == null ) {
                    string[] spath = path.Split('/');
                    item = SO_ItemTrash.Copy(Resources.Load<SO_ItemTrash>(spath[spath.Length-1]));
                }
                else item = SO_ItemTrash.Copy(Resources.Load<SO_ItemTrash>(path));
                GM.Player_Mine().Art3 = item;
                GM.Player_Mine().EquipArtifact(item);
            }
        }
        else GM.Player_Mine().checkPet = false;



        // On generated floors every SavingObject without a MercenaryController is destroyed before
        // the saved objects are spawned, so the saved list replaces them. Static locations keep
        // their scene objects and the saved ones are added.
        if (!dung.staticLocation) {
            foreach(SavingObject obj in FindObjectsOfType<SavingObject>()) {
                if(!obj.GetComponent<MercenaryController>())Destroy(obj.gameObject);
            }
        }




        foreach (DungObject obj in DO) {
            // Each entry has its own try, so a bad entry (for example a path that loads nothing)
            // is logged and skipped while the rest still load.
            try {


                // The drop is instantiated from the item's CreateDrop result, its sprite is set to
                // the item icon, and equip items get their saved quality and effects from
                // dropItem; wasLoaded marks every drop restored here.
                if (obj.drop) {
                GameObject drop = Instantiate(ResourcesLoad_Item(obj.path).CreateDrop(), obj.position, obj.rotation);
                    drop.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesLoad_Item(obj.path).Icon;
                    if (drop.GetComponent<ItemDrop>().item is SO_ItemEquip) {
                        GetEffects((SO_ItemEquip)drop.GetComponent<ItemDrop>().item, obj.dropItem);
                    }
                    drop.GetComponent<ItemDrop>().wasLoaded = true;
                }
                else {
                    // Any entry with activeAltar false takes this branch, but only objects with a
                    // UO_Altar get DisableIUO; others are just instantiated.
                    if (!obj.activeAltar) {
                        GameObject usedAltar = Instantiate(ResourcesLoad(obj.path), obj.position, obj.rotation);
                        if (usedAltar.GetComponent<UO_Altar>()) {
                            usedAltar.GetComponent<UO_Altar>().DisableIUO();
                        }
                    }
                    else {
                        GameObject spawned = Instantiate(ResourcesLoad(obj.path), obj.position, obj.rotation);
                        if (spawned.GetComponent<ItemDrop>()) {
                            spawned.GetComponent<ItemDrop>().wasLoaded = true;
                        }
                    }

                }
            }
            catch(System.Exception ex) {
                Debug.Log("ERROR: loading of drop - " + ex);
            }
        }


        if (GameManager.Instance) {
            // The portal button and the direction arrow are restored only when an object tagged
            // Stairs is found.
            GenerationManager.Instance.GEN.stairsOnThisFloor = GameObject.FindGameObjectWithTag("Stairs");
            // The cleared flag and heal button are restored whether or not stairs exist.
            GameManager.Instance.floorWasCleared = dung.wasCleared;
            GameManager.Instance.HealButton.SetActive(dung.healingAvailable);
            if (GenerationManager.Instance.GEN.stairsOnThisFloor) {
                GameManager.Instance.PortalButton.SetActive(dung.teleportAvailable);
                if (dung.wasCleared) {
                    GameManager.Instance.CreateDirArrow();
                }
            }
        }


        //MERCS & MOBS
        Debug.Log("Пытаюсь загрузить существ...");
        // Non-mercenary mobs are spawned from every save, but mercenaries only from full saves;
        // each entry has its own try, so one failure does not stop the rest.
        foreach (DungMob obj in DO_mob) {
            try {
                if (dung.fullSaving || !obj.mercenary) {
                    GameObject creature = Instantiate(ResourcesLoad(obj.path));
                    creature.transform.position = obj.position;
                    creature.transform.rotation = obj.rotation;
                    // Level and FullHP are assigned before Init, and the saved HP is applied only
                    // after Init has run.
                    creature.GetComponent<Creature>().lvl = obj.lvl;
                    creature.GetComponent<Creature>().FullHP = false;
                    creature.GetComponent<Creature>().Init();
                    creature.GetComponent<Creature>().SetHP_afterLoad(obj.hp_cur);

                    // Mercenaries go through SetAsMercenary and are not registered with GM; every
                    // other creature is registered through GM.AddMob.
                    if (obj.mercenary) {
                        MercenaryController.SetAsMercenary(creature.GetComponent<Creature>());
                    }
                    else {
                        GM.AddMob(creature.GetComponent<AIController>(), true);
                    }
                }
            }
            catch(System.Exception ex) {
                Debug.Log("ERROR: loading of mobs - " + ex);
            }
        }



        // !для мобов
        if(dung.maxMobs>0)GameManager.Instance.mobsCount = dung.maxMobs;

        // maxMobs replaces mobsCount only when it is above zero. If the resulting count is 0, the
        // player is healed to full: HP 12 of 50 becomes 50.
        if (GM.mobsCount == 0 && GM.Player_Mine().HP_cur < GM.Player_Mine().HP_max) {
            GM.Player_Mine().HP_cur = GM.Player_Mine().HP_max;
        }


        // The inventory is rebuilt only on full saves; entries whose path loads nothing are
        // skipped without a log.
        if (dung.fullSaving) {
            foreach (DungItem item in inv) {
                if(ResourcesLoad_Item(item.path))
                    for (int i = item.count; i >= 1; --i) {
                        // Each unit is a separate copy with its own effects, so an entry with
                        // count 3 adds three items; a count of 0 or less adds none.
                        SO_Item copy = ItemDrop.ItemCopy(ResourcesLoad_Item(item.path));
                        if (copy is SO_ItemEquip) {
                            GetEffects((SO_ItemEquip)copy, item);
                        }
                        GM.Player_Mine().AddItem(copy);
                    }
            }
        }



        Debug.Log("LoadObjects finished");
    }

    /// <summary>
    /// Loads a prefab by its full Resources path, then by the last path segment: "Prefabs/Mobs/Rat"
    /// falls back to "Rat". A path without '/' is simply tried twice, and null comes back when both
    /// fail.
    /// </summary>
    public GameObject ResourcesLoad(string path) {
        GameObject obj = Resources.Load<GameObject>(path);
        if (obj == null) {
            string[] spath = path.Split('/');
            obj = Resources.Load<GameObject>(spath[spath.Length - 1]);
        }
        return obj;
    }

    /// <summary>
    /// Same two-step lookup as ResourcesLoad, for item assets.
    /// </summary>
    public SO_Item ResourcesLoad_Item(string path) {
        SO_Item obj = Resources.Load<SO_Item>(path);
        if (obj == null) {
            string[] spath = path.Split('/');
            obj = Resources.Load<SO_Item>(spath[spath.Length - 1]);
        }
        return obj;
    }

    /// <summary>
    /// Captures the current scene as a static-location save in the four static files. It always
    /// saves fully and never records floor tiles, since LoadFloor does not rebuild static
    /// locations.
    /// </summary>
    public void SaveStaticLocation() {
        if (!GM) {
            GM = FindObjectOfType<GameManager>();
        }

        if (!Gen) {
            Gen = FindObjectOfType<GenerationManager>();
        }

        if (!GM.Player_Mine()) {
            GM.Player_Add(FindObjectOfType<PlayerController>().GetComponent<Character>());
        }

        // Only this method records the active scene name under the "loc" key in FileBasedPrefs.
        FileBasedPrefs.SetString("loc", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        dung = new Dung();

        dung.location = (int)GM.location;
        dung.locationGen = (int)Gen.mapType;
        // The location name comes from the prevLocation pref, while SaveFloor uses the Locations
        // enum name.
        dung.locationName = PlayerPrefs.GetString("prevLocation");
        dung.hp_cur = (int)GM.Player_Mine().HP_cur;
        // HP is truncated to int and a result of 0 is stored as 1: HP 0.4 becomes 0 and is then
        // saved as 1.
        if (dung.hp_cur == 0) {
            dung.hp_cur = 1;
        }
        dung.mp_cur = (int)GM.Player_Mine().ST_cur;
        dung.xp_cur = (int)GM.Player_Mine().xp_cur;
        dung.position = GM.Player_Mine().transform.position;
        dung.rotation = GM.Player_Mine().transform.rotation;
        dung.inv_mod = GM.Player_Mine().inv_mod;
        dung.petAlive = ((PlayerController)GM.Player_Mine().ctrl).HasOwnPet();
        // Static saves are always full, so LoadObjects restores stats, gear and inventory from
        // them.
        dung.fullSaving = true;
        dung.staticLocation = true;

        // Without a GameManager instance these flags and maxMobs keep the defaults of a new Dung.
        if (GameManager.Instance) {
            dung.wasCleared = GameManager.Instance.floorWasCleared;
            dung.healingAvailable = GameManager.Instance.HealButton.activeInHierarchy;
            dung.teleportAvailable = GameManager.Instance.PortalButton.activeInHierarchy;
            dung.maxMobs = GameManager.Instance.mobsCount;
        }



        dung.deep = ((PlayerController)GM.Player_Mine().ctrl).GetClearedFloorsCount();
        dung.score = ((PlayerController)GM.Player_Mine().ctrl).GetScore();
        dung.killedMobs = GM.Player_Mine().killedMobs;

        inv = new List<DungItem>();

        SavingObject[] objs = FindObjectsOfType<SavingObject>();

        DO = new List<DungObject>();
        DO.Clear();

        DO_mob = new List<DungMob>();
        DO_mob.Clear();

        // Only objects flagged active and active in the hierarchy are saved. Creature is checked
        // first, so an object that also has an ItemDrop is saved as a mob; drops without an item
        // fall through to the altar and plain-object cases.
        foreach (SavingObject obj in objs) {
            if (obj.active && obj.gameObject.activeInHierarchy) {
                if (obj.GetComponent<Creature>()) {//Для мобов
                    // The MercenaryController component is passed so the entry can record whether
                    // the creature is a mercenary.
                    DO_mob.Add(new DungMob(obj.transform, obj.path, obj.GetComponent<Creature>().lvl, obj.GetComponent<Creature>().HP_cur, obj.GetComponent<MercenaryController>()));
                }
                else if (obj.GetComponent<ItemDrop>() && obj.GetComponent<ItemDrop>().item) {
                    //Для дропа
                    DO.Add(new DungObject(obj.transform,
                               new DungItem(
                                   obj.GetComponent<ItemDrop>().item.savingObjectPath,
                                   (obj.GetComponent<ItemDrop>().item is SO_ItemUsable) ? ((SO_ItemUsable)obj.GetComponent<ItemDrop>().item).count : 1,
                                   GetEffects(obj.GetComponent<ItemDrop>().item),
                                   (obj.GetComponent<ItemDrop>().item is SO_ItemEquip) ? (int)((SO_ItemEquip)obj.GetComponent<ItemDrop>().item).Quality : 0
                                   ), true));
                }
                else if (obj.GetComponent<UO_Altar>()) {
                    //Для алтарей
                    DO.Add(new DungObject(obj.transform, obj.path) { activeAltar = !obj.GetComponent<UO_Altar>().used });
                }
                else {
                    //Для прочих объектов
                    DO.Add(new DungObject(obj.transform, obj.path));
                }
            }
        }

        // Null inventory items and items without a savingObjectPath are left out of the save.
        foreach (SO_Item item in GM.Player_Mine().inventory) {
            if (item != null && !string.IsNullOrEmpty(item.savingObjectPath)) {
                inv.Add(new DungItem(item.savingObjectPath,
                    (item is SO_ItemUsable) ? ((SO_ItemUsable)item).count : 1,
                    GetEffects(item),
                    (item is SO_ItemEquip) ? (int)((SO_ItemEquip)item).Quality : 0
                    ));
            }
        }
        // Empty equipment slots are saved as null. Equipment keeps effects and quality, while
        // artifacts keep only path and count.
        dung.head = (GM.Player_Mine().Head != null) ? new DungItem(GM.Player_Mine().Head.savingObjectPath, 1, GetEffects(GM.Player_Mine().Head), (int)GM.Player_Mine().Head.Quality) : null;
        dung.body = (GM.Player_Mine().Body != null) ? new DungItem(GM.Player_Mine().Body.savingObjectPath, 1, GetEffects(GM.Player_Mine().Body), (int)GM.Player_Mine().Body.Quality) : null;
        dung.weapon = (GM.Player_Mine().Weapon != null) ? new DungItem(GM.Player_Mine().Weapon.savingObjectPath, 1, GetEffects(GM.Player_Mine().Weapon), (int)GM.Player_Mine().Weapon.Quality) : null;
        dung.shieldWeapon = (GM.Player_Mine().ShieldWeapon != null) ? new DungItem(GM.Player_Mine().ShieldWeapon.savingObjectPath, 1, GetEffects(GM.Player_Mine().ShieldWeapon), (int)GM.Player_Mine().ShieldWeapon.Quality) : null;
        dung.shield = (GM.Player_Mine().Shield != null) ? new DungItem(GM.Player_Mine().Shield.savingObjectPath, 1, GetEffects(GM.Player_Mine().Shield), (int)GM.Player_Mine().Shield.Quality) : null;
        dung.art1 = (GM.Player_Mine().Art1 != null) ? new DungItem(GM.Player_Mine().Art1.savingObjectPath, 1) : null;
        dung.art2 = (GM.Player_Mine().Art2 != null) ? new DungItem(GM.Player_Mine().Art2.savingObjectPath, 1) : null;
        dung.art3 = (GM.Player_Mine().Art3 != null) ? new DungItem(GM.Player_Mine().Art3.savingObjectPath, 1) : null;

        // The header is written last, after objects, mobs and inventory.
        string objectsJson = JsonHelper.ToJson(DO.ToArray());
        string invJson = JsonHelper.ToJson(inv.ToArray());
        string mobsJson = JsonHelper.ToJson(DO_mob.ToArray());
        string dungJson = JsonUtility.ToJson(dung);
        string path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic1.json");
        // The data folder is created on the first save if it does not exist yet.
        if (!Directory.Exists(Application.persistentDataPath + "/data/")) {
            Directory.CreateDirectory(Application.persistentDataPath + "/data/");
        }
        File.WriteAllBytes(path, System.Text.Encoding.UTF8.GetBytes(objectsJson));
        path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic2.json");
        File.WriteAllBytes(path, System.Text.Encoding.UTF8.GetBytes(mobsJson));
        path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic3.json");
        File.WriteAllBytes(path, System.Text.Encoding.UTF8.GetBytes(invJson));
        path = Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic0.json");
        File.WriteAllBytes(path, System.Text.Encoding.UTF8.GetBytes(dungJson));
        Debug.Log("Path: " + path);
        

    }

    /// <summary>
    /// Captures a generated floor into the four regular files: player state, floor tiles, scene
    /// objects, mobs and inventory. When fullSaving is false the flag is stored, and LoadObjects
    /// later restores only the player's pose, world objects and non-mercenary mobs.
    /// </summary>
    public void SaveFloor(bool fullSaving) {
        if (!GM) {
            GM = FindObjectOfType<GameManager>();
        }

        if (!Gen) {
            Gen = FindObjectOfType<GenerationManager>();
        }

        if (!GM.Player_Mine()) {
            GM.Player_Add(FindObjectOfType<PlayerController>().GetComponent<Character>());
        }

        dung = new Dung();

        dung.location = (int)GM.location;
        dung.locationGen = (int)Gen.mapType;
        // The enum name becomes the location name, and the scene name is stored as well.
        dung.locationName = GM.location.ToString();
        dung.sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        dung.hp_cur = (int)GM.Player_Mine().HP_cur;
        if (dung.hp_cur == 0) {
            dung.hp_cur = 1;
        }
        dung.mp_cur = (int)GM.Player_Mine().ST_cur;
        dung.xp_cur = (int)GM.Player_Mine().xp_cur;
        dung.position = GM.Player_Mine().transform.position;
        dung.rotation = GM.Player_Mine().transform.rotation;
        dung.inv_mod = GM.Player_Mine().inv_mod;
        dung.petAlive = ((PlayerController)GM.Player_Mine().ctrl).HasOwnPet();
        dung.fullSaving = fullSaving;
        dung.staticLocation = false;

        if (GameManager.Instance) {
            dung.wasCleared = GameManager.Instance.floorWasCleared;
            dung.healingAvailable = GameManager.Instance.HealButton.activeInHierarchy;
            dung.teleportAvailable = GameManager.Instance.PortalButton.activeInHierarchy;
            dung.maxMobs = GameManager.Instance.mobsCount;
        }


        dung.deep = ((PlayerController)GM.Player_Mine().ctrl).GetClearedFloorsCount();
        dung.score = ((PlayerController)GM.Player_Mine().ctrl).GetScore();
        dung.killedMobs = GM.Player_Mine().killedMobs;

        // Tiles are scanned column by column, x outer and y inner, keeping only floor tiles: on a
        // 2 by 2 map where (0,1) and (1,0) are floor, the list is [(0,1),(1,0)].
        if (Gen) {
            dung.floor = new List<Vector2Int>();
            dung.floorSize.x = Gen.GEN.floor.GetWidth();
            dung.floorSize.y = Gen.GEN.floor.GetHeight();

            for (int i = 0; i < dung.floorSize.x; i++) {
                for (int j = 0; j < dung.floorSize.y; j++) {
                    if (Gen.GEN.floor.GetTile(i, j) == c.TileTypes.floor)
                        dung.floor.Add(new Vector2Int(i, j));
                }
            }
        }

        inv = new List<DungItem>();

        SavingObject[] objs = FindObjectsOfType<SavingObject>();

        DO = new List<DungObject>();
        DO.Clear();

        DO_mob = new List<DungMob>();
        DO_mob.Clear();

        // Objects are classified exactly as in SaveStaticLocation: creatures, then drops with an
        // item, then altars, then everything else.
        foreach (SavingObject obj in objs) {
            if (obj.active && obj.gameObject.activeInHierarchy) {
                if (obj.GetComponent<Creature>()) {//Для мобов
                    DO_mob.Add(new DungMob(obj.transform, obj.path, obj.GetComponent<Creature>().lvl, obj.GetComponent<Creature>().HP_cur, obj.GetComponent<MercenaryController>()));
                }
                else if (obj.GetComponent<ItemDrop>() && obj.GetComponent<ItemDrop>().item) {
                    //Для дропа
                    DO.Add(new DungObject(obj.transform,
                               new DungItem(
                                   obj.GetComponent<ItemDrop>().item.savingObjectPath,
                                   (obj.GetComponent<ItemDrop>().item is SO_ItemUsable) ? ((SO_ItemUsable)obj.GetComponent<ItemDrop>().item).count : 1,
                                   GetEffects(obj.GetComponent<ItemDrop>().item),
                                   (obj.GetComponent<ItemDrop>().item is SO_ItemEquip) ? (int)((SO_ItemEquip)obj.GetComponent<ItemDrop>().item).Quality : 0
                                   ), true));
                }
                else if (obj.GetComponent<UO_Altar>()) {
                    //Для алтарей
                    DO.Add(new DungObject(obj.transform, obj.path) { activeAltar = !obj.GetComponent<UO_Altar>().used });
                }
                else {
                    //Для прочих объектов
                    DO.Add(new DungObject(obj.transform, obj.path));
                }
            }
        }

        // As in SaveStaticLocation, null items and items without a savingObjectPath are skipped.
        foreach (SO_Item item in GM.Player_Mine().inventory) {
            if (item != null && !string.IsNullOrEmpty(item.savingObjectPath)) {
                inv.Add(new DungItem(item.savingObjectPath,
                    (item is SO_ItemUsable) ? ((SO_ItemUsable)item).count : 1,
                    GetEffects(item),
                    (item is SO_ItemEquip) ? (int)((SO_ItemEquip)item).Quality : 0
                    ));
            }
        }
        dung.head = (GM.Player_Mine().Head != null) ? new DungItem(GM.Player_Mine().Head.savingObjectPath, 1, GetEffects(GM.Player_Mine().Head), (int)GM.Player_Mine().Head.Quality) : null;
        dung.body = (GM.Player_Mine().Body != null) ? new DungItem(GM.Player_Mine().Body.savingObjectPath, 1, GetEffects(GM.Player_Mine().Body), (int)GM.Player_Mine().Body.Quality) : null;
        dung.weapon = (GM.Player_Mine().Weapon != null) ? new DungItem(GM.Player_Mine().Weapon.savingObjectPath, 1, GetEffects(GM.Player_Mine().Weapon), (int)GM.Player_Mine().Weapon.Quality) : null;
        dung.shieldWeapon = (GM.Player_Mine().ShieldWeapon != null) ? new DungItem(GM.Player_Mine().ShieldWeapon.savingObjectPath, 1, GetEffects(GM.Player_Mine().ShieldWeapon), (int)GM.Player_Mine().ShieldWeapon.Quality) : null;
        dung.shield = (GM.Player_Mine().Shield != null) ? new DungItem(GM.Player_Mine().Shield.savingObjectPath, 1, GetEffects(GM.Player_Mine().Shield), (int)GM.Player_Mine().Shield.Quality) : null;
        dung.art1 = (GM.Player_Mine().Art1 != null) ? new DungItem(GM.Player_Mine().Art1.savingObjectPath, 1) : null;
        dung.art2 = (GM.Player_Mine().Art2 != null) ? new DungItem(GM.Player_Mine().Art2.savingObjectPath, 1) : null;
        dung.art3 = (GM.Player_Mine().Art3 != null) ? new DungItem(GM.Player_Mine().Art3.savingObjectPath, 1) : null;

        string objectsJson = JsonHelper.ToJson(DO.ToArray());
        string invJson = JsonHelper.ToJson(inv.ToArray());
        string mobsJson = JsonHelper.ToJson(DO_mob.ToArray());
        string dungJson = JsonUtility.ToJson(dung);
        // Same write order as the static save, objects, mobs, inventory, then the header, but into
        // the regular file names.
        string path = Path.Combine(Application.persistentDataPath + "/data/", "_data1.json");
        if(!Directory.Exists(Application.persistentDataPath + "/data/")) {
            Directory.CreateDirectory(Application.persistentDataPath + "/data/");
        }
        File.WriteAllBytes(path, System.Text.Encoding.UTF8.GetBytes(objectsJson));
        path = Path.Combine(Application.persistentDataPath + "/data/", "_data2.json");
        File.WriteAllBytes(path, System.Text.Encoding.UTF8.GetBytes(mobsJson));
        path = Path.Combine(Application.persistentDataPath + "/data/", "_data3.json");
        File.WriteAllBytes(path, System.Text.Encoding.UTF8.GetBytes(invJson));
        path = Path.Combine(Application.persistentDataPath + "/data/", "_data0.json");
        File.WriteAllBytes(path, System.Text.Encoding.UTF8.GetBytes(dungJson));
        Debug.Log("Path: " + path);

    }

    /// <summary>
    /// Deletes only when all four regular files exist; if any is missing, none are deleted.
    /// </summary>
    public static void RemoveSaves() {
        if (HaveSave()) {
            File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_data0.json"));
            File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_data1.json"));
            File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_data2.json"));
            File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_data3.json"));
        }
    }

    /// <summary>
    /// Same rule as RemoveSaves, applied to the static files.
    /// </summary>
    public static void RemoveStaticSaves() {
        if (HaveStaticSave()) {
            File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic0.json"));
            File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic1.json"));
            File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic2.json"));
            File.Delete(Path.Combine(Application.persistentDataPath + "/data/", "_dataStatic3.json"));
        }
    }

    /// <summary>
    /// Collects the resource paths of an item's effects for saving, in list order.
    /// </summary>
    public string[] GetEffects(SO_Item item) {
        List<string> effects = new List<string>();

        try {
            // Only the first matching type is read: weapon, then body, head or shield. Any other
            // item, or an empty or null list, yields an empty array.
            if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).effects != null && ((SO_ItemWeapon)item).effects.Count>0)
            {
                foreach (ItemEffectWeapon effect in ((SO_ItemWeapon)item).effects) {
                    effects.Add(effect.path);
                }
            }
            else if (item is SO_ItemBody && ((SO_ItemBody)item).effects != null && ((SO_ItemBody)item).effects.Count > 0)
            {
                foreach (ItemEffectArmor effect in ((SO_ItemBody)item).effects) {
                    effects.Add(effect.path);
                }
            }
            else if (item is SO_ItemHead && ((SO_ItemHead)item).effects != null && ((SO_ItemHead)item).effects.Count > 0)
            {
                foreach (ItemEffectArmor effect in ((SO_ItemHead)item).effects) {
                    effects.Add(effect.path);
                }
            }
            else if(item is SO_ItemShield && ((SO_ItemShield)item).effects != null && ((SO_ItemShield)item).effects.Count > 0)
            {
                foreach (ItemEffectArmor effect in ((SO_ItemShield)item).effects) {
                    effects.Add(effect.path);
                }
            }
        }
        catch(Exception ex) {
            // An exception is logged and the paths gathered so far are still returned.
            Debug.LogError(ex);
        }
        return effects.ToArray();
    }

    /// <summary>
    /// Restores a loaded equip item from its saved entry: the saved quality first, then each saved
    /// effect appended to the item's effect list.
    /// </summary>
    public void GetEffects(SO_ItemEquip item, DungItem d_item) {
        // Random quality is turned off and the saved int is cast back to Qualities; entries saved
        // with 0 get the Qualities value 0.
        item.useRandomQuality = false;
        item.ChangeQuality((Qualities)d_item.quality, false);

        try {
            // With no saved effects only the quality changes, and equip types other than weapon,
            // body, head and shield also get only the quality.
            if (d_item.effects != null && d_item.effects.Length != 0) {
                if (item is SO_ItemWeapon) {
                    foreach (string s in d_item.effects) {
                        // Each effect is loaded by its full path, then by its last segment; the
                        // segments are logged one by one when the first load fails.
                        ItemEffectWeapon effect = Resources.Load<ItemEffectWeapon>(s);
                        if (effect == null) {
                            string[] segments = s.Split('/');
                            for (int i = 0; i < segments.Length; ++i) {
                                Debug.Log(s + " " + i + " : " + segments[i]);
                            }
                            effect = Resources.Load<ItemEffectWeapon>(segments[segments.Length - 1]);
                        }
                        ((SO_ItemWeapon)item).effects.Add(effect);
                    }
                }
                else if (item is SO_ItemBody) {
                    foreach (string s in d_item.effects) {
                        ItemEffectArmor effect = Resources.Load<ItemEffectArmor>(s);
                        Debug.Log(s + " ( effect is null: " + (effect == null) + ")");
                        if (effect == null) {
                            string[] segments = s.Split('/');
                            for (int i = 0; i < segments.Length; ++i) {
                                Debug.Log(s + " " + i + " : " + segments[i]);
                            }
                            effect = Resources.Load<ItemEffectArmor>(segments[segments.Length - 1]);
                        }
                        ((SO_ItemBody)item).effects.Add(effect);
                    }
                }
                else if (item is SO_ItemHead) {
                    foreach (string s in d_item.effects) {
                        ItemEffectArmor effect = Resources.Load<ItemEffectArmor>(s);
                        Debug.Log(s + " ( effect is null: " + (effect == null) + ")");
                        if (effect == null) {
                            string[] segments = s.Split('/');
                            for (int i = 0; i < segments.Length; ++i) {
                                Debug.Log(s + " " + i + " : " + segments[i]);
                            }
                            effect = Resources.Load<ItemEffectArmor>(segments[segments.Length - 1]);
                        }
                        ((SO_ItemHead)item).effects.Add(effect);
                    }
                }
                else if (item is SO_ItemShield) {
                    foreach (string s in d_item.effects) {
                        ItemEffectArmor effect = Resources.Load<ItemEffectArmor>(s);
                        Debug.Log(s + " ( effect is null: " + (effect == null) + ")");
                        if (effect == null) {
                            string[] segments = s.Split('/');
                            for (int i = 0; i < segments.Length; ++i) {
                                Debug.Log(s + " " + i + " : " + segments[i]);
                            }
                            effect = Resources.Load<ItemEffectArmor>(segments[segments.Length - 1]);
                        }
                        ((SO_ItemShield)item).effects.Add(effect);
                    }
                }
            }
        }
        catch(Exception ex) {
            // An exception is logged and stops the effect loop, so effects before the failing one
            // stay on the item.
            Debug.LogError(ex);
        }
    }

}
