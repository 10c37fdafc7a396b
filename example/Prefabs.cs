// The host's part: the prefabs and assets the game loads (players, mobs, drops, stairs, tiles, the
// item, skill and pet databases, effects), built in code and registered with Resources.
using System.Collections.Generic;
using System.Reflection;
using Photon.Pun;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Prefabs builds every gameplay asset once and keeps each in a static field that later builders
/// read. Register's order matters for that reason. The effects and Fx come before the projectiles,
/// and drops and items come before the mobs that loot them. Mobs, pets and the minion come before
/// the props that spawn them. Characters come before the minimap marks.
/// </summary>
public static class Prefabs
{
    // Layers beside the named ones (Mobs 8, Pets 9, MonNoBody 11); 25 is Controller.destrObstaclesLayer.
    public const int PlayerLayer = 10, WallLayer = 12, ObjectLayer = 25;
    /// <summary>
    /// The players' hit mask covers layers 8, 11 and 25: 256 + 2048 + 33554432 = 33556736. The
    /// barrels and the chest sit on layer 25.
    /// </summary>
    public static readonly int PlayerTargets = (1 << 8) | (1 << 11) | (1 << ObjectLayer);
    /// <summary>
    /// The mobs' mask covers the player layer 10 and the pet layer 9: 1024 + 512 = 1536.
    /// </summary>
    public static readonly int MobTargets = (1 << PlayerLayer) | (1 << 9);

    // One player prefab per curChar, in CharacterClasses order: warrior, archer, wizard, hunter, berserker, necromancer.
    public static GameObject[] Characters;
    // Skeleton, Rat, BanditArcher; Pets: dog, lynx, golem (PetsDB order); the necromancer's risen skeleton.
    public static GameObject[] Mobs;
    /// <summary>
    /// Pets holds dog, lynx and golem at indices 0, 1 and 2. The summoning altar takes the golem as
    /// Pets[2].
    /// </summary>
    public static GameObject[] Pets;
    public static GameObject Minion;
    public static GameObject ItemDrop, HealOrb, ManaOrb, RecipeBackground;
    /// <summary>
    /// There are five coin drops with gold values 1, 5, 25, 100 and 500. Mob copies them in index
    /// order into Coin1 to Coin5.
    /// </summary>
    public static GameObject[] Coins;
    public static GameObject Stairs, Barrel, Altar, FloorTile, WallTile, BgTile;
    public static GameObject Arrow, SlowArrow, ThrownShield, RuneBlood, RuneRessurection, Fx, TargetCursor, PopupText, EffectIcon, PetUI;
    public static GameObject ItemsDBPrefab, SkillsDBPrefab, PetsDBPrefab;
    public static ItemsDataBase ItemsDB;
    public static SkillsDataBase SkillsDB;

    // What the generator scatters (props, hazards, altars, wall torches), the tavern's mercenary, the
    // gate, the gem drop, and the minimap's icon and the fog's material.
    public static GameObject Bones, SpikeTrap, Spawner, Torch, LootChest, AmbushBarrel, SummoningAltar, Mercenary, Gate, Gem, MinimapIcon;
    public static GameObject MapTable;
    public static SO_ItemTrash TorchItem;
    /// <summary>
    /// One material, shared by the fog mask on every player prefab.
    /// </summary>
    public static Material FogOfWar;

    public static SO_ItemWeapon Sword, Bow, Staff;
    public static SO_ItemHead Helmet;
    public static SO_ItemBody Armour;
    public static SO_ItemShield Shield, Quiver, Orb;
    public static SO_ItemTrash Bone, Idol;
    public static SO_ItemUsable HpPotion;
    public static Buff HealBuff, DamageBuff;
    public static Debuff Stun, ZombieStench, Slowly;

    // The animation clips every player and mob animator shares.
    static RuntimeAnimatorController Clips;

    public static void Register()
    {
        // Clips must exist first, because Body assigns it to every mob and player Animator.
        Clips = AttackClips();
        // Each call passes a time and then a value. For example, Stun is 1 and 1, and HealBuff is
        // 0.1 and 30.
        Stun = Effect<Debuff>("Stun", d => d.debuffType = DebuffTypes.Stun, 1f, 1f);
        ZombieStench = Effect<Debuff>("ZombieStenchDebuff", d => d.debuffType = DebuffTypes.ZombieStenchDebuff, 3f, 1f);
        HealBuff = Effect<Buff>("HealBuff", b => b.buffType = BuffTypes.HP_add, 0.1f, 30f);
        DamageBuff = Effect<Buff>("DamageBuff", b => b.buffType = BuffTypes.damageMod, 60f, 0.2f);
        // The character sheet lists the effects that carry a title: the altars' blessing.
        (DamageBuff.Custom_TitleEN, DamageBuff.Custom_TitleRU, DamageBuff.Custom_DescrEN, DamageBuff.Custom_DescrRU) = ("Blessing", "Благословение", "More damage", "Больше урона");

        // Fx is an empty prefab used for every particle and effect slot, including blood,
        // explosions, roll clouds and shield effects.
        Fx = Kit.Prefab("Fx");
        Slowly = Effect<Debuff>("Slowly", d => d.debuffType = DebuffTypes.Slowly, 2f, 0.5f);
        Arrow = Projectile("Arrow");
        SlowArrow = Projectile("SlowArrow");
        // SlowArrow is built exactly like Arrow and differs only in carrying the Slowly debuff.
        SlowArrow.GetComponent<ArrowController>().debuff = Slowly;
        // The warrior's thrown shield hops on to the nearest enemy and comes back to its thrower.
        ThrownShield = Projectile("ThrownShield");
        // Chained assignment sets both returnToFather and findNeighbours to true on the shield's
        // ArrowController.
        ThrownShield.GetComponent<ArrowController>().returnToFather = ThrownShield.GetComponent<ArrowController>().findNeighbours = true;
        ThrownShield.GetComponent<ArrowController>().explParticles = Fx;
        RuneBlood = Rune("RuneBlood", DebuffTypes.NecroLife);
        RuneRessurection = Rune("RuneRessurection", DebuffTypes.NecroRessurection);
        TargetCursor = Kit.Prefab("TargetCursor");
        TargetCursor.AddComponent<SpriteRenderer>();
        PopupText = Kit.Prefab("PopupText");
        PopupText.AddComponent<RectTransform>();
        // The popup prefab has a RectTransform root with a single Text child.
        Child(PopupText, "Text").AddComponent<Text>();
        EffectIcon = Kit.Prefab("EffectIcon");
        EffectIcon.AddComponent<RectTransform>();
        Image icon = Child(EffectIcon, "Icon").AddComponent<Image>();
        Image fill = Child(EffectIcon, "Fill").AddComponent<Image>();
        Text timer = Child(EffectIcon, "Timer").AddComponent<Text>();
        // The EffectIcon component is added after its three children, so its Icon, Fill and Timer
        // can be filled straight away.
        EffectIcon e = EffectIcon.AddComponent<EffectIcon>();
        e.Icon = icon;
        e.Fill = fill;
        e.Timer = timer;

        PetUI = Kit.Prefab("PetUI");
        PetUI.AddComponent<RectTransform>();
        // The pet row's icon, HP bar, MP bar and level Text each sit on their own child.
        PetUI_stats row = PetUI.AddComponent<PetUI_stats>();
        row.icon = Child(PetUI, "Icon").AddComponent<Image>();
        row.hp_bar = Child(PetUI, "HP").AddComponent<Image>();
        row.mp_bar = Child(PetUI, "MP").AddComponent<Image>();
        row.lvl = Child(PetUI, "Lvl").AddComponent<Text>();

        BuildDrops();
        BuildItems();
        BuildSkills();
        BuildMobs();
        BuildCharacters();
        BuildObjects();
    }

