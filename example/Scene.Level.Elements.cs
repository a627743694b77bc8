// The host's part: what the knight meets on a level's blocks besides ground, gold and herbs: block prefabs with
// traps on block spawn points (slick ground, spikes, spike holes set off by a remote activator, a mud pool, a colour
// shroom, a breakable fallen tree), a chest, a life stone, an obelisk that works traps (spike holes, a stalactite),
// a gate, a trapdoor and fog; a block with a push trap, a water pool and a moving platform; the recipe block with its
// note; the camera's ceiling and floor; the knight's stun particle; the scroll
// scripts of the active scroll; and the level prefabs they spawn (the progress circle, the prepare window's potion button).
using System;
using System.Linq;
using DoozyUI;
using MelteVan;
using UnityEngine;
using UnityEngine.UI;
using static Example.Builder;
using Object = UnityEngine.Object;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The first miles stay free of traps; obstacles, which stop the knight until broken, come later.</summary>
        const int TrapsFromMile = 40, ObstaclesFromMile = 200, WaterFromMile = 150;

        /// <summary>Adds the element blocks to the level's blocks and to the terrain generator's, the recipe block to the
        /// generator, the scroll scripts to the active scroll, and the prefabs the elements spawn (call after Terrain).</summary>
        static void LevelElements(SceneKit kit, LevelPrefabSet prefabs)
        {
            ReplacePrefab(prefabs.container, PrefabNames.InteractableProgress, ProgressCirclePrefab());
            ReplacePrefab(prefabs.container, PrefabNames.SlotButton, SlotButtonPrefab());
            foreach (var pickup in new[] { PrefabNames.Herb, PrefabNames.PotionSmall })
            {
                // a picked-up herb or potion goes back to the pool
                Inspector.Set(prefabs.container.prefabs.First(e => e.name == pickup).prefab.GetComponent<Item_Destroy>(), "recycleItem", true);
            }

            CameraBounds();

            // the knight's stun stars
            var stun = Object.FindObjectOfType<Player_Stun>();
            if (stun.stunParticle == null)
            {
                stun.stunParticle = Obj("StunParticle", stun.transform).AddComponent<ParticleSystem>();
            }

            // the active scroll holds the scroll scripts; each one answers for its own scroll (by slug)
            var activeScroll = kit.Get<InfoPanelRefs>().activeScroll.gameObject;
            foreach (var script in new[] { typeof(Item_SpeedScroll), typeof(Item_LuckScroll), typeof(Item_HealthScroll) })
            {
                if (activeScroll.GetComponent(script) == null)
                {
                    activeScroll.AddComponent(script);
                }
            }

            var trapBlock = Block("TrapBlock", prefabsGold: false);
            SpawnPoint(trapBlock, "SpawnPoint_Slick", SpawnPointType.Trap, 0.5f, SlickGround());
            SpawnPoint(trapBlock, "SpawnPoint_Spikes", SpawnPointType.Trap, 6, Spikes("Spikes"));
            var remote = SpawnPoint(trapBlock, "SpawnPoint_RemoteHoles", SpawnPointType.Trap, 8);
            var remoteHoles = SpikeHoles("SpikeHolesRemote", TrapActivationMethod.RemoteActivator, remote.transform, 3);
            Inspector.Set(remoteHoles.GetComponent<Element_SpawnSettings>(), "spawnSettings",
                new ObjectSpawnSettings { spawnPointType = SpawnPointType.Trap, chance = 100, minMile = TrapsFromMile, weight = 10 });
            var activator = Obj("RemoteTrapActivator", remote.transform, typeof(RemoteTrapActivator));
            activator.GetComponent<RemoteTrapActivator>().trapMasters = new[] { remoteHoles.GetComponent<Trap_Master>() };
            Trigger(activator, 0.5f, 3f);
            Inspector.Set(remote, "spawnPointSlots", new[] { new BlockSpawnPointSlot { objects = new[] { remoteHoles, activator } } });
            SpawnPoint(trapBlock, "SpawnPoint_Mud", SpawnPointType.Trap, 15, MudPool());

            var obstacleBlock = Block("ObstacleBlock", prefabsGold: true);
            SpawnPoint(obstacleBlock, "SpawnPoint_Shroom", SpawnPointType.Trap, 3, ColorShroom());
            SpawnPoint(obstacleBlock, "SpawnPoint_Obstacle", SpawnPointType.Trap, 9, FallenTree());

            var chestBlock = Block("ChestBlock", prefabsGold: false);
            SpawnPoint(chestBlock, "SpawnPoint_Chest", SpawnPointType.Combined, 6, Chest());
            SpawnPoint(chestBlock, "SpawnPoint_LifeStoneSpikes", SpawnPointType.Trap, 15, Spikes("Spikes"));
            SpawnPoint(chestBlock, "SpawnPoint_LifeStone", SpawnPointType.Combined, 18, LifeStone());

            var obeliskBlock = Block("ObeliskBlock", prefabsGold: true);
            var point = SpawnPoint(obeliskBlock, "SpawnPoint_Obelisk", SpawnPointType.Interactable, 0);
            var offHoles = SpikeHoles("SpikeHolesOff", TrapActivationMethod.BlockActivate, point.transform, 2);
            var onHoles = SpikeHoles("SpikeHolesOn", TrapActivationMethod.RemoteActivator, point.transform, 17);
            var gate = Obj("Gate", point.transform, typeof(SpriteRenderer), typeof(Interactable_Master), typeof(Interactable_MoveObject));
            gate.transform.localPosition = new Vector3(11, 3, 0);
            gate.GetComponent<Interactable_MoveObject>().moveDistance = 2;
            gate.GetComponent<Interactable_MoveObject>().openDirection = Interactable_MoveObject.DoorDirection.Right;
            Inspector.Set(gate.GetComponent<Interactable_MoveObject>(), "moveSound", Common.Clip("Gate"));
            var stalactite = Stalactite(point.transform, new Vector3(8, 4.5f, 0));
            var obelisk = Obelisk(point.transform, 8, offHoles, gate.GetComponent<Interactable_Master>(), onHoles, stalactite.transform.GetChild(0).gameObject);
            var trapdoor = Trapdoor(point.transform, new Vector3(14, 3, 0));
            var fog = Fog(point.transform, 16);
            obelisk.GetComponent<Interactable_Obelisk>().joinedInteractables = new[] { gate, trapdoor, fog }.Select(o => o.GetComponent<Interactable_Master>()).ToArray();
            Inspector.Set(point, "spawnPointSlots", new[] { new BlockSpawnPointSlot { objects = new[] { obelisk, offHoles, onHoles, gate, stalactite, trapdoor, fog } } });

            var waterBlock = Block("WaterBlock", prefabsGold: true);
            SpawnPoint(waterBlock, "SpawnPoint_Push", SpawnPointType.Trap, 1, PushTrap());
            SpawnPoint(waterBlock, "SpawnPoint_Water", SpawnPointType.Trap, 5, Water());
            MovingPlatform(waterBlock, 10, 7);

            var blocks = new[] { trapBlock, obstacleBlock, chestBlock, obeliskBlock, waterBlock };
            var recipeBlock = RecipeBlock();
            foreach (var block in blocks.Append(recipeBlock))
            {
                EngineHost.MakePrefab(block);
            }
            prefabs.blocks = prefabs.blocks.Concat(blocks).ToArray();

            var generator = Object.FindObjectOfType<Terrain_Generator>();
            foreach (var byLevel in (Array)Inspector.Get(generator, "terrainBlocksByLevel"))
            {
                var slots = (TerrainBlockSlot[])Inspector.Get(byLevel, "terrainBlocks");
                Inspector.Set(byLevel, "terrainBlocks", slots.Concat(blocks.Select(b => new TerrainBlockSlot
                {
                    terrainBlockMaster = b.GetComponent<TerrainBlock_Master>(), spawnChance = 50, minSpawnDistance = 0
                })).ToArray());
            }
            var recipe = recipeBlock.GetComponent<TerrainBlock_Master>();
            Inspector.Set(generator, "recipeBlocks", new[] { recipe, recipe, recipe });
        }

        /// <summary>The block the generator lays at the level's recipe mile: a note that opens the recipe when picked up.</summary>
        static GameObject RecipeBlock()
        {
            var block = Block("RecipeBlock", prefabsGold: true);
            var anchor = Obj("NotePoint", block.transform);
            anchor.transform.localPosition = new Vector3(10, 1.5f, 0);
            var note = Obj("RecipeNote", anchor.transform, typeof(Item_Master), typeof(Item_Recipe), typeof(Item_Note), typeof(Item_Collision), typeof(Item_Destroy));
            note.layer = ItemLayer;
            var box = note.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1, 1);
            Obj("Sprite", note.transform, typeof(SpriteRenderer));
            Inspector.Set(note.GetComponent<Item_Note>(), "scrollSound", Common.Clip("Scroll"));
            return block;
        }

        /// <summary>The ceiling and the floor the following camera (SmoothFollowOrto) frames the knight between, by raycasts
        /// on their layers: along the whole level, so it follows him over every block.</summary>
        static void CameraBounds()
        {
            const int ceilingLayer = 14, floorLayer = 20;
            LayerMask.SetLayerName(ceilingLayer, "CameraCeiling");
            LayerMask.SetLayerName(floorLayer, "CameraFloor");
            var bounds = Obj("CameraBounds");
            foreach (var (name, layer, y) in new[] { ("Ceiling", ceilingLayer, 10.5f), ("Floor", floorLayer, -4.5f) })
            {
                var edge = Obj(name, bounds.transform);
                edge.layer = layer;
                var box = edge.AddComponent<BoxCollider2D>();
                box.isTrigger = true;
                box.size = new Vector2(100000f, 1f);
                box.offset = new Vector2(50000f - 100f, y);
            }
        }

        static void ReplacePrefab(PrefabContainer container, PrefabNames name, GameObject prefab) =>
            container.prefabs.First(e => e.name == name).prefab = Common.MakePrefab(prefab);

        /// <summary>A spawn point at X on the block; each object given is a slot of its own.</summary>
        static BlockSpawnPoint SpawnPoint(GameObject block, string name, SpawnPointType type, float x, params GameObject[] slots)
        {
            var point = Obj(name, block.transform).AddComponent<BlockSpawnPoint>();
            point.spawnPointType = type;
            point.transform.localPosition = new Vector3(x, 0, 0);
            foreach (var element in slots)
            {
                element.transform.SetParent(point.transform, false);
            }
            Inspector.Set(point, "spawnPointSlots", slots.Select(o => new BlockSpawnPointSlot { objects = new[] { o } }).ToArray());
            return point;
        }

        static GameObject SpawnElement(string name, Transform parent, SpawnPointType type, int minMile, params System.Type[] components)
        {
            var go = Obj(name, parent, components);
            Inspector.Set(go.AddComponent<Element_SpawnSettings>(), "spawnSettings",
                new ObjectSpawnSettings { spawnPointType = type, chance = 100, minMile = minMile, weight = 10 });
            return go;
        }

        static BoxCollider2D Trigger(GameObject go, float width, float height)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(width, height);
            box.offset = new Vector2(0, height / 2);
            return box;
        }

        // ---------------------------------------------------------------- traps

        static GameObject Spikes(string name)
        {
            var go = SpawnElement(name, null, SpawnPointType.Trap, TrapsFromMile, typeof(Trap_Master), typeof(Trap_Activator),
                typeof(Trap_Collision), typeof(Trap_Damage), typeof(Trap_Spikes), typeof(SpriteRenderer));
            Trigger(go, 1f, 0.6f);
            Inspector.Set(go.GetComponent<Trap_Damage>(), "originDamageAmount", 10);
            return go;
        }

        static GameObject MudPool()
        {
            var go = SpawnElement("MudPool", null, SpawnPointType.Trap, TrapsFromMile, typeof(Trap_Master), typeof(Trap_Collision),
                typeof(Trap_MudPool), typeof(SpriteRenderer));
            Trigger(go, 4f, 0.8f).offset = new Vector2(2f, 0.4f);
            return go;
        }

        static GameObject SlickGround()
        {
            var go = SpawnElement("SlickGround", null, SpawnPointType.Trap, TrapsFromMile, typeof(Trap_Master), typeof(Trap_Collision),
                typeof(Trap_SlickGround), typeof(SpriteRenderer));
            Trigger(go, 4f, 0.4f).offset = new Vector2(2f, 0.2f);
            return go;
        }

        /// <summary>A colour shroom: seen, it changes its colour (and the buff it gives on contact) every two seconds.</summary>
        static GameObject ColorShroom()
        {
            var go = SpawnElement("ColorShroom", null, SpawnPointType.Trap, TrapsFromMile, typeof(SpriteRenderer), typeof(Trap_Master),
                typeof(Trap_Activator), typeof(Trap_Collision), typeof(Trap_ColorShroom));
            go.GetComponent<Trap_Activator>().activationMethod = TrapActivationMethod.BecameVisible;
            go.GetComponent<Trap_ColorShroom>().colorShroomEffects = new[]
            {
                new ColorShroomEffect { buffType = BuffTypes.Speed, duration = 5f, value = 30f },
                new ColorShroomEffect { buffType = BuffTypes.Jump, duration = 5f, value = 30f },
            };
            Trigger(go, 1f, 1.5f);
            return go;
        }

        static GameObject Water()
        {
            var go = SpawnElement("Water", null, SpawnPointType.Trap, WaterFromMile, typeof(Trap_Master), typeof(Trap_Collision),
                typeof(Trap_Water), typeof(SpriteRenderer));
            go.GetComponent<Trap_Water>().speedDeduction = 40;
            go.GetComponent<Trap_Water>().jumpDeduction = 40;
            Trigger(go, 4f, 1f).offset = new Vector2(2f, 0.5f);
            return go;
        }

        /// <summary>A push trap that throws the knight forward and up (its animator's State: 1 pushed, 2 ready).</summary>
        static GameObject PushTrap()
        {
            var go = SpawnElement("PushTrap", null, SpawnPointType.Trap, TrapsFromMile, typeof(SpriteRenderer), typeof(Animator),
                typeof(Trap_Master), typeof(Trap_Collision), typeof(Trap_PushTrap));
            var push = go.GetComponent<Trap_PushTrap>();
            push.pushDirection = Trap_PushTrap.PushDirection.Forward;
            push.jumpVector = new Vector2(4f, 16f);
            push.topSprite = Obj("Top", go.transform).AddComponent<SpriteRenderer>();
            Trigger(go, 1f, 0.5f);
            return go;
        }

        /// <summary>A platform filling a gap in the block's ground from X (the ground is cut there): the knight stepping
        /// on passes its remote activator, and it lifts him and lets him down again (Trap_Move, two moves). It is
        /// part of the block, not of a spawn point, so the gap is never open. (Not activated on level start: Trap_Activator
        /// starts a LevelStart trap in Start, which a pooled block runs only on its first use.)</summary>
        static void MovingPlatform(GameObject block, float x, float width)
        {
            var ground = block.transform.Find("Ground").GetComponent<BoxCollider2D>();
            ground.size = new Vector2(x, 2f);
            ground.offset = new Vector2(x / 2, -1f);
            var rest = ground.gameObject.AddComponent<BoxCollider2D>();
            rest.size = new Vector2(BlockLength - x - width, 2f);
            rest.offset = new Vector2((BlockLength + x + width) / 2, -1f);

            var go = Obj("MovingPlatform", block.transform, typeof(SpriteRenderer), typeof(Trap_Master), typeof(Trap_Activator),
                typeof(Trap_Move), typeof(Trap_Platform));
            go.layer = GroundLayer;
            go.transform.localPosition = new Vector3(x, 0, 0);
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, 2f);
            box.offset = new Vector2(width / 2, -1f);
            go.GetComponent<Trap_Activator>().activationMethod = TrapActivationMethod.RemoteActivator;
            var move = go.GetComponent<Trap_Move>();
            Inspector.Set(move, "direction", MoveDirection.Up);
            Inspector.Set(move, "moveDistance", 1.5f);
            Inspector.Set(move, "moveSpeed", 5f);
            Inspector.Set(move, "movesCount", 2);
            Trigger(Obj("Top", go.transform, typeof(Trap_Collision)), width, 1f).offset = new Vector2(width / 2, 0.5f);

            var activator = Obj("PlatformActivator", block.transform, typeof(RemoteTrapActivator));
            activator.transform.localPosition = new Vector3(x + 0.5f, 0, 0);
            activator.GetComponent<RemoteTrapActivator>().trapMasters = new[] { go.GetComponent<Trap_Master>() };
            Trigger(activator, 0.5f, 3f);
        }

        /// <summary>Spike holes: their animator's clip events raise the trap's animation event 1 as the spikes go up and down.</summary>
        static GameObject SpikeHoles(string name, TrapActivationMethod activation, Transform parent, float x)
        {
            var go = SpawnElement(name, parent, SpawnPointType.Trap, 0, typeof(Trap_Master), typeof(Trap_Activator),
                typeof(Trap_Collision), typeof(Trap_Damage), typeof(Trap_SpikeHoles));
            go.transform.localPosition = new Vector3(x, 0, 0);
            go.GetComponent<Trap_Activator>().activationMethod = activation;
            Inspector.Set(go.GetComponent<Trap_Damage>(), "originDamageAmount", 10);
            Trigger(go, 2f, 0.6f);
            var spikes = Obj("Spikes", go.transform, typeof(SpriteRenderer), typeof(Trap_AnimationEvent));
            EngineHost.SetAnimatorClips(spikes.AddComponent<Animator>(), new AnimatorClipTable()
                .AddState("Hidden", 1f, true, null)
                .AddState("Up", 0.2f, false, null, (0.1f, "TrapAnimationEvent1Fired"))
                .AddState("Down", 0.2f, false, "Hidden", (0.1f, "TrapAnimationEvent1Fired"))
                .WhenInt("State", 1, "Up")
                .WhenInt("State", 2, "Down"));
            return go;
        }

        /// <summary>A stalactite hanging from an anchor (the trap scales the anchor): when activated it shakes and falls;
        /// hitting the knight it stuns and hurts him.</summary>
        static GameObject Stalactite(Transform parent, Vector3 position)
        {
            var anchor = Obj("StalactiteAnchor", parent);
            anchor.transform.localPosition = position;
            var go = Obj("Stalactite", anchor.transform, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(PolygonCollider2D), typeof(Animator),
                typeof(Trap_Master), typeof(Trap_Activator), typeof(Trap_Collision), typeof(Trap_Damage), typeof(Trap_Stalactite));
            go.GetComponent<Trap_Activator>().activationMethod = TrapActivationMethod.RemoteActivator;
            Inspector.Set(go.GetComponent<Trap_Damage>(), "originDamageAmount", 10);
            var trap = go.GetComponent<Trap_Stalactite>();
            Inspector.Set(trap, "activatedColor", Color.red);
            Inspector.Set(trap, "scaleSpread", 0.1f);
            Inspector.Set(trap, "destroyParticle", Obj("DestroyParticle", go.transform).AddComponent<ParticleSystem>());
            Inspector.Set(trap, "dustParticle", Obj("DustParticle", go.transform).AddComponent<ParticleSystem>());
            return anchor;
        }

        /// <summary>A fallen tree across the way: its trunk (a Ferr2D terrain on the ground layer) stops the knight
        /// until its durability is gone.</summary>
        static GameObject FallenTree()
        {
            var go = SpawnElement("FallenTree", null, SpawnPointType.Trap, ObstaclesFromMile, typeof(Trap_Master), typeof(Trap_Durability));
            var trunk = Obj("Trunk", go.transform, typeof(SpriteRenderer), typeof(Ferr2DT_PathTerrain));
            trunk.layer = GroundLayer;
            var box = trunk.AddComponent<BoxCollider2D>();
            box.size = new Vector2(1f, 2.5f);
            box.offset = new Vector2(0.5f, 1.25f);
            Obj("Shatter", go.transform).AddComponent<ParticleSystem>();
            var durability = go.GetComponent<Trap_Durability>();
            durability.durability = 20;
            durability.brokenMaterials = new[] { ScriptableObject.CreateInstance<Ferr2DT_Material>() };
            durability.movableSpritesParent = Obj("Leaves", go.transform);
            return go;
        }

        // ---------------------------------------------------------------- interactables

        static GameObject Interactable(string name, Transform parent, SpawnPointType type, params System.Type[] components)
        {
            var go = SpawnElement(name, parent, type, 0, new[] { typeof(SpriteRenderer), typeof(Interactable_Master), typeof(Interactable_Name) }
                .Concat(components).Concat(new[] { typeof(Interactable_Collision) }).ToArray());
            go.GetComponent<Interactable_Name>().interactableName = name;
            Trigger(go, 2f, 2f);
            return go;
        }

        static GameObject Chest()
        {
            var go = Interactable("Chest", null, SpawnPointType.Chest, typeof(Interactable_Chest), typeof(Interactable_Progress));
            Obj("Lid", go.transform, typeof(SpriteRenderer));
            var treasure = Obj("Treasure", go.transform, typeof(SpriteRenderer));
            treasure.SetActive(false);
            var found = Obj("ItemFromChest", null, typeof(ItemFromChest));
            Inspector.Set(found.GetComponent<ItemFromChest>(), "bubbleRenderer", Obj("Bubble", found.transform).AddComponent<SpriteRenderer>());
            Inspector.Set(found.GetComponent<ItemFromChest>(), "itemRenderer", Obj("Item", found.transform).AddComponent<SpriteRenderer>());
            var chest = go.GetComponent<Interactable_Chest>();
            Inspector.Set(chest, "closedChestSprites", new[] { BlankSprite("chestClosedSmall"), BlankSprite("chestClosedBig") });
            Inspector.Set(chest, "openChestSprites", new[] { BlankSprite("chestOpenSmall"), BlankSprite("chestOpenBig") });
            Inspector.Set(chest, "minAmountForSprite", new[] { 0, 20 });
            Inspector.Set(chest, "treasureSpriteRenderer", treasure.GetComponent<SpriteRenderer>());
            Inspector.Set(chest, "treasureSprites", new[] { BlankSprite("treasure") });
            Inspector.Set(chest, "itemFromChestPrefab", Common.MakePrefab(found).GetComponent<ItemFromChest>());
            Inspector.Set(chest, "chestOpenSound", Common.Clip("ChestOpen"));
            Inspector.Set(chest, "chestSearchSound", Common.Clip("ChestSearch"));
            go.GetComponent<Interactable_Progress>().progressIcon = BlankSprite("searchIcon");
            return go;
        }

        static GameObject LifeStone()
        {
            var go = Interactable("LifeStone", null, SpawnPointType.Interactable, typeof(Interactable_LifeStone));
            var stone = go.GetComponent<Interactable_LifeStone>();
            stone.glow = Obj("Glow", go.transform).AddComponent<SpriteRenderer>();
            stone.flyingStones = new[] { Obj("FlyingStone", go.transform, typeof(SpriteRenderer)) };
            stone.flyingStonesPositions = new[] { new Vector3(0, 2.5f, 0) };
            Obj("HealParticle", go.transform).AddComponent<ParticleSystem>();
            Inspector.Set(stone, "healSound", Common.Clip("Heal"));
            Inspector.Set(stone, "loopSound", Common.Clip("LifeStoneLoop"));
            return go;
        }

        static GameObject Obelisk(Transform parent, float x, GameObject trapToDeactivate, Interactable_Master joined, params GameObject[] joinedTraps)
        {
            var go = Interactable("Obelisk", parent, SpawnPointType.Interactable, typeof(Animator), typeof(Interactable_Obelisk), typeof(Interactable_Progress));
            Inspector.Set(go.GetComponent<Element_SpawnSettings>(), "spawnSettings",
                new ObjectSpawnSettings { spawnPointType = SpawnPointType.Interactable, chance = 100, minMile = TrapsFromMile, weight = 10 });
            go.transform.localPosition = new Vector3(x, 0, 0);
            var obelisk = go.GetComponent<Interactable_Obelisk>();
            obelisk.joinedTraps = joinedTraps.Select(t => t.GetComponent<Trap_Master>()).ToArray();
            obelisk.trapsForDeactivate = new[] { trapToDeactivate.GetComponent<Trap_Master>() };
            obelisk.joinedInteractables = new[] { joined };
            obelisk.symbolGlow = new[] { Obj("SymbolGlow", go.transform).AddComponent<SpriteRenderer>() };
            Inspector.Set(obelisk, "sound", Common.Clip("Obelisk"));
            go.GetComponent<Interactable_Progress>().progressIcon = BlankSprite("obeliskIcon");
            return go;
        }

        /// <summary>A trapdoor whose panel slides aside when the obelisk opens it.</summary>
        static GameObject Trapdoor(Transform parent, Vector3 position)
        {
            var go = Obj("Trapdoor", parent, typeof(Interactable_Master));
            go.transform.localPosition = position;
            Trigger(go, 2f, 0.3f);
            var panel = Obj("DoorPanel", go.transform, typeof(SpriteRenderer));
            panel.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.3f);
            var door = go.AddComponent<Interactable_Trapdoor>();
            door.doorPanel = panel.GetComponent<SpriteRenderer>();
            door.doorWidth = 2f;
            door.openDirection = Interactable_Trapdoor.DoorDirection.Right;
            Inspector.Set(door, "openSound", Common.Clip("Trapdoor"));
            return go;
        }

        /// <summary>Fog over the way behind the obelisk: particle systems the obelisk stops.</summary>
        static GameObject Fog(Transform parent, float x)
        {
            var go = Obj("Fog", parent, typeof(Interactable_Master), typeof(Interactable_Fog));
            go.transform.localPosition = new Vector3(x, 1, 0);
            go.GetComponent<Interactable_Fog>().fadeDuration = 1f;
            for (int i = 0; i < 2; i++)
            {
                Obj("FogParticle" + i, go.transform).AddComponent<ParticleSystem>();
            }
            return go;
        }

        // ---------------------------------------------------------------- prefabs

        /// <summary>The progress circle over an interactable being searched or used: the circle's image and its icon.</summary>
        static GameObject ProgressCirclePrefab()
        {
            var go = Obj("InteractableProgress", null, typeof(RectTransform), typeof(Image), typeof(ProgressCircleRefs));
            var refs = go.GetComponent<ProgressCircleRefs>();
            refs.originColor = Color.white;
            refs.ProgressCircle = go.GetComponent<Image>();
            refs.ProgressIcon = Obj("Icon", go.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            return go;
        }

        /// <summary>A potion or scroll button of the prepare window: the DoozyUI button it listens to, images and texts.</summary>
        static GameObject SlotButtonPrefab()
        {
            var go = Obj("SlotButton", null, typeof(RectTransform), typeof(Image), typeof(Button), typeof(UIButton));
            go.GetComponent<UIButton>().buttonName = "";
            Refs<SlotButton>(go);
            return go;
        }
    }
}
