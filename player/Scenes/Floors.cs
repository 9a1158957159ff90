using System.Collections.Generic;
using SyvoNo.Triglav;
using UnityEngine;

namespace Triglav.Player
{
    /// <summary>
    /// The floor scenes, loaded additively by name into the System scene: "floor00" (the base,
    /// where a character starts and saves) and "floor01" (the first floor of the tower). Each is
    /// a StageRoot (360 x 640 stage units, the camera's view) with its entries and the scripted
    /// objects a level designer would place, wired through their inspector events.
    /// </summary>
    public static class Floors
    {
        public const string Base = "floor00";
        public const string First = "floor01";

        /// <summary>Saved flag rows of the base (row 200) and of floor 1 (row 201).</summary>
        public const int StarterKitFlag = 3200;
        public const int DoorFlag = 3216;
        public const int ShrineFlag = 3217;
        public const int MagicSquareFlag = 3218;
        /// <summary>Work flags: each floor owns its row (floor 0: 0..15, floor 1: 16..31).</summary>
        public const int PlateWorkFlag = 0;
        public const int DisksWorkFlag = 17;

        public static void register()
        {
            Engine.RegisterScene(Base, 5, buildBase);
            Engine.RegisterScene(First, 6, buildFirst);
        }

        #region helpers

        static StageRoot stage(string name, bool canStart)
        {
            GameObject root = new GameObject(name, typeof(RectTransform));
            ((RectTransform)root.transform).sizeDelta = new Vector2(360f, 640f);
            StageRoot s = root.AddComponent<StageRoot>();
            s.canStartFloor = canStart;
            return s;
        }

        static PlayerEntry entry(Transform parent, string name, float x, float y, CharacterAnimationController.DirectionState dir)
        {
            PlayerEntry e = Kit.Obj(parent, name, x, y).AddComponent<PlayerEntry>();
            e.direction = dir;
            return e;
        }

        static FloorJump jump(Transform parent, string name, float x, float y, string floor, int entryIndex)
        {
            FloorJump j = Kit.Zone(parent, name, x, y, 60f, 16f).AddComponent<FloorJump>();
            j.floorName = floor;
            j.entryIndex = entryIndex;
            return j;
        }

        static T comp<T>(Transform parent, string name, float x = 0f, float y = 0f) where T : Component
        {
            return Kit.Obj(parent, name, x, y).AddComponent<T>();
        }

        static ItemDropListSet dropList(string items, float notEmpty, int weight)
        {
            ItemDropListSet l = new ItemDropListSet();
            l.listText = new TextAsset(items);
            l.notEmptyWeight = notEmpty;
            l.weight = weight;
            return l;
        }

        static ItemDropController dropper(params ItemDropListSet[] lists)
        {
            ItemDropController d = new ItemDropController();
            d.lists = lists;
            return d;
        }

        static FlagAction_FlagSet flagSet(GameObject go, FlagController_FlagDataSet[] flags, FlagController_FlagDataSet[] work)
        {
            FlagAction_FlagSet f = go.AddComponent<FlagAction_FlagSet>();
            f.flagsPattern = flags;
            f.workFlagsPattern = work;
            return f;
        }

        static FlagCheckToAction check(Transform parent, string name, FlagController_FlagDataSet[] and, FlagController_FlagDataSet[] andWork)
        {
            FlagCheckToAction c = comp<FlagCheckToAction>(parent, name);
            c.AND_FlagsPattern = and;
            c.AND_WorkFlagsPattern = andWork;
            c.OR_FlagsPattern = Kit.None();
            c.OR_WorkFlagsPattern = Kit.None();
            c.actionsType = FlagControllerActionType.match;
            return c;
        }

        static FlagAction_InstantiateTreasuryBox boxSpawner(GameObject go, params FlagController_InstantiationTreasuryBoxSet[] sets)
        {
            FlagAction_InstantiateTreasuryBox b = go.AddComponent<FlagAction_InstantiateTreasuryBox>();
            b.prefabs = sets;
            return b;
        }

        static FlagController_InstantiationTreasuryBoxSet box(string itemID, Transform position)
        {
            FlagController_InstantiationTreasuryBoxSet s = new FlagController_InstantiationTreasuryBoxSet();
            s.itemID = itemID;
            s.position = position;
            return s;
        }

        /// <summary>A zone tune that fades in (1 s) on entering and out (2 s) on leaving.</summary>
        static FlagAction_PlayBGM bgm(GameObject go, string clip)
        {
            FlagAction_PlayBGM play = go.AddComponent<FlagAction_PlayBGM>();
            play.bgm.audioClip = new AudioClip(clip, 8f);
            play.bgm.loop = true;
            play.bgm.fadeinTime = 1f;
            play.bgm.fadeoutTime = 2f;
            return play;
        }