    static GameObject Projectile(string name)
    {
        GameObject go = Kit.Prefab(name);
        // A projectile has no gravity and a trigger collider. Its obstacle mask is the wall layer
        // only, 1 << 12 = 4096. Serialized runs after every component is added.
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        go.AddComponent<ArrowController>().obstacles = 1 << WallLayer;
        go.AddComponent<PhotonView>();
        return Serialized(go);
    }

    // A necromancer's rune: a zone whose debuff every enemy standing in it carries.
    static GameObject Rune(string name, DebuffTypes type)
    {
        GameObject go = Kit.Prefab(name);
        // The rune zone is a trigger of radius 1. Its debuff is named after the rune, for example
        // "RuneBloodDebuff", so the two runes never share an effect asset.
        Trigger(go, 1f);
        go.AddComponent<DeBuffZone>().effect = Effect<Debuff>(name + "Debuff", d => d.debuffType = type, 1f, 1f);
        return go;
    }

    static void BuildDrops()
    {
        RecipeBackground = Kit.Prefab("RecipeBackground");
        // Every drop refers to this one RecipeBackground. Its sprite sits on a grandchild,
        // Glow/Icon.
        Child(Child(RecipeBackground, "Glow"), "Icon").AddComponent<SpriteRenderer>();
        // The plain ItemDrop carries no effect and a value of 0. The two orbs carry 10 each for HP
        // and ST.
        ItemDrop = Drop("ItemDrop", global::ItemDrop.DropEffect.NONE, 0, 1);
        HealOrb = Drop("HealOrb", global::ItemDrop.DropEffect.ADD_HP, 10, 1);
        ManaOrb = Drop("ManaOrb", global::ItemDrop.DropEffect.ADD_ST, 10, 1);
        Coins = new[]
        {
            Drop("Coin_Copper", global::ItemDrop.DropEffect.ADD_GOLD, 1, 1),
            Drop("Coin_Silver", global::ItemDrop.DropEffect.ADD_GOLD, 5, 1),
            Drop("Coin_Gold", global::ItemDrop.DropEffect.ADD_GOLD, 25, 1),
            Drop("Coin_Platinum", global::ItemDrop.DropEffect.ADD_GOLD, 100, 1),
            Drop("Coin_Diamond", global::ItemDrop.DropEffect.ADD_GOLD, 500, 1),
        };
    }

    // Rigidbody, pickup trigger, the "drop_jump"/"drop_idle" Animation and the sprite child (with
    // the quality outline) that the code finds by GetComponentInChildren / GetChild(0).
    static GameObject Drop(string name, ItemDrop.DropEffect effect, int value, int pricePerUnit)
    {
        GameObject go = Kit.Prefab(name);
        // The sprite child is created before anything else is added, so it is the drop's first
        // child. Its SpriteOutline becomes the drop's outline.
        GameObject sprite = Child(go, "Sprite");
        sprite.AddComponent<SpriteRenderer>().sprite = Kit.Sprite(name);
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        go.GetComponent<Rigidbody2D>().drag = 5f;
        go.AddComponent<CircleCollider2D>().radius = 0.25f;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        go.AddComponent<Animation>();
        // The SavingObject path is the prefab's name, for example "Coin_Gold".
        go.AddComponent<SavingObject>().path = name;
        ItemDrop drop = go.AddComponent<ItemDrop>();
        drop.effect = effect;
        drop.Value = value;
        drop.PricePerUnit = pricePerUnit;
        drop.RecipeBackground = RecipeBackground;
        drop.outline = sprite.AddComponent<SpriteOutline>();
        drop.obstacels = 1 << WallLayer;
        return Serialized(go);
    }

    static void BuildItems()
    {
        // Of the three weapons, only Sword sets SpeedAttack. Each class weapon's damage runs from
        // _damageMin to _damageMax, for example 3 to 5 for the sword.
        Sword = Item<SO_ItemWeapon>("Sword", "Sword", "Меч", 120, EquipmentSlots.Weapon);
        Sword.characterClass = CharacterClasses.WARRIOR;
        Sword.weaponType = WeaponTypes.swordsF;
        Sword._damageMin = 3f;
        Sword._damageMax = 5f;
        Sword.SpeedAttack = 1;
        Bow = Item<SO_ItemWeapon>("Bow", "Bow", "Лук", 130, EquipmentSlots.Weapon);
        Bow.characterClass = CharacterClasses.ARCHER;
        Bow.weaponType = WeaponTypes.bows;
        Bow._damageMin = 2f;
        Bow._damageMax = 4f;
        Staff = Item<SO_ItemWeapon>("Staff", "Staff", "Посох", 130, EquipmentSlots.Weapon);
        Staff.characterClass = CharacterClasses.WIZARD;
        Staff.weaponType = WeaponTypes.stuffs;
        Staff._damageMin = 2f;
        Staff._damageMax = 4f;
        Helmet = Item<SO_ItemHead>("Helmet", "Helmet", "Шлем", 90, EquipmentSlots.Head);
        Helmet.Armor = 3;
        Helmet.FOW_main = 4f;
        Helmet.FOW_mod = 4.65f;
        Armour = Item<SO_ItemBody>("Armour", "Armour", "Доспех", 150, EquipmentSlots.Body);
        Armour.Armor = 6;
        Shield = Item<SO_ItemShield>("Shield", "Shield", "Щит", 100, EquipmentSlots.Shield);
        Shield.characterClass = CharacterClasses.WARRIOR;
        // Each off-hand item sets its class both as characterClass and as an entry in
        // characterClasses.
        Shield.characterClasses.Add(CharacterClasses.WARRIOR);
        Shield.Armor = 4;
        Shield.DamageDefence = 0.5f;
        Quiver = Item<SO_ItemShield>("Quiver", "Quiver", "Колчан", 100, EquipmentSlots.Shield);
        Quiver.characterClass = CharacterClasses.ARCHER;
        Quiver.characterClasses.Add(CharacterClasses.ARCHER);
        Quiver.Armor = 1;
        Orb = Item<SO_ItemShield>("Orb", "Orb", "Сфера", 100, EquipmentSlots.Shield);
        Orb.characterClass = CharacterClasses.WIZARD;
        Orb.characterClasses.Add(CharacterClasses.WIZARD);
        Orb.Armor = 5;
        Bone = Item<SO_ItemTrash>("Bone", "Old bone", "Старая кость", 40);
        Idol = Item<SO_ItemTrash>("Idol", "Idol", "Идол", 400);
        Idol.Artifact = true;
        HpPotion = Item<SO_ItemUsable>("HpPotion", "Health potion", "Зелье здоровья", 50);
        // HpPotion uses HealBuff, so Register must create HealBuff before BuildItems runs.
        HpPotion.effect = HealBuff;

        ItemsDBPrefab = Kit.Prefab("ItemsDB");
        ItemsDB = ItemsDBPrefab.AddComponent<ItemsDataBase>();
        // items lists all eleven assets built above, and each category list holds its subset.
        // TorchItem, made later in BuildProps, is registered with Resources but is not added to
        // this database.
        ItemsDB.items.AddRange(new SO_Item[] { Sword, Bow, Staff, Helmet, Armour, Shield, Quiver, Orb, Bone, Idol, HpPotion });
        ItemsDB.usableItems.Add(HpPotion);
        ItemsDB.artifactItems.Add(Idol);
        ItemsDB.equipmentHead.Add(Helmet);
        ItemsDB.equipmentBody.Add(Armour);
        ItemsDB.equipmentWeapon_WARRIOR.Add(Sword);
        ItemsDB.equipmentWeapon_ARCHER.Add(Bow);
        ItemsDB.equipmentWeapon_WIZARD.Add(Staff);
        ItemsDB.equipmentSecondWeapon_WARRIOR.Add(Shield);
        ItemsDB.equipmentSecondWeapon_ARCHER.Add(Quiver);
        ItemsDB.equipmentSecondWeapon_WIZARD.Add(Orb);
    }

    // An item asset saved and reloaded by its path "Items/<name>".
    static T Item<T>(string name, string en, string ru, int price, EquipmentSlots slot = EquipmentSlots.Head) where T : SO_Item
    {
        // Both the Unity object name and the game's Name are the id. The save path prefixes that
        // id, so "Sword" becomes "Items/Sword".
        T item = ScriptableObject.CreateInstance<T>();
        item.name = name;
        item.Name = name;
        item.TitleEN = en;
        item.TitleRU = ru;
        item.Price = price;
        item.Icon = Kit.Sprite(name);
        item.savingObjectPath = "Items/" + name;
        item.CanBeRecipe = true;
        // Only equipment types get a slot, an equip sprite and canBeRare. For
        // Item<SO_ItemTrash>("Bone", ...), the default Head slot is passed but this block skips
        // it.
        if (item is SO_ItemEquip equip)
        {
            equip.EquipSlot = slot;
            equip.EquipSprite = Kit.Sprite(name);
            equip.canBeRare = true;
        }
        Resources.Register(item.savingObjectPath, item);
        return item;
    }

    // An effect asset by name; the players share the ones the first of them made.
    static T Effect<T>(string name, System.Action<T> kind, float time, float value) where T : ScriptableObject, IEffect
    {
        // An asset already registered under the name is returned as it is, and the kind, time and
        // value arguments are ignored. Every Mob call asks for "Poison", so only the Skeleton's
        // call creates it. Rat, BanditArcher, the pets and the Mercenary all get that same asset.
        if (Resources.Load<T>(name) is T known)
            return known;
        T effect = ScriptableObject.CreateInstance<T>();
        effect.name = name;
        kind(effect);
        effect.icon = Kit.Sprite(name);
        effect.time = time;
        // timeReal starts equal to time.
        effect.timeReal = time;
        effect.value = value;
        Resources.Register(name, effect);
        return effect;
    }

    // Nine skills per class, named by the prefs keys Controller.LoadPrefs and Creature.LoadPrefs read.
    static void BuildSkills()
    {
        // Six classes get nine skills each, so the database holds 54 SO_Skill instances.
        SkillsDBPrefab = Kit.Prefab("SkillsDB");
        SkillsDB = SkillsDBPrefab.AddComponent<SkillsDataBase>();
        SkillsDB.WarriorSkills = Skills(CharacterClasses.WARRIOR, "spdAtck", "spdAtckStun", "spdAtckDmg", "strAtck", "strAtck360", "strAtckRange", "block", "blockIron", "blockWalkable");
        SkillsDB.ArcherSkills = Skills(CharacterClasses.ARCHER, "spdArch", "spdArchSpeed", "spdArchMulti", "strArch", "strAtckSniper", "strArchThrough", "spcArchHide", "spcArchExpl", "spcArchRoll");
        SkillsDB.WizardSkills = Skills(CharacterClasses.WIZARD, "wizFireball", "wizLightball", "wizLightblade", "wizControl", "wizPoison", "wizHeal", "wizShield", "wizInferno", "wizBlackFire");
        SkillsDB.HunterSkills = Skills(CharacterClasses.HUNTER, "huntAtckSpd", "huntAtckBlood", "huntAtckRange", "huntArchMain", "huntArchMulti", "huntArchStun", "huntSpecStep", "huntSpecThrow", "huntSpecSign");
        SkillsDB.BerserkerSkills = Skills(CharacterClasses.BERSERKER, "bersAtckStun", "bersAtckDefence", "bersAtckBloodMP", "bersStrRotate", "bersStrRandom", "bersStrRangeOnce", "bersSpecAngry", "bersSpecMad", "bersSpecBloodHP");
        SkillsDB.NecromancerSkills = Skills(CharacterClasses.NECROM, "necrSpd_DarkSphere", "necrSpd_Flame", "necrSpd_Soul", "necrStr_Spawner", "necrStr_Blood", "necrStr_Ress", "necrSpec_Skeletons", "necrSpec_Archers", "necrSpec_Zombies");
    }