        static FlagAction_PlayAudioSource sound(GameObject go, string clip)
        {
            AudioSource src = go.AddComponent<AudioSource>();
            src.playOnAwake = false;
            src.outputAudioMixerGroup = Prefabs.seGroup;
            src.clip = new AudioClip(clip, 0.4f);
            FlagAction_PlayAudioSource play = go.AddComponent<FlagAction_PlayAudioSource>();
            FlagAction_PlayAudioSource.DataSet d = new FlagAction_PlayAudioSource.DataSet();
            d.target = go.transform;
            play.target = new[] { d };
            return play;
        }

        static FlagAction_SetActive setActive(GameObject go, GameObject target, bool active)
        {
            FlagAction_SetActive a = go.AddComponent<FlagAction_SetActive>();
            FlagAction_SetActive.FlagAction_SetActive_DataSet d = new FlagAction_SetActive.FlagAction_SetActive_DataSet();
            d.target = target;
            d.active = active;
            a.targets = new[] { d };
            return a;
        }

        static EnemyController enemy(Transform parent, string name, float x, float y, int vitality, int damageLow, int damageHigh, long exp)
        {
            GameObject go = Kit.Prop(parent, name, x, y, 28f, 24f, Layers.Character);
            go.tag = "Enemy";
            EnemyController e = go.AddComponent<EnemyController>();
            e.stats.dispName = name;
            e.stats.vitality_init = vitality;
            e.stats.damage_low_init = damageLow;
            e.stats.damage_high_init = damageHigh;
            e.stats.strength_init = 2;
            e.stats.dexterity_init = 4;
            e.stats.attackDistance_init = 64f;
            e.stats.attackTime_init = 25f;
            e.stats.experience_init = exp;
            return e;
        }

        #endregion

        #region floor00, the base