    static SO_Skill[] Skills(CharacterClasses cls, params string[] ids)
    {
        SO_Skill[] skills = new SO_Skill[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            SO_Skill s = skills[i] = ScriptableObject.CreateInstance<SO_Skill>();
            // The Unity name, Name and nameID all hold the same id string.
            s.name = s.Name = s.nameID = ids[i];
            s.UpgrageClear = "";
            s.icon = Kit.Sprite(ids[i]);
            s.defaultClass = cls;
            // enumIndex cycles 0, 1, 2, and _default is true at indices 0, 3 and 6. For the
            // warrior this makes "spdAtck", "strAtck" and "block" the defaults.
            s.enumIndex = i % 3;
            s._default = i % 3 == 0;
        }
        return skills;
    }

    static void BuildMobs()
    {
        GameObject skeleton = Mob("Skeleton", global::Mob.MobClassess.undead, 30f, 3f, AIController.BEHAVIORS.COMBAT_MELEE);
        GameObject rat = Mob("Rat", global::Mob.MobClassess.animal, 15f, 2f, AIController.BEHAVIORS.COMBAT_MELEE);
        GameObject archer = Mob("BanditArcher", global::Mob.MobClassess.humanoid, 20f, 2f, AIController.BEHAVIORS.COMBAT_DISTANCE);
        Mobs = new[] { skeleton, rat, archer };
        // The pets and the necromancer's skeleton are made by Mob and then adjusted by Pet. Only
        // the skeleton changes its class, to undead.
        Pets = new[] { Pet("dog"), Pet("lynx"), Pet("golem") };
        Minion = Pet("NecroSkeleton", global::Mob.MobClassess.undead);
        PetsDBPrefab = Kit.Prefab("PetsDB");
        PetsDB db = PetsDBPrefab.AddComponent<PetsDB>();
        db.AllPets = Pets;
        // AllPets is the same array object as Prefabs.Pets, not a copy.
        db.AllSkills = new PetSkills();
    }

    static GameObject Pet(string id, Mob.MobClassess cls = global::Mob.MobClassess.animal)
    {
        // Every pet starts with 40 HP and 3 damage as a melee mob. It then moves from layer 8 to
        // layer 9, which is inside MobTargets, so monsters attack pets.
        GameObject go = Mob(id, cls, 40f, 3f, AIController.BEHAVIORS.COMBAT_MELEE);
        go.layer = 9;
        Mob mob = go.GetComponent<Mob>();
        mob.faction = c.Factions.Friendly;
        mob.mobPrice = 0;
        mob.XP_price = 0;
        mob.useLevelBonuses = false;
        // Pets target layers 8 and 11: 256 + 2048 = 2304. The new values overwrite fields that
        // Serialized already filled inside Mob.
        go.GetComponent<AIController>().targets = (1 << 8) | (1 << 11);
        return go;
    }

    // A Mob with AIController on the A* stand-in; its first child is the body sprite and a child
    // RangeTrigger collects targets. It loots coins, orbs, items and trash.
    static GameObject Mob(string name, Mob.MobClassess cls, float hp, float damage, AIController.BEHAVIORS combat)
    {
        GameObject go = Kit.Prefab(name);
        // Mobs sit on layer 8, which is inside PlayerTargets.
        go.layer = 8;
        Child(go, "Body").AddComponent<SpriteRenderer>().sprite = Kit.Sprite(name);
        // The Range child is a trigger of radius 5 that carries the RangeTrigger.
        GameObject range = Child(go, "Range");
        range.AddComponent<CircleCollider2D>().radius = 5f;
        range.GetComponent<CircleCollider2D>().isTrigger = true;
        range.AddComponent<RangeTrigger>();
        // Body adds the PhotonView, rigidbody, radius 0.2 collider and the shared Animator.
        Body(go, 0.2f);
        go.AddComponent<AIPath>().maxSpeed = 2f;
        go.AddComponent<SavingObject>().path = name;

        Mob mob = go.AddComponent<Mob>();
        mob.creatureID = name;
        mob.faction = c.Factions.Monster;
        mob.mobClass = cls;
        mob.HP_max = hp;
        mob.ST_max = 20f;
        mob.attackDamage = damage;
        // Ranged mobs attack from 4 and melee mobs from 0.3. BanditArcher therefore gets 4.
        mob.attackDistance = combat == AIController.BEHAVIORS.COMBAT_DISTANCE ? 4f : 0.3f;
        mob.attackCD = 1f;
        mob.normalLvl = 1;
        mob.XP_price = 20;
        mob.mobPrice = 40;
        mob.stuning = Stun;
        mob.bloodParticle = Fx;
        mob.icon = Kit.Sprite(name);
        // Coin1 to Coin5 read Coins[0] to Coins[4], so BuildDrops must run before BuildMobs.
        mob.Coin1 = Coins[0];
        mob.Coin2 = Coins[1];
        mob.Coin3 = Coins[2];
        mob.Coin4 = Coins[3];
        mob.Coin5 = Coins[4];
        mob.dropHeals = new List<ItemDrop> { HealOrb.GetComponent<ItemDrop>(), ManaOrb.GetComponent<ItemDrop>() };
        mob.dropTrash = new List<SO_Item> { Bone };
        mob.dropItems = new List<SO_Item> { Sword, Bow, Staff, Helmet, Armour, Shield, HpPotion };

        AIController ai = go.AddComponent<AIController>();
        ai.behaviorsList = new List<AIController.BEHAVIORS> { combat };
        // The AI's targets are MobTargets (1536), and its obstacles are the wall layer.
        ai.targets = MobTargets;
        ai.obstaclesLayer = 1 << WallLayer;
        ai.arrowGo = Arrow;
        ai.speed_move = 3f;
        ai.AttackDebuff = Effect<Debuff>("Poison", d => d.debuffType = DebuffTypes.Poison, 3f, 6f);
        // Serialized runs once every component has been added. Callers that change fields
        // afterwards only overwrite values.
        return Serialized(go);
    }