        /// <summary>
        /// The base: the entries (0: start and return, 1: from floor 1), the stairs up, the
        /// merchant and the storage, the welcome (quick guide once, starter kit once), a pressure
        /// plate that switches a lamp through a work flag, two exclusive cupboards, the decor the
        /// setters place and a scarecrow that reacts to the straw puppet.
        /// </summary>
        static void buildBase()
        {
            StageRoot s = stage(Base, true);
            Transform t = s.transform;
            s.entrys = new[]
            {
                entry(t, "Entry0", 0f, -240f, CharacterAnimationController.DirectionState.Up),
                entry(t, "Entry1", 0f, 230f, CharacterAnimationController.DirectionState.Down)
            };
            s.itemDropper = dropper(dropList("gold\r\npotion01", 60f, 1));
            jump(t, "Stairs", 0f, 290f, First, 0);
            comp<FlagWorkMonitor>(t, "WorkMonitor").floorNo = 0;

            // The merchant: touching opens the shop; buying anything saves on close.
            GameObject merchant = Kit.Prop(t, "Merchant", -130f, 60f, 32f, 40f);
            merchant.tag = "NPC";
            ShopperController shopper = merchant.AddComponent<ShopperController>();
            shopper.shopParams = new ShopRequestDataSet();
            shopper.shopParams.shopName = "Merchant";
            shopper.shopParams.isSalePrice = true;
            Kit.Receiver(merchant, shopper.doOpenShop);
            FlagAction_Forcesave shopSave = merchant.AddComponent<FlagAction_Forcesave>();
            FlagAction_RecordMonkeyTrading trading = merchant.AddComponent<FlagAction_RecordMonkeyTrading>();
            Kit.On(shopper, "m_onCloseActions", shopSave.doSaveAction, trading.doRecord);
            // The corner in front of the merchant: a shop tune (BGM zone).
            GameObject corner = Kit.Zone(t, "ShopCorner", -130f, 0f, 60f, 30f);
            TriggerToBGMAction tune = corner.AddComponent<TriggerToBGMAction>();
            tune.targetTags = new[] { "Player" };
            Kit.On(tune, "m_enterActions", bgm(corner, "shopTune").doPlayBGMAction);

            // The storage chest shared by all characters.
            GameObject storage = Kit.Prop(t, "Storage", 130f, 60f, 32f, 28f);
            Kit.Receiver(storage, storage.AddComponent<StorageController>().doOpenStorage);

            // Welcome: the quick guide opens once per install, then the tutorial counts as played.
            GameObject welcome = Kit.Obj(t, "Welcome");
            StartToAction start = welcome.AddComponent<StartToAction>();
            FlagAction_TutorialPlayedToAction notPlayed = welcome.AddComponent<FlagAction_TutorialPlayedToAction>();
            notPlayed.isPlayed = false;
            FlagAction_OpenQuickGuide guide = welcome.AddComponent<FlagAction_OpenQuickGuide>();
            FlagAction_SaveTutorialPlayed played = welcome.AddComponent<FlagAction_SaveTutorialPlayed>();
            Kit.On(start, "m_actions", notPlayed.doAction);
            Kit.On(notPlayed, "m_Actions", guide.doAction, played.doAction);

            // Starter kit: while the flag is off, the class's kit is put into the inventory, the
            // flag set and the character saved.
            FlagCheckToAction kitCheck = check(t, "StarterKit", Kit.Flags(Kit.Flag(StarterKitFlag, false)), Kit.None());
            GameObject kitGo = kitCheck.gameObject;
            FlagAction_ForceItemToInventory kit = kitGo.AddComponent<FlagAction_ForceItemToInventory>();
            kit.swordInventoryItems = starterKit("sword01", "shield01");
            kit.axeInventoryItems = starterKit("axe01", "mantle01");
            kit.daggerInventoryItems = starterKit("dagger01", "mantle01");
            FlagAction_FlagSet kitFlag = flagSet(kitGo, Kit.Flags(Kit.Flag(StarterKitFlag, true)), Kit.None());
            FlagAction_Forcesave kitSave = kitGo.AddComponent<FlagAction_Forcesave>();
            Kit.On(kitCheck, "m_actions", kit.doAction);
            Kit.On(kit, "m_Actions", kitFlag.doSetFlagsAction, kitSave.doSaveAction);

            // The pressure plate flips work flag 0; the lamp's light follows it.
            GameObject plate = Kit.Zone(t, "Plate", 60f, -140f, 30f, 30f);
            TriggerToAction plateTrigger = plate.AddComponent<TriggerToAction>();
            plateTrigger.targetTags = new[] { "Player" };
            FlagAction_FlagInvert invert = plate.AddComponent<FlagAction_FlagInvert>();
            invert.flagsPattern = Kit.None();
            invert.workFlagsPattern = Kit.Flags(Kit.Flag(PlateWorkFlag));
            FlagAction_PlayAudioSource click = sound(plate, "plateClick");
            Kit.On(plateTrigger, "m_enterActions", invert.doFlagInvertAction);
            Kit.On(plateTrigger, "m_exitActions", click.doPlayAudioSourceAction);
            GameObject lamp = Kit.Prop(t, "Lamp", 110f, -140f, 16f, 32f);
            GameObject light = Kit.Obj(lamp.transform, "Light");
            light.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("LampLight", 48f, 48f);
            light.SetActive(false);
            FlagCheckToAction lampOn = check(t, "LampOn", Kit.None(), Kit.Flags(Kit.Flag(PlateWorkFlag, true)));
            Kit.On(lampOn, "m_actions", setActive(lampOn.gameObject, light, true).doSetActiveAction);
            FlagCheckToAction lampOff = check(t, "LampOff", Kit.None(), Kit.Flags(Kit.Flag(PlateWorkFlag, false)));
            Kit.On(lampOff, "m_actions", setActive(lampOff.gameObject, light, false).doSetActiveAction);

            // Two cupboards: touching one opens it (and closes the other), touching it open closes it.
            cupboard(t, "CupboardA", -120f, -60f);
            cupboard(t, "CupboardB", -60f, -60f);

            // Decor: two barrels placed by a PrefabSetter, three pots shuffled on load.
            PrefabSetter decor = comp<PrefabSetter>(t, "Decor");
            decor.prefabs = new[]
            {
                setterEntry(Prefabs.prop("Barrel"), Kit.Obj(t, "BarrelSpot1", 150f, -40f).transform, "Barrel1"),
                setterEntry(Prefabs.prop("Barrel"), Kit.Obj(t, "BarrelSpot2", 150f, -80f).transform, "")
            };
            ShufflePosition pots = comp<ShufflePosition>(t, "Pots");
            pots.targets = new[]
            {
                Kit.Prop(pots.transform, "RedPot", -40f, 150f, 16f, 16f).transform,
                Kit.Prop(pots.transform, "BluePot", 0f, 150f, 16f, 16f).transform,
                Kit.Prop(pots.transform, "GreenPot", 40f, 150f, 16f, 16f).transform
            };

            // The scarecrow: a hint shows while a straw puppet is carried; using one sets it
            // swaying.
            GameObject scarecrow = Kit.Prop(t, "Scarecrow", -150f, 200f, 24f, 40f);
            SpriteAnimation sway = scarecrow.AddComponent<SpriteAnimation>();
            sway.frames = new[] { Kit.Sprite("Scarecrow0", 24f, 40f), Kit.Sprite("Scarecrow1", 24f, 40f) };
            sway.keyFrames = new int[0];
            sway.isPause = true;
            GameObject hint = Kit.Obj(scarecrow.transform, "PuppetHint", 0f, 30f);
            hint.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("PuppetHint", 16f, 16f);
            hint.SetActive(false);
            CheckPlayerItemUsingToAction puppet = scarecrow.AddComponent<CheckPlayerItemUsingToAction>();
            puppet.itemName = "StrawPuppet";
            puppet.isEquip = true;
            FlagAction_PlaySpriteAnimation play = scarecrow.AddComponent<FlagAction_PlaySpriteAnimation>();
            play.target = new[] { sway };
            Kit.On(puppet, "m_Actions", play.doPlayAnimationAction);
            Kit.On(puppet, "m_LoadActions", setActive(scarecrow, hint, true).doSetActiveAction);
            Kit.On(puppet, "m_UnloadActions", setActive(scarecrow, hint, false).doSetActiveAction);
        }

        static FlagAction_ForceItemToInventory.ItemDataSet[] starterKit(string weapon, string armor)
        {
            List<FlagAction_ForceItemToInventory.ItemDataSet> kit = new List<FlagAction_ForceItemToInventory.ItemDataSet>();
            foreach (string id in new[] { weapon, armor, "potion01", "puppet01", "return01", "key01" })
            {
                FlagAction_ForceItemToInventory.ItemDataSet d = new FlagAction_ForceItemToInventory.ItemDataSet();
                d.itemID = id;
                d.isEquip = (id == weapon || id == armor);
                d.isLock = (id == weapon);
                kit.Add(d);
            }
            return kit.ToArray();
        }

        static PrefabSetterDataSet setterEntry(GameObject prefab, Transform position, string instanceName)
        {
            PrefabSetterDataSet d = new PrefabSetterDataSet();
            d.prefab = prefab;
            d.position = position;
            d.instanceName = instanceName;
            return d;
        }

        static void cupboard(Transform parent, string name, float x, float y)
        {
            GameObject go = Kit.Obj(parent, name, x, y);
            FloorToggle toggle = go.AddComponent<FloorToggle>();
            toggle.isExclude = true;
            toggle.openSE = new AudioClip("cupboardOpen", 0.3f);
            toggle.closeSE = new AudioClip("cupboardClose", 0.3f);
            toggle.closeView = Kit.Prop(go.transform, "Closed", 0f, 0f, 28f, 32f);
            toggle.openView = Kit.Prop(go.transform, "Open", 0f, 0f, 28f, 32f);
            Kit.Receiver(toggle.closeView, () => toggle.setOpen(true));
            Kit.Receiver(toggle.openView, () => toggle.setOpen(false));
        }

        #endregion

        #region floor01