    static void BuildCharacters()
    {
        // The array follows the class order listed above. Hunter and Berserker also use swordsF,
        // and Necromancer uses stuffs.
        Characters = new[]
        {
            Player("Warrior", CharacterClasses.WARRIOR, WeaponTypes.swordsF, 100f, 30f),
            Player("Archer", CharacterClasses.ARCHER, WeaponTypes.bows, 80f, 40f),
            Player("Wizard", CharacterClasses.WIZARD, WeaponTypes.stuffs, 70f, 60f),
            Player("Hunter", CharacterClasses.HUNTER, WeaponTypes.swordsF, 90f, 40f),
            Player("Berserker", CharacterClasses.BERSERKER, WeaponTypes.swordsF, 110f, 30f),
            Player("Necromancer", CharacterClasses.NECROM, WeaponTypes.stuffs, 70f, 60f),
        };
    }

    // The player: a body child holding the equipment sprites, the collider, rigidbody, animator,
    // Character and PlayerController with the effect assets and projectiles its skills use.
    static GameObject Player(string name, CharacterClasses cls, WeaponTypes weapon, float hp, float st)
    {
        // Player prefabs carry the "Player" tag and go on layer 10, which is inside MobTargets.
        GameObject go = Kit.Prefab(name, "Player");
        go.layer = PlayerLayer;
        GameObject body = Child(go, "Body");
        // The five part renderers are created in the names order. parts[0] to parts[4] are then
        // assigned to Head, Body, Hands, RightHand and LeftHand.
        SpriteRenderer[] parts = new SpriteRenderer[5];
        string[] names = { "Head", "Torso", "Hands", "RightHand", "LeftHand" };
        for (int i = 0; i < parts.Length; i++)
            parts[i] = Child(body, names[i]).AddComponent<SpriteRenderer>();
        // The WizShield child is made before Body runs and is left active.
        GameObject wizShield = Child(go, "WizShield");
        Body(go, 0.2f);

        Character ch = go.AddComponent<Character>();
        ch.creatureID = name;
        ch.faction = c.Factions.Player;
        ch.charClass = cls;
        ch.weaponType = weapon;
        ch.HP_max = hp;
        ch.ST_max = st;
        // All six classes share base attack damage 3 and attack distance 0.4. Only HP and ST
        // differ between them.
        ch.attackDamage = 3f;
        ch.attackDistance = 0.4f;
        ch.stuning = Stun;
        ch.icon = Kit.Sprite(name);
        ch.HeadSprite = parts[0];
        ch.BodySprite = parts[1];
        ch.HandsSprite = parts[2];
        ch.RightHandSprite = parts[3];
        ch.LeftHandSprite = parts[4];
        ch.HeadDefault = Kit.Sprite("HeadDefault");
        ch.BodyDefault = Kit.Sprite("BodyDefault");
        ch.HandsDefault = Kit.Sprite("HandsDefault");
        ch.RightHandDefault = Kit.Sprite("RightHandDefault");
        ch.LeftHandDefault = Kit.Sprite("LeftHandDefault");
        // animatorNotRoot is the same controller that Body gave the root Animator.
        ch.animatorNotRoot = Clips;
        ch.FireCoroutineSound = new[] { Kit.Clip("Fire") };

        PlayerController p = go.AddComponent<PlayerController>();
        p.targets = PlayerTargets;
        p.obstaclesLayer = 1 << WallLayer;
        p.targetCursor = TargetCursor;
        // Chained assignment puts Fx in all six particle slots.
        p.RollClouds = p.ExplClouds = p.rollParticles = p.healParticles = p.fireExpl = p.controlParticles = Fx;
        p.hunterSignParticles = Fx;
        // The wizard's flame, the necromancer's drain beam and the berserker's dash trail are hidden children.
        foreach (GameObject fx in new[] { p.darkFlame = Child(go, "DarkFlame"), p.necroFire = Child(go, "NecroFire"), p.BersMoveToTargetTrail = Child(go, "BersTrail") })
            fx.SetActive(false);
        p.necroRune_Spawner = Fx;
        p.necroRune_Blood = RuneBlood;
        p.necroRune_Ressurection = RuneRessurection;
        p.arrowGoSlowly = SlowArrow;
        p.arrowGo = p.arrowGoKnive = p.fireball = p.lightball = p.lightsword = p.necroSoul = Arrow;
        p.necroArrows = new[] { Arrow };
        if (cls == CharacterClasses.WARRIOR)
            p.arrowGoKnive = ThrownShield;
        // All three minion fields refer to one single-element array. Writing an element through
        // any one of them changes all three.
        p.Skeletons = p.SkeletonArchers = p.Zombies = new[] { Minion };
        p.wizShield = wizShield;
        p.ctrl_icon = Kit.Sprite("Control");
        // The names are fixed, so the first player built, the Warrior, creates these buffs and the
        // other five get the same assets back.
        p.shield_Mirror = Effect<Buff>("ShieldMirror", b => b.buffType = BuffTypes.DamageMirror, 3f, 0.5f);
        p.shield_DamageMod = Effect<Buff>("ShieldDamageMod", b => b.buffType = BuffTypes.DamageModMulti, 3f, 0.5f);
        p.shield_UndeadStun = Effect<Buff>("ShieldUndeadStun", b => b.buffType = BuffTypes.UndeadStunOnAttack, 3f, 1f);
        p.shield_PushOnDamage = Effect<Buff>("ShieldPush", b => b.buffType = BuffTypes.PushOnEnemyAttack, 3f, 1f);
        // The block buffs show the shield effect on the player.
        foreach (Buff b in new[] { p.shield_Mirror, p.shield_DamageMod, p.shield_UndeadStun, p.shield_PushOnDamage })
            b.OnUseGo = Fx;
        p.ctrl_effect = Effect<Buff>("ControlEffect", b => b.buffType = BuffTypes.Control, 20f, 1f);
        p.BersRage = Effect<Buff>("BersRage", b => b.buffType = BuffTypes.Rage, 5f, 0.3f);
        p.BersCombatMad = Effect<Buff>("BersCombatMad", b => b.buffType = BuffTypes.BattleMad, 5f, 0.3f);
        p.BersVampHP = Effect<Buff>("BersVampHP", b => b.buffType = BuffTypes.Blood, 5f, 0.3f);
        p.BloodDebuff = Effect<Debuff>("BloodDebuff", d => d.debuffType = DebuffTypes.Bleeding, 3f, 1f);
        p.hunterSignDebuff = Effect<Debuff>("HunterSign", d => d.debuffType = DebuffTypes.HunterSign, 5f, 0.3f);
        p.mp_seal = Effect<Debuff>("MP_Seal", d => d.debuffType = DebuffTypes.MP_Seal, 3f, 1f);
        p.SlowlyDebuff = Slowly;
        return Serialized(go);
    }