        /// <summary>
        /// Floor 1: a slime and a mimic with their droppers, a spike trap, a locked door the old
        /// key opens, a lever (moves the bridge, lights the torch, a barrel falls after a wait), the
        /// magic square with the disk altar, the class shrine, the offering altar, the event board,
        /// the hall of records, the arena (BGM zone), crates and pots placed at random and a chest
        /// that fills itself; the stairs lead back to the base.
        /// </summary>
        static void buildFirst()
        {
            StageRoot s = stage(First, false);
            Transform t = s.transform;
            s.entrys = new[] { entry(t, "Entry0", 0f, -255f, CharacterAnimationController.DirectionState.Up) };
            s.forceReviveEntryPointIndex = 0;
            s.itemDropper = dropper(dropList("gold\r\npotion01\r\ntonic01", 80f, 3), dropList("ring01\r\narmor01", 30f, 1));
            s.fixedBackgroundPrefab = Prefabs.prop("TowerSky", 360f, 640f);
            jump(t, "StairsDown", 0f, -300f, Base, 1);
            comp<FlagWorkMonitor>(t, "WorkMonitor").floorNo = 1;

            // The slime drops from its list (or the floor's common list); the mimic (a boss strong
            // enough to kill a new character without the shrine's armour) drops the ring while the
            // door is still locked, then rolls.
            EnemyController slime = enemy(t, "Slime", -110f, 80f, 30, 1, 3, 10);
            CustomItemDropperForMob mob = slime.gameObject.AddComponent<CustomItemDropperForMob>();
            mob.isUseCommonDrop = true;
            mob.itemDropper = dropper(dropList("gold\r\npotion01", 70f, 1));
            EnemyController mimic = enemy(t, "Mimic", 110f, 120f, 300, 8, 16, 200);
            CustomItemDropperForBoss boss = mimic.gameObject.AddComponent<CustomItemDropperForBoss>();
            boss.fixedItemID = "ring01";
            boss.AND_FlagsPattern = Kit.Flags(Kit.Flag(DoorFlag, false));
            boss.AND_WorkFlagsPattern = Kit.None();
            boss.OR_FlagsPattern = Kit.None();
            boss.OR_WorkFlagsPattern = Kit.None();
            boss.isLogicInvert = true;
            boss.itemDropper = dropper(dropList("gold\r\narmor01", 100f, 1));

            GameObject spikes = Kit.Prop(t, "Spikes", 60f, -180f, 40f, 20f);
            TrapController trap = spikes.AddComponent<TrapController>();
            trap.tickDamageLow = 2;
            trap.tickDamageHigh = 4;

            // The locked door: walking into it with the old key uses the key, sets the door flag,
            // hides the door, drops the reward and saves. Once the flag is set the door stays open.
            GameObject door = Kit.Prop(t, "Door", -130f, -70f, 40f, 10f);
            GameObject doorway = Kit.Zone(t, "Doorway", -130f, -100f, 40f, 40f);
            TriggerToItemAndFlagAndAction lockTrigger = doorway.AddComponent<TriggerToItemAndFlagAndAction>();
            ItemRemoveDataSet key = new ItemRemoveDataSet();
            key.itemName = "OldKey";
            lockTrigger.itemNameAry = new[] { key };
            lockTrigger.flagsPattern = Kit.Flags(Kit.Flag(DoorFlag, true));
            lockTrigger.workFlagsPattern = Kit.None();
            lockTrigger.isForceSave = true;
            FlagAction_SetActiveDeactive hideDoor = doorway.AddComponent<FlagAction_SetActiveDeactive>();
            hideDoor.targets = new[] { door };
            FlagAction_InstantiateTreasuryBox reward = boxSpawner(doorway, box("armor01", door.transform));
            Kit.On(lockTrigger, "m_Actions", hideDoor.doSetDeactiveAction, reward.doInstantiateAction);
            FlagCheckToAction doorOpen = check(t, "DoorOpen", Kit.Flags(Kit.Flag(DoorFlag, true)), Kit.None());
            Kit.On(doorOpen, "m_actions", hideDoor.doSetDeactiveAction);
            Kit.On0(doorOpen, "m_actions", lockTrigger.flagUnmatching);

            lever(t);
            magicSquare(t);
            shrine(t);

            // The offering altar: with a potion in the inventory, touching it takes the potion and
            // drops a box of gold.
            GameObject altar = Kit.Prop(t, "OfferingAltar", -150f, 180f, 28f, 28f);
            FlagAction_ItemToAction hasPotion = altar.AddComponent<FlagAction_ItemToAction>();
            ItemCheckDataSet potion = new ItemCheckDataSet();
            potion.itemName = "Potion";
            potion.isPossession = true;
            hasPotion.andItemNameAry = new[] { potion };
            hasPotion.orItemNameAry = new ItemCheckDataSet[0];
            FlagAction_ItemRemove takePotion = altar.AddComponent<FlagAction_ItemRemove>();
            ItemRemoveDataSet offered = new ItemRemoveDataSet();
            offered.itemName = "Potion";
            takePotion.itemNameAry = new[] { offered };
            FlagAction_InstantiateTreasuryBox gold = boxSpawner(altar, box("gold", Kit.Obj(t, "AltarGift", -150f, 140f).transform));
            FlagAction_RecordGambling gamble = altar.AddComponent<FlagAction_RecordGambling>();
            Kit.Receiver(altar, () => hasPotion.doAction(FlagControllerActionType.match));
            Kit.On(hasPotion, "m_Actions", takePotion.doAction);
            Kit.On(takePotion, "m_Actions", gold.doInstantiateAction, gamble.doRecord);

            // The event board: touching it completes today's event card.
            GameObject board = Kit.Prop(t, "EventBoard", -150f, 260f, 28f, 28f);
            Kit.Receiver(board, board.AddComponent<FlagAction_EventCardCompleteCurrentEvent>().doAction);

            // The arena: a drum tune while inside (BGM zone); leaving it counts an arena clear.
            GameObject arena = Kit.Zone(t, "Arena", 0f, 200f, 100f, 40f);
            TriggerToBGMAction drums = arena.AddComponent<TriggerToBGMAction>();
            drums.targetTags = new[] { "Player" };
            FlagAction_RecordClearArena arenaClear = arena.AddComponent<FlagAction_RecordClearArena>();
            Kit.On(drums, "m_enterActions", bgm(arena, "arenaDrums").doPlayBGMAction);
            TriggerToAction arenaGate = arena.AddComponent<TriggerToAction>();
            arenaGate.targetTags = new[] { "Player" };
            Kit.On(arenaGate, "m_exitActions", arenaClear.doRecord);

            hallOfRecords(t);

            // Crates and a barrel placed at random spots; pots spawned at random on arrival, after
            // which the old key is locked in the inventory.
            PrefabRandomSetter crates = comp<PrefabRandomSetter>(t, "Crates");
            crates.instantiateCount = new MinMaxInt(1, 3);
            crates.fixedPrefabs = new[] { Prefabs.prop("Barrel") };
            PrefabWithWeight crate = new PrefabWithWeight();
            crate.prefab = Prefabs.prop("Crate");
            crate.weight = 3;
            PrefabWithWeight pot = new PrefabWithWeight();
            pot.prefab = Prefabs.prop("Pot", 16f, 16f);
            pot.weight = 1;
            crates.prefabs = new[] { crate, pot };
            crates.positions = new[]
            {
                Kit.Obj(t, "CrateSpot1", -165f, -140f).transform, Kit.Obj(t, "CrateSpot2", 165f, -140f).transform,
                Kit.Obj(t, "CrateSpot3", -165f, 30f).transform, Kit.Obj(t, "CrateSpot4", 165f, 30f).transform
            };
            randomPots(t);

            // A chest that rolls its own content each time the floor loads.
            GameObject chest = Kit.Prop(t, "OldChest", 140f, -250f, 28f, 24f, Layers.TreasuryBox);
            TreasuryBoxController chestBox = chest.AddComponent<TreasuryBoxController>();
            chestBox.emptySprite = Kit.Sprite("OldChestEmpty", 28f, 24f);
            chest.AddComponent<TreasuryBoxSelfDropper>().itemDropper = dropper(dropList("gold\r\npotion01\r\nkey01\r\nx01_153", 100f, 1));
            Kit.Receiver(chest, chestBox.doOpen);
        }

        /// <summary>
        /// The lever: moves the bridge into place and lets it be walked on (collider on), lights
        /// the torch (its animation enabled) and, after a wait, drops a barrel beside the lever.
        /// </summary>
        static void lever(Transform t)
        {
            GameObject bridge = Kit.Prop(t, "Bridge", 100f, -60f, 40f, 12f);
            BoxCollider2D bridgeCollider = bridge.GetComponent<BoxCollider2D>();
            bridgeCollider.enabled = false;
            GameObject torch = Kit.Prop(t, "Torch", 160f, -60f, 12f, 24f);
            SpriteAnimation flame = torch.AddComponent<SpriteAnimation>();
            flame.frames = new[] { Kit.Sprite("Flame0", 12f, 24f), Kit.Sprite("Flame1", 12f, 24f) };
            flame.keyFrames = new int[0];
            flame.enabled = false;

            GameObject go = Kit.Prop(t, "Lever", 130f, -100f, 16f, 24f);
            FlagAction_SetTransform move = go.AddComponent<FlagAction_SetTransform>();
            FlagAction_SetTransform.FlagAction_SetTransform_DataSet m = new FlagAction_SetTransform.FlagAction_SetTransform_DataSet();
            m.target = bridge.transform;
            m.setPosition = true;
            m.position = new Vector3(100f, -30f, 0f);
            m.positionRelativeTo = Space.Self;
            move.targets = new[] { m };
            FlagAction_SetEnableCollider walkable = go.AddComponent<FlagAction_SetEnableCollider>();
            FlagAction_SetEnableCollider.FlagAction_SetEnableCollider_DataSet c = new FlagAction_SetEnableCollider.FlagAction_SetEnableCollider_DataSet();
            c.target = bridgeCollider;
            c.enable = true;
            walkable.targets = new[] { c };
            FlagAction_SetEnable light = go.AddComponent<FlagAction_SetEnable>();
            FlagAction_SetEnable.FlagAction_SetEnable_DataSet e = new FlagAction_SetEnable.FlagAction_SetEnable_DataSet();
            e.target = flame;
            e.enable = true;
            light.targets = new[] { e };
            FlagAction_WaitToAction wait = go.AddComponent<FlagAction_WaitToAction>();
            wait.wait = 1.5f;
            FlagAction_Instantiate drop = go.AddComponent<FlagAction_Instantiate>();
            FlagController_InstantiationSet barrel = new FlagController_InstantiationSet();
            barrel.prefab = Prefabs.prop("Barrel");
            barrel.instName = "FallenBarrel";
            barrel.position = Kit.Obj(t, "BarrelDrop", 150f, -130f).transform;
            barrel.isParentOwnerParent = true;
            drop.prefabs = new[] { barrel };
            Kit.On(wait, "m_Actions", drop.doInstantiateAction);
            Kit.Receiver(go,
                () => move.doSetTransformAction(FlagControllerActionType.match),
                () => walkable.doSetEnableColliderAction(FlagControllerActionType.match),
                () => light.doSetEnableAction(FlagControllerActionType.match),
                () => wait.doDelayAction(FlagControllerActionType.match));
        }