    static void BuildObjects()
    {
        // Inside Prefabs the name Stairs means this static field. The global:: prefix is what
        // reaches the component type, and the same applies to ItemDrop and Mob.
        Stairs = Kit.Prefab("Stairs", "Stairs");
        Child(Stairs, "Sprite").AddComponent<SpriteRenderer>().gameObject.AddComponent<global::Stairs>();
        // The stairs' use trigger has radius 0.5, compared with 0.6 on the altars.
        Trigger(Stairs, 0.5f);
        Stairs.AddComponent<UO_Stairs>();
        Stairs.AddComponent<UsableObject>().Icon = Kit.Sprite("Stairs");
        Stairs.AddComponent<SavingObject>().path = "Stairs";
        Serialized(Stairs);

        Altar = Kit.Prefab("Altar");
        Child(Altar, "Sprite").AddComponent<SpriteRenderer>();
        Trigger(Altar, 0.6f);
        // The altar grants DamageBuff, and timeUseOffset is 60.
        Altar.AddComponent<UO_Altar>().effect = DamageBuff;
        Altar.GetComponent<UO_Altar>().timeUseOffset = 60f;
        Altar.AddComponent<UsableObject>().Icon = Kit.Sprite("Altar");
        Altar.AddComponent<SavingObject>().path = "Altar";
        Serialized(Altar);

        Barrel = Kit.Prefab("Barrel");
        // Barrels sit on ObjectLayer 25, which is inside PlayerTargets. Each barrel has 2 HP, a
        // price of 30, every coin drop and a heal orb as loot.
        Barrel.layer = ObjectLayer;
        Child(Barrel, "Sprite").AddComponent<SpriteRenderer>();
        Barrel.AddComponent<CircleCollider2D>().radius = 0.3f;
        Container box = Barrel.AddComponent<Container>();
        box.hp = 2;
        box.price = 30f;
        box.coins = Coins;
        box.loot = new[] { HealOrb };
        box.DamageParticles = Fx;
        Barrel.AddComponent<SavingObject>().path = "Barrel";

        FloorTile = Kit.Prefab("FloorTile");
        // The floor and background tiles have only a sprite and no collider.
        FloorTile.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Floor");
        BgTile = Kit.Prefab("BgTile");
        BgTile.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Background");
        WallTile = Kit.Prefab("WallTile", "Wall");
        // Wall tiles sit on layer 12, which every obstacle mask in this file names, and they carry
        // a BoxCollider2D.
        WallTile.layer = WallLayer;
        WallTile.AddComponent<SpriteRenderer>();
        WallTile.AddComponent<BoxCollider2D>();
        SpriteOverride edge = WallTile.AddComponent<SpriteOverride>();
        Sprite wall = Kit.Sprite("Wall");
        // The ten edge slots all refer to one array that holds the single wall sprite.
        edge.defaults = edge.TopLeftSprites = edge.TopSprites = edge.TopRightSprites = edge.LeftSprites = edge.RightSprites
            = edge.DownLeftSprites = edge.DownSprites = edge.DownRightSprites = edge.SingleSprites = new[] { wall };
        // BuildProps reads Mobs, Pets and Minion. BuildMinimapMarks reads the props, the Mercenary
        // and Characters, so both calls must come last.
        BuildProps();
        BuildMinimapMarks();
    }