        /// <summary>
        /// The magic square: four spaces; touching one puts the first disk of the inventory on it.
        /// Disks 9, 7, 1, 3 in order clear it: a chest appears, the clear is recorded and flagged.
        /// The disk altar gives the four disks once per visit (work flag 17 closes it).
        /// </summary>
        static void magicSquare(Transform t)
        {
            GameObject go = Kit.Obj(t, "MagicSquare", 0f, 0f);
            MagicSquareController square = go.AddComponent<MagicSquareController>();
            square.attachedDiskPrefabs = new[] { Prefabs.disk(1), Prefabs.disk(3), Prefabs.disk(7), Prefabs.disk(9) };
            square.diskSE = new AudioClip("disk", 0.3f);
            square.numberSpaces = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                int space = i;
                GameObject spot = Kit.Prop(go.transform, "Space" + i, -60f + 40f * i, 0f, 24f, 24f);
                Kit.Receiver(spot, () => square.onEnter(space));
                square.numberSpaces[i] = Kit.Obj(spot.transform, "Disk").transform;
            }
            FlagAction_InstantiateTreasuryBox prize = boxSpawner(go, box("ring01", Kit.Obj(go.transform, "Prize", 0f, 40f).transform));
            FlagAction_RecordClearMirrorRoom cleared = go.AddComponent<FlagAction_RecordClearMirrorRoom>();
            FlagAction_FlagSet flag = flagSet(go, Kit.Flags(Kit.Flag(MagicSquareFlag, true)), Kit.None());
            Kit.On(square, "onClear", prize.doInstantiateAction, cleared.doRecord, flag.doSetFlagsAction);

            GameObject altar = Kit.Zone(t, "DiskAltar", -60f, -200f, 30f, 30f);
            TriggerToAction give = altar.AddComponent<TriggerToAction>();
            give.targetTags = new[] { "Player" };
            FlagAction_InstantiateTreasuryBox disks = boxSpawner(altar,
                box("disk1", Kit.Obj(t, "DiskBox1", -100f, -230f).transform),
                box("disk3", Kit.Obj(t, "DiskBox2", -100f, -190f).transform),
                box("disk7", Kit.Obj(t, "DiskBox3", -140f, -230f).transform),
                box("disk9", Kit.Obj(t, "DiskBox4", -140f, -190f).transform));
            FlagAction_FlagSet given = flagSet(altar, Kit.None(), Kit.Flags(Kit.Flag(DisksWorkFlag, true)));
            Kit.On(give, "m_enterActions", disks.doInstantiateAction, given.doSetFlagsAction);
            FlagCheckToAction closed = check(t, "DiskAltarClosed", Kit.None(), Kit.Flags(Kit.Flag(DisksWorkFlag, true)));
            Kit.On0(closed, "m_actions", give.flagUnmatching);
        }

        /// <summary>
        /// The class shrine: stepping in gives a box for the player's class (switch by class),
        /// once: its flag then hides the shrine.
        /// </summary>
        static void shrine(Transform t)
        {
            GameObject go = Kit.Zone(t, "ClassShrine", 0f, 100f, 30f, 30f);
            go.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("ClassShrine", 30f, 30f);
            TriggerToAction enter = go.AddComponent<TriggerToAction>();
            enter.targetTags = new[] { "Player" };
            FlagAction_SwitchActionByPlayerClass byClass = go.AddComponent<FlagAction_SwitchActionByPlayerClass>();
            Transform gift = Kit.Obj(t, "ShrineGift", 0f, 140f).transform;
            FlagAction_InstantiateTreasuryBox sword = boxSpawner(Kit.Obj(go.transform, "SwordGift"), box("armor01", gift));
            FlagAction_InstantiateTreasuryBox axe = boxSpawner(Kit.Obj(go.transform, "AxeGift"), box("armor01", gift));
            FlagAction_InstantiateTreasuryBox dagger = boxSpawner(Kit.Obj(go.transform, "DaggerGift"), box("ring01", gift));
            Kit.On(byClass, "m_SwordActions", sword.doInstantiateAction);
            Kit.On(byClass, "m_AxeActions", axe.doInstantiateAction);
            Kit.On(byClass, "m_DaggerActions", dagger.doInstantiateAction);
            FlagAction_FlagSet used = flagSet(go, Kit.Flags(Kit.Flag(ShrineFlag, true)), Kit.None());
            Kit.On(enter, "m_enterActions", byClass.doSwitchAction, used.doSetFlagsAction);
            FlagCheckToAction gone = check(t, "ShrineUsed", Kit.Flags(Kit.Flag(ShrineFlag, true)), Kit.None());
            FlagAction_SetActiveDeactive hide = gone.gameObject.AddComponent<FlagAction_SetActiveDeactive>();
            hide.targets = new[] { go };
            Kit.On(gone, "m_actions", hide.doSetDeactiveAction);
        }