    // The generator's lists: a plain decoration, spikes and a mob spawner (decorations), a torch on
    // the walls, a barrel, a chest with a gem and an ambush barrel hiding rats (destructible, from
    // common to rare), the buff and summoning altars; the tavern's mercenary and the gate.
    static void BuildProps()
    {
        // Gem uses ADD_CRYSTALL with value 1 and price per unit 100. It is built here, so it is
        // not part of the Coins array.
        Gem = Drop("Gem", global::ItemDrop.DropEffect.ADD_CRYSTALL, 1, 100);

        // Bones is only a sprite, with no collider or script.
        Bones = Kit.Prefab("Bones");
        Bones.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Bones");

        // A decoration too: the table whose use clears the fog and opens the full map.
        MapTable = Kit.Prefab("MapTable");
        // The map table follows the same pattern as the other usable props: a sprite child, a
        // radius 0.6 trigger, its UO script and a UsableObject icon.
        Child(MapTable, "Sprite").AddComponent<SpriteRenderer>().sprite = Kit.Sprite("MapTable");
        Trigger(MapTable, 0.6f);
        MapTable.AddComponent<UO_TableMap>();
        MapTable.AddComponent<UsableObject>().Icon = Kit.Sprite("MapTable");
        Serialized(MapTable);

        SpikeTrap = Kit.Prefab("SpikeTrap");
        SpikeTrap.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Spikes");
        // The spikes use a radius 0.4 trigger, deal 4 damage and apply the shared Slowly debuff.
        Trigger(SpikeTrap, 0.4f);
        SpikeTrap.AddComponent<TrapSpikesTrigger>().damage = 4f;
        SpikeTrap.GetComponent<TrapSpikesTrigger>().debuff = Slowly;
        Serialized(SpikeTrap);

        Spawner = Kit.Prefab("Spawner");
        Spawner.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Spawner");
        SpawnerByLocation spawner = Spawner.AddComponent<SpawnerByLocation>();
        // Skeleton (Mobs[0]) spawns in catacombs and crypt. BanditArcher (Mobs[2]) spawns in
        // prison. Rat (Mobs[1]) spawns in garden, hill and borderlands. Each chained assignment
        // shares one array between its fields.
        spawner.mobsCatacombs = spawner.mobsCrypt = new[] { Mobs[0] };
        spawner.mobsPrison = new[] { Mobs[2] };
        spawner.mobsGarden = spawner.mobsHill = spawner.mobsBorderlands = new[] { Mobs[1] };
        spawner.timer = 10f;
        spawner.spawnChance = 0.5f;
        spawner.range = 1.5f;
        // These set at most 2 creatures at one time and 4 in all, spawned within range 1.5 of the
        // spawner.
        spawner.maxCreatures_OneTime = 2;
        spawner.maxCreatures_All = 4;
        spawner.obstacles = 1 << WallLayer;

        // The torch item is registered as "Items/Torch" with price 10. The prefab's Flame child is
        // its activeTorch.
        TorchItem = Item<SO_ItemTrash>("Torch", "Torch", "Факел", 10);
        Torch = Kit.Prefab("Torch");
        Child(Torch, "Sprite").AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Torch");
        Trigger(Torch, 0.75f);
        UO_Torch torch = Torch.AddComponent<UO_Torch>();
        torch.activeTorch = Child(Torch, "Flame");
        torch.torchItem = TorchItem;
        Torch.AddComponent<UsableObject>().Icon = Kit.Sprite("Torch");
        Serialized(Torch);

        LootChest = Kit.Prefab("LootChest");
        LootChest.layer = ObjectLayer;
        Child(LootChest, "Sprite").AddComponent<SpriteRenderer>();
        LootChest.AddComponent<CircleCollider2D>().radius = 0.35f;
        Container chest = LootChest.AddComponent<Container>();
        // The chest is the tougher container, with 4 HP, a price of 120 and a collider of radius
        // 0.35. Its loot adds the Gem to the heal orb.
        chest.hp = 4;
        chest.price = 120f;
        chest.coins = Coins;
        chest.loot = new[] { Gem, HealOrb };
        chest.DamageParticles = Fx;
        LootChest.AddComponent<SavingObject>().path = "LootChest";

        // The ambush barrel has no loot array. SpawnOnDestroy adds 2 to 4 Rats within 1.5, with
        // walls as obstacles.
        AmbushBarrel = Kit.Prefab("AmbushBarrel");
        AmbushBarrel.layer = ObjectLayer;
        Child(AmbushBarrel, "Sprite").AddComponent<SpriteRenderer>();
        AmbushBarrel.AddComponent<CircleCollider2D>().radius = 0.3f;
        Container ambush = AmbushBarrel.AddComponent<Container>();
        ambush.hp = 2;
        ambush.price = 10f;
        ambush.coins = Coins;
        ambush.DamageParticles = Fx;
        SpawnOnDestroy rats = AmbushBarrel.AddComponent<SpawnOnDestroy>();
        rats.obj = new[] { Mobs[1] };
        rats.minMobsCount = 2;
        rats.maxMobsCount = 4;
        rats.range = 1.5f;
        rats.obstacles = 1 << WallLayer;
        AmbushBarrel.AddComponent<SavingObject>().path = "AmbushBarrel";

        // Two risen skeletons, or the golem from floor 4 on, on the player's side for half a minute.
        SummoningAltar = Kit.Prefab("SummoningAltar");
        Child(SummoningAltar, "Sprite").AddComponent<SpriteRenderer>();
        Trigger(SummoningAltar, 0.6f);
        UO_AltarSpawnCreature summon = SummoningAltar.AddComponent<UO_AltarSpawnCreature>();
        // The first option is the same minion Mob listed twice and starts at floor 0. The second
        // is the golem alone and starts at floor 3. Both last 30.
        summon.creatures = new[]
        {
            new RandomCreature { creatures = new[] { Minion.GetComponent<global::Mob>(), Minion.GetComponent<global::Mob>() }, minFloor = 0, time = 30f },
            new RandomCreature { creatures = new[] { Pets[2].GetComponent<global::Mob>() }, minFloor = 3, time = 30f },
        };
        summon.creatureFaction = c.Factions.PLAYER;
        summon.buff = DamageBuff;
        summon.rangeAroundTarget = 1.5f;
        summon.timeUseOffset = 60f;
        SummoningAltar.AddComponent<UsableObject>().Icon = Kit.Sprite("Altar");
        SummoningAltar.AddComponent<SavingObject>().path = "SummoningAltar";
        Serialized(SummoningAltar);

        // A sellsword on the humans' side (hired, only its layer changes); the hire spot is a child.
        Mercenary = Mob("Mercenary", global::Mob.MobClassess.humanoid, 60f, 5f, AIController.BEHAVIORS.COMBAT_MELEE);
        // The Mercenary is built as a regular Mob, then its faction is replaced. Its price becomes
        // 1000 and it targets layers 8 and 11 (2304), while it stays on layer 8.
        Mercenary.GetComponent<global::Mob>().faction = c.Factions.Human;
        Mercenary.GetComponent<global::Mob>().mobPrice = 1000;
        Mercenary.GetComponent<AIController>().targets = (1 << 8) | (1 << 11);
        Mercenary.AddComponent<MercenaryController>();
        GameObject hire = Child(Mercenary, "Hire");
        // The hire spot is a child with its own radius 1 trigger, a UsableObject and UO_Hiring.
        Trigger(hire, 1f);
        hire.AddComponent<UsableObject>().Icon = Kit.Sprite("Hire");
        hire.AddComponent<UO_Hiring>();
        // A second Serialized pass is harmless because filled fields are skipped. It covers
        // MercenaryController and the Hire child's scripts, which were added after Mob's pass.
        Serialized(Mercenary);

        Gate = Kit.Prefab("Gate");
        Child(Gate, "Sprite").AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Gate");
        // The gate is a usable trigger of radius 0.6 whose script is UO_Move_to_Location.
        Trigger(Gate, 0.6f);
        Gate.AddComponent<UO_Move_to_Location>();
        Gate.AddComponent<UsableObject>().Icon = Kit.Sprite("Gate");
        Serialized(Gate);
    }