        /// <summary>
        /// The hall of records: stepping in counts one of each of the records the floors' events
        /// keep (the boss kills, crafting, trading, the clears and the top of the tower).
        /// </summary>
        static void hallOfRecords(Transform t)
        {
            GameObject go = Kit.Zone(t, "HallOfRecords", 150f, 260f, 30f, 30f);
            TriggerToAction enter = go.AddComponent<TriggerToAction>();
            enter.targetTags = new[] { "Player" };
            Kit.On(enter, "m_enterActions",
                go.AddComponent<FlagAction_RecordClearArena>().doRecord,
                go.AddComponent<FlagAction_RecordClearMirrorRoom>().doRecord,
                go.AddComponent<FlagAction_RecordGambling>().doRecord,
                go.AddComponent<FlagAction_RecordHelmCrafting>().doRecord,
                go.AddComponent<FlagAction_RecordMonkeyTrading>().doRecord,
                go.AddComponent<FlagAction_RecordOnTopOfTriglav>().doRecord,
                go.AddComponent<FlagAction_RecordRingCrafting>().doRecord);
            Kit.On0(enter, "m_enterActions",
                go.AddComponent<FlagAction_RecordCheckNomiss>().doRecord,
                go.AddComponent<FlagAction_RecordFatmanUltraKilling>().doRecord,
                go.AddComponent<FlagAction_RecordKaiseiKilling>().doRecord,
                go.AddComponent<FlagAction_RecordLastBossKilling>().doRecord,
                go.AddComponent<FlagAction_RecordLunaticKilling>().doRecord,
                go.AddComponent<FlagAction_RecordMimicKilling>().doRecord,
                go.AddComponent<FlagAction_RecordScarabKilling>().doRecord,
                go.AddComponent<FlagAction_RecordScarabQueenKilling>().doRecord,
                go.AddComponent<FlagAction_RecordSyenKilling>().doRecord,
                go.AddComponent<FlagAction_RecordVampirKilling>().doRecord);
        }

        /// <summary>
        /// Pots at three spots (shuffled prefabs, a barrel by weight for the rest) on arrival;
        /// when done, the completion actions lock the old key in the inventory.
        /// </summary>
        static void randomPots(Transform t)
        {
            GameObject go = Kit.Obj(t, "RandomPots");
            FlagAction_InstantiateRandom random = go.AddComponent<FlagAction_InstantiateRandom>();
            random.positions = new List<FlagController_InstantiationPositionSet>();
            for (int i = 0; i < 3; i++)
            {
                FlagController_InstantiationPositionSet p = new FlagController_InstantiationPositionSet();
                p.instName = "RandomPot" + i;
                p.transform = Kit.Obj(t, "PotSpot" + i, -40f + 40f * i, 240f).transform;
                random.positions.Add(p);
            }
            FlagController_ShufflePrefabSet a = new FlagController_ShufflePrefabSet();
            a.prefab = Prefabs.prop("Pot", 16f, 16f);
            FlagController_ShufflePrefabSet b = new FlagController_ShufflePrefabSet();
            b.prefab = Prefabs.prop("Crate");
            random.prefabs = new List<FlagController_ShufflePrefabSet> { a, b };
            FlagController_RandomPrefabSet d = new FlagController_RandomPrefabSet();
            d.prefab = Prefabs.prop("Barrel");
            d.weight = 1;
            random.defaultPrefabs = new List<FlagController_RandomPrefabSet> { d };
            GameObject done = Kit.Obj(go.transform, "OnComplete");
            FlagAction_SetInventoryItemLock lockKey = done.AddComponent<FlagAction_SetInventoryItemLock>();
            lockKey.itemName = "OldKey";
            lockKey.isLock = true;
            random.onCompleteActions = done.transform;
            StartToAction arrive = go.AddComponent<StartToAction>();
            Kit.On(arrive, "m_actions", random.doInstantiateRandomAction);
        }

        #endregion
    }
}