    // Minimap icons on mobs (enemies), pets and the mercenary (friends), the players (characters)
    // and the props; the players feed the fog of war's material.
    static void BuildMinimapMarks()
    {
        MinimapIcon = Kit.Prefab("MinimapIcon");
        MinimapIcon.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("MinimapIcon");
        // The fog material is created once and shared by every player's SpriteMask.
        FogOfWar = new Material { name = "FogOfWar" };
        foreach (GameObject go in Mobs)
            Mark(go, MinimapTarget.MinimapTypes.enemy);
        // The friendly marks go on five prefabs: the three pets, the minion and the Mercenary.
        foreach (GameObject go in new List<GameObject>(Pets) { Minion, Mercenary })
            Mark(go, MinimapTarget.MinimapTypes.friendly);
        // Six props get environment marks. MapTable, Torch, Gate, Spawner and SpikeTrap get none.
        foreach (GameObject go in new[] { Stairs, Altar, SummoningAltar, Barrel, LootChest, AmbushBarrel })
            Mark(go, MinimapTarget.MinimapTypes.environment);
        foreach (GameObject go in Characters)
        {
            Mark(go, MinimapTarget.MinimapTypes.character);
            // Each player gets a FogOfWar child with a SpriteMask, and its FogOfWarPlayer points
            // at that mask.
            SpriteMask fog = Child(go, "FogOfWar").AddComponent<SpriteMask>();
            fog.sharedMaterial = FogOfWar;
            go.AddComponent<FogOfWarPlayer>().FogOfWarRenderer = fog;
        }
    }

    static void Mark(GameObject go, MinimapTarget.MinimapTypes type)
    {
        MinimapTarget target = go.AddComponent<MinimapTarget>();
        // Every mark shares the one MinimapIcon prefab and differs only in minimapType.
        target.MinimapIcon = MinimapIcon;
        target.minimapType = type;
    }

    static void Body(GameObject go, float radius)
    {
        // Every mob and player gets a PhotonView, a rigidbody with no gravity and drag 5, a circle
        // collider of the given radius, and an Animator on the shared Clips.
        go.AddComponent<PhotonView>();
        Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
        rb.gravityScale = 0f;
        rb.drag = 5f;
        go.AddComponent<CircleCollider2D>().radius = radius;
        go.AddComponent<Animator>().runtimeAnimatorController = Clips;
    }

    // The attack and roll animations: each trigger's clip calls its event a moment in, with the
    // parameter the method reads (a strength hit or shot passes mod > 1, a roll its distance).
    static RuntimeAnimatorController AttackClips()
    {
        var clips = new Dictionary<string, AnimationClip>();
        AnimationClip Clip(string state) => clips.TryGetValue(state, out AnimationClip c) ? c : clips[state] = new AnimationClip { name = state };
        // Each event fires at 0.1. Wizard clips all call WizEvent and differ by intParameter: 0
        // for WizAtckSpd, 1 for WizStr and 2 for WizHeal.
        foreach (var (state, function, f, i) in new (string, string, float, int)[]
        {
            ("Attack", "AttackEvent", 1f, 0), ("AttackSlow", "AttackEvent", 1f, 0), ("AttackStr", "AttackEvent", 1.5f, 0),
            ("Attack360", "AttackEvent", 1.5f, 0), ("attackForward", "HunterAttack", 0f, 0),
            ("Arch", "ArchEvent", 1f, 0), ("ArchStr", "ArchEvent", 1.5f, 0), ("ArchExpl", "ExplosionEvent", 0f, 0),
            ("BackRoll", "BackRollEvent", 1.5f, 0), ("DarkOn", "ChangeAlpha", 0f, 0), ("hunterSpec", "HunterSign", 0f, 0),
            ("knives360", "ThrowKnives", 0f, 0), ("WizAtckSpd", "WizEvent", 0f, 0), ("WizStr", "WizEvent", 0f, 1),
            ("WizHeal", "WizEvent", 0f, 2),
        })
            Clip(state).AddEvent(new AnimationEvent { functionName = function, time = 0.1f, floatParameter = f, intParameter = i });
        // The cast gives the hands back when it ends; the roll gives movement back.
        Clip("WizHeal").AddEvent(new AnimationEvent { functionName = "Staing", time = 0.4f, floatParameter = 1f });
        // Both roll clips set PlayerController.canMove to 1 at 0.4.
        foreach (string state in new[] { "roll", "rollSlow" })
            Clip(state).SetCurve("", typeof(PlayerController), "canMove", new AnimationCurve(new Keyframe(0.4f, 1f)));
        // The controller takes every clip in the dictionary.
        return new RuntimeAnimatorController { animationClips = new List<AnimationClip>(clips.Values).ToArray() };
    }

    static void Trigger(GameObject go, float radius)
    {
        CircleCollider2D c = go.AddComponent<CircleCollider2D>();
        c.radius = radius;
        // Every use spot, rune and trap is a trigger, so it overlaps colliders instead of blocking
        // them.
        c.isTrigger = true;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false the child keeps its default local position under the
        // parent.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // As the engine's deserialisation does: serialised arrays, lists and strings of the scripts
    // are never null.
    public static GameObject Serialized(GameObject go)
    {
        // Passing true includes scripts on inactive children.
        foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
        {
            // The walk goes up the base types until MonoBehaviour. DeclaredOnly visits each
            // private field at the level that declares it, so inherited private fields are not
            // missed.
            for (System.Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A field is skipped if it is non-public without SerializeField, marked
                    // NonSerialized, readonly, or already non-null. Because of the last rule,
                    // running this again on the same object changes nothing already set.
                    if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.IsNotSerialized || f.IsInitOnly || f.GetValue(mb) != null)
                        continue;
                    System.Type ft = f.FieldType;
                    // A null string becomes "". A one-dimensional array whose elements are not
                    // arrays becomes empty. A List<T> becomes a new empty list. A jagged array or
                    // any other type stays null.
                    if (ft == typeof(string))
                        f.SetValue(mb, "");
                    else if (ft.IsSZArray && !ft.GetElementType().IsArray)
                        f.SetValue(mb, System.Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(mb, System.Activator.CreateInstance(ft));
                }
            }
        }
        return go;
    }
}
