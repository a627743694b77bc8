// The host's part: a level scene's objects and their inspector values (TL1 in episode 0, Episode1...):
// the level and game managers, the knight, the dragon, the terrain (generated from block prefabs in the
// episodes; laid by hand in the tutorial, where Terrain_Master turns the generator off), the camera and the level UI.
using System;
using System.Collections.Generic;
using DoozyUI;
using MelteVan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Builder;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// These layer numbers serve twice: Level gives them names, and the builders shift 1 left
        /// by them to make collision masks, so the ground-only mask is 1 &lt;&lt; 8 = 256.
        /// </summary>
        public const int GroundLayer = 8;
        public const int PlayerLayer = 10;
        public const int ItemLayer = 11;
        public const int DragonLayer = 12;
        /// <summary>
        /// All terrain distances are measured in this value: the ground collider, the right hook
        /// and every block, key and wall position in the tutorial layout.
        /// </summary>
        public const float BlockLength = 20f;

        /// <summary>
        /// Builds one level scene; episode 0 is the tutorial, whose terrain is laid by hand below,
        /// and any other number is a generated episode.
        /// </summary>
        static void Level(int episode)
        {
            // The four layers are named before any object is built, so the layers assigned below
            // already carry their names.
            LayerMask.SetLayerName(GroundLayer, "Ground");
            LayerMask.SetLayerName(PlayerLayer, "Player");
            LayerMask.SetLayerName(ItemLayer, "Items");
            LayerMask.SetLayerName(DragonLayer, "Dragon");

            // The scene name comes from the episode: 0 gives "TL1" and 2 gives "Episode2".
            var kit = SceneKit.Begin(episode == 0 ? "TL1" : "Episode" + episode);
            // The prefab set is built first because the game manager, the level manager, the
            // terrain and LevelEnd all read from it.
            var prefabs = LevelPrefabs(kit);
            var gm = LevelGameManager(kit, prefabs);
            // The level manager's parts are added to the object LevelGameManager returns, so both
            // managers live on one GameObject.
            LevelManager(kit, prefabs, gm);
            LevelUI(kit);
            LevelDaily(kit, episode);

            // The knight comes before the dragon and the terrain because Dragon is placed relative
            // to its position and the generator is given its transform to track.
            var knight = Knight();
            Dragon(knight.transform.position);
            LevelCamera(kit);
            // Terrain has to run before LevelEnd: it fills crossingBlocks with the first plain
            // block, and LevelEnd then overwrites that array with the real crossing block.
            Terrain(knight.transform, prefabs);
            LevelElements(kit, prefabs);
            // LevelEnd also runs after Dragon, so its three-clip dragonSounds array replaces the
            // two-clip array that Dragon sets.
            LevelEnd(kit, prefabs);
            if (episode == 0)
            {
                // the tutorial's terrain is laid by hand (the generator is in the scene and turns itself off):
                // its blocks, the level's key on the way, the crossing, and a rock wall behind it
                var start = Obj("TutorialTerrain");
                // Eleven blocks take the two prefabs in turn (i % 2, so Block1 on even i), each 20
                // units after the last: i = 0 lands at x = -20 and i = 10 at x = 180, so the
                // blocks cover x -20 to 200.
                for (int i = 0; i < 11; i++)
                {
                    var block = UnityEngine.Object.Instantiate(prefabs.blocks[i % prefabs.blocks.Length], start.transform);
                    block.transform.position = new Vector3(-BlockLength + i * BlockLength, 0, 0);
                }
                // At x = 100 the key sits at the start of the block with i = 6, half a unit above
                // that block's ground top.
                var keyPlace = Obj("KeyPlace", start.transform);
                keyPlace.transform.position = new Vector3(5 * BlockLength, 0.5f, 0);
                // The key is an instance of the herb pick-up prefab whose item id is switched to
                // the key id of the real level index for episode 0, level 1.
                var key = UnityEngine.Object.Instantiate(prefabs.container.GetPrefab(PrefabNames.Herb), keyPlace.transform);
                key.GetComponent<Item_Data>().itemID = ItemsDatabase.GetKeyItemID(GameState.GetRealLevelIndex(0, 1));
                // This is read after LevelEnd has replaced the array, so element 0 is the crossing
                // block and not the plain block that Terrain put there.
                var crossingBlocks = (TerrainBlock_Master[])Inspector.Get(UnityEngine.Object.FindObjectOfType<Terrain_Generator>(true), "crossingBlocks");
                var crossing = UnityEngine.Object.Instantiate(crossingBlocks[0].gameObject, start.transform);
                // x = -20 + 11 * 20 = 200, exactly where the last tutorial block ends.
                crossing.transform.position = new Vector3(-BlockLength + 11 * BlockLength, 0, 0);
                // A solid wall on the ground layer at x = 220, one block past the crossing; with
                // offset 1 its 2 by 40 box spans x 220 to 222 and y -20 to 20, so any controller
                // that masks the ground layer collides with it.
                var wall = Obj("TutorialEndWall", start.transform);
                wall.layer = GroundLayer;
                wall.transform.position = new Vector3(-BlockLength + 12 * BlockLength, 0, 0);
                var wallBox = wall.AddComponent<BoxCollider2D>();
                wallBox.size = new Vector2(2f, 40f);
                wallBox.offset = new Vector2(1f, 0f);
            }
            Common.Shop(kit, withShopWindow: false); // the crystal shop of the prepare window's potion slot (J28)
            kit.End();
        }

        // ---------------------------------------------------------------- prefabs

        internal class LevelPrefabSet
        {
            /// <summary>
            /// This set holds the prefabs one level scene shares between its builders: the
            /// container with the named entries, the two block prefabs, and the slot and buy button
            /// that the managers receive as prefab fields.
            /// </summary>
            public PrefabContainer container;
            public GameObject[] blocks;
            public PotionBarSlot potionBarSlot;
            public UIButton buyPotionSlotButton;
        }

        /// <summary>
        /// Creates a parentless root object with the given components, so it can later be passed to
        /// EngineHost.MakePrefab.
        /// </summary>
        static GameObject Prefab(string name, params Type[] components)
        {
            var go = Obj(name, null, components);
            return go;
        }

        /// <summary>
        /// Reuses the object's existing component T if it has one and adds it otherwise, then
        /// passes it through Fill and returns it.
        /// </summary>
        static T Refs<T>(GameObject go) where T : Component => Fill(go.GetComponent<T>() ?? go.AddComponent<T>());

        /// <summary>
        /// Creates every level prefab, turns the kept roots into prefabs in one pass, and then
        /// registers nine of them by name in the prefab container.
        /// </summary>
        static LevelPrefabSet LevelPrefabs(SceneKit kit)
        {
            var set = new LevelPrefabSet();
            var list = new List<GameObject>();
            // Records each root it is given so the loop below makes all of them prefabs; a child
            // made with Obj, such as the slot's Item, is not added to the list.
            GameObject Keep(GameObject g) { list.Add(g); return g; }

            var battleText = Keep(Prefab("BattleText"));
            Refs<BattleTextRefs>(battleText);
            var floatingText = Keep(Prefab("FloatingText", typeof(RectTransform)));
            Refs<FloatingTextRefs>(floatingText);
            var actionBar = Keep(Prefab("ActionBarProgress", typeof(RectTransform)));
            Refs<ActionBarProgressRefs>(actionBar);
            var slotButton = Keep(Prefab("SlotButton", typeof(RectTransform), typeof(Image), typeof(Button)));
            Refs<SlotButton>(slotButton);
            var dust = Keep(Prefab("Dust", typeof(SpriteRenderer)));
            var stinkyCloud = Keep(Prefab("StinkyCloud", typeof(SpriteRenderer)));
            var interactableProgress = Keep(Prefab("InteractableProgress", typeof(SpriteRenderer)));
            var herb = Keep(ItemPrefab("Herb"));
            var potion = Keep(ItemPrefab("PotionSmall"));

            // The potion bar slot takes its removeButton from its refs. The PotionBarSlot
            // component, not the GameObject, is what the game manager and the charges component
            // receive.
            var slot = Keep(Prefab("PotionBarSlot", typeof(RectTransform), typeof(Image), typeof(Button)));
            var slotRefs = Refs<PotionBarSlotRefs>(slot);
            var slotItem = Obj("Item", slot.transform, typeof(Item_Master), typeof(Item_Data));
            Obj("Image", slotItem.transform, typeof(Image));
            var potionBarSlot = slot.AddComponent<PotionBarSlot>();
            potionBarSlot.removeButton = slotRefs.removeButton;
            set.potionBarSlot = potionBarSlot;
            // The buy button is created without a parent and kept, so it becomes a prefab like the
            // others.
            set.buyPotionSlotButton = Button("BuyPotionSlot", null);
            Keep(set.buyPotionSlotButton.gameObject);

            // Block1 places its coins early and its item late, and Block2 does the reverse (see
            // Block).
            set.blocks = new[] { Keep(Block("Block1", prefabsGold: true)), Keep(Block("Block2", prefabsGold: false)) };
            // Every kept object is passed to MakePrefab before any container entry is added below.
            foreach (var p in list)
            {
                EngineHost.MakePrefab(p);
            }

            var container = Common.Prefabs(kit);
            void Entry(PrefabNames n, GameObject p) => Common.AddPrefab(container, n, p);
            Entry(PrefabNames.BattleText, battleText);
            Entry(PrefabNames.FloatingText, floatingText);
            Entry(PrefabNames.ActionBarProgress, actionBar);
            Entry(PrefabNames.SlotButton, slotButton);
            Entry(PrefabNames.Dust, dust);
            Entry(PrefabNames.StinkyCloud, stinkyCloud);
            Entry(PrefabNames.InteractableProgress, interactableProgress);
            Entry(PrefabNames.Herb, herb);
            Entry(PrefabNames.PotionSmall, potion);
            // Only these nine prefabs are reachable by PrefabNames. The slot, the buy button and
            // the blocks reach their users through the set's fields instead.
            set.container = container;
            return set;
        }

        /// <summary>A pick-up (herb or potion): its item id comes with Item_Master.CallEventSetItemID.</summary>
        static GameObject ItemPrefab(string name)
        {
            // Every pick-up, herb or potion, carries the same item components and sits on
            // ItemLayer (11).
            var go = Obj(name, null, typeof(Item_Master), typeof(Item_Data), typeof(Item_Collision), typeof(Item_Pickup),
                typeof(Item_Appearance), typeof(Item_Sound), typeof(Item_Destroy), typeof(Item_Reset));
            go.layer = ItemLayer;
            var box = go.AddComponent<BoxCollider2D>();
            // The pick-up's collider is a 1 by 1 trigger, so it reports contact without blocking
            // the knight.
            box.isTrigger = true;
            box.size = new Vector2(1, 1);
            Obj("Sprite", go.transform, typeof(SpriteRenderer));
            return go;
        }

        /// <summary>
        /// Creates one coin at x units along its gold spawn point and 1.5 above it, as a trigger on
        /// the item layer.
        /// </summary>
        static GameObject Coin(string name, Transform parent, float x)
        {
            var go = Obj(name, parent, typeof(Item_Master), typeof(Item_Gold), typeof(Item_Collision), typeof(Item_Destroy), typeof(Element_SpawnSettings));
            go.transform.localPosition = new Vector3(x, 1.5f, 0);
            go.layer = ItemLayer;
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(0.8f, 0.8f);
            Obj("Sprite", go.transform, typeof(SpriteRenderer));
            var gold = go.GetComponent<Item_Gold>();
            // The three sprites pair by index with the minimum amounts set on the next line: 1, 5
            // and 10.
            Inspector.Set(gold, "goldSprites", new[] { BlankSprite("coin1"), BlankSprite("coin5"), BlankSprite("coin10") });
            Inspector.Set(gold, "minAmountForSprite", new[] { 1, 5, 10 });
            // Coins spawn at gold points with chance 100 from mile 0 on, with weight 5.
            Inspector.Set(go.GetComponent<Element_SpawnSettings>(), "spawnSettings",
                new ObjectSpawnSettings { spawnPointType = SpawnPointType.Gold, chance = 100, minMile = 0, weight = 5 });
            return go;
        }

        /// <summary>A terrain block: ground collider on the ground layer, hooks with their rulers, spawn points for
        /// gold (a row of coins) and for a herb or potion.</summary>
        static GameObject Block(string name, bool prefabsGold)
        {
            // The block's name is also stored as its blockNumber, so the two prefabs read "Block1"
            // and "Block2" and the crossing block reads "CrossingBlock".
            var go = Obj(name, null, typeof(TerrainBlock_Master), typeof(TerrainBlock_Items),
                typeof(TerrainBlock_Activator), typeof(TerrainBlock_Spawn));
            go.GetComponent<TerrainBlock_Master>().blockNumber = name;
            var ground = Obj("Ground", go.transform);
            ground.layer = GroundLayer;
            var box = ground.AddComponent<BoxCollider2D>();
            // The 20 by 2 ground box offset by (10, -1) spans local x 0 to 20 and y -2 to 0, so
            // the ground's top is the block's own y and its length starts at the block origin.
            box.size = new Vector2(BlockLength, 2f);
            box.offset = new Vector2(BlockLength / 2, -1f);
            var left = Obj("LeftHook", go.transform);
            Obj("Ruler", left.transform);
            var right = Obj("RightHook", go.transform);
            // The right hook lies one block length from the origin, which is where the next
            // block's left hook at local 0 begins.
            right.transform.localPosition = new Vector3(BlockLength, 0, 0);
            Obj("Ruler", right.transform);
            var hooks = go.GetComponent<TerrainBlock_Hooks>();
            Inspector.Set(hooks, "leftHook", left.transform);
            Inspector.Set(hooks, "rightHook", right.transform);
            // The fork hooks are set to an empty array.
            Inspector.Set(hooks, "forkHooks", new ForkHook[0]);

            var goldPoint = Obj("SpawnPoint_Gold", go.transform).AddComponent<BlockSpawnPoint>();
            goldPoint.spawnPointType = SpawnPointType.Gold;
            // The gold point sits at local x 6 in Block1 and at 12 in Block2; its coins at 0, 1.2
            // and 2.4 beyond it put Block1's coins at x 6 to 8.4 and Block2's at 12 to 14.4.
            goldPoint.transform.localPosition = new Vector3(prefabsGold ? 6 : 12, 0, 0);
            var coins = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                coins.Add(Coin("Coin" + i, goldPoint.transform, i * 1.2f));
            }
            // All three coins form a single slot of the gold point.
            Inspector.Set(goldPoint, "spawnPointSlots", new[] { new BlockSpawnPointSlot { objects = coins.ToArray() } });

            var itemPoint = Obj("ItemSpawnPoint", go.transform, typeof(SpriteRenderer)).AddComponent<BlockItemSpawnPoint>();
            // The item point is at x 14 in Block1 and at 4 in Block2, so in either block it stays
            // clear of that block's row of coins.
            itemPoint.transform.localPosition = new Vector3(prefabsGold ? 14 : 4, 1.5f, 0);
            Inspector.Set(itemPoint, "supportObjects", new GameObject[0]);
            return go;
        }

        // ---------------------------------------------------------------- managers

        static GameObject LevelGameManager(SceneKit kit, LevelPrefabSet prefabs)
        {
            // Common.GameManager makes the shared manager object; the components below are added
            // to it, and it later takes the level manager's parts as well.
            var gm = Common.GameManager(kit);
            foreach (var type in new[]
                     {
                         typeof(GameManager_Pause), typeof(GameManager_ApplyGameSettings), typeof(GameManager_Potions),
                         typeof(GameManager_Resurrect), typeof(GameManager_ActionBar), typeof(GameManager_FloatingText),
                         typeof(GameManager_DeviceSleep), typeof(GameManager_Ads), typeof(GameManager_Events),
                     })
            {
                gm.AddComponent(type);
            }
            // GameManager_Potions receives the PotionBarSlot component from the prefab set as its
            // slot prefab.
            Inspector.Set(gm.GetComponent<GameManager_Potions>(), "PotionBarSlotPrefab", prefabs.potionBarSlot);
            Common.Services(kit);
            Common.Inventory(kit);
            return gm;
        }

        /// <summary>The level manager's parts sit on the GameManager object, as the scripts imply (LevelManager_PlayNextLevel
        /// finds GameManager_Courage on its own object).</summary>
        static void LevelManager(SceneKit kit, LevelPrefabSet prefabs, GameObject lm)
        {
            // Here lm is the game manager object passed in by Level, so every LevelManager
            // component sits beside the GameManager components.
            foreach (var type in new[]
                     {
                         typeof(LevelManager_Master), typeof(LevelManager_Score), typeof(LevelManager_Mileage),
                         typeof(LevelManager_LevelLoaded), typeof(LevelManager_PrepareLevel), typeof(LevelManager_LevelObjectives),
                         typeof(LevelManager_LevelCharges), typeof(LevelManager_LevelResults), typeof(LevelManager_LevelComplete),
                         typeof(LevelManager_LevelFailed), typeof(LevelManager_RestartGame), typeof(LevelManager_PlayNextLevel),
                         typeof(LevelManager_InitCharacters),
                     })
            {
                lm.AddComponent(type);
            }
            var charges = lm.GetComponent<LevelManager_LevelCharges>();
            // The charges component starts with an empty slot list, plus the slot and buy-button
            // prefabs from the set.
            charges.slots = new List<PotionBarSlot>();
            Inspector.Set(charges, "potionBarSlotPrefab", prefabs.potionBarSlot);
            Inspector.Set(charges, "buyPotionSlotButtonPrefab", prefabs.buyPotionSlotButton);
            var results = lm.GetComponent<LevelManager_LevelResults>();
            // The results settings: the score counter runs for 1 second with a 0.2 text punch, and
            // the text colours are yellow for highscoreTextColor and white for
            // lastHighscoreTextColor.
            results.scoreCounterDuration = 1f;
            results.textPunchSize = 0.2f;
            results.highscoreTextColor = Color.yellow;
            results.lastHighscoreTextColor = Color.white;
            // The final screen is an inactive root object, and only its Animator is handed to
            // LevelManager_LevelComplete.
            var finalScreen = Obj("FinalScreen", null, typeof(Image), typeof(Button), typeof(Animator));
            finalScreen.SetActive(false);
            Inspector.Set(lm.GetComponent<LevelManager_LevelComplete>(), "finalScreenAnimator", finalScreen.GetComponent<Animator>());
        }

        // ---------------------------------------------------------------- characters

        static GameObject Knight()
        {
            var knight = Obj("Knight");
            // The knight is tagged "Player" and placed on layer 10.
            knight.tag = "Player";
            knight.layer = PlayerLayer;
            var box = knight.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.8f, 1.6f);
            box.offset = new Vector2(0, 0.8f);
            var body = knight.AddComponent<Rigidbody2D>();
            // The body is kinematic, so gravity and forces do not move it; Controller2D's mask of
            // 256 limits its collisions to the ground layer.
            body.bodyType = RigidbodyType2D.Kinematic;
            var controller = knight.AddComponent<Controller2D>();
            controller.collisionMask = 1 << GroundLayer;
            foreach (var type in new[]
                     {
                         typeof(Player_Master), typeof(Player_Attributes), typeof(Player_ItemFeatures), typeof(Player_Buffs),
                         typeof(Player_Modifiers), typeof(Player_Controller), typeof(Player_Speed), typeof(Player_Jump),
                         typeof(Player_Input), typeof(Player_Die), typeof(Player_Disable), typeof(Player_Health),
                         typeof(Player_Attack), typeof(Player_UpdateUI), typeof(Player_Interactive), typeof(Player_Path),
                         typeof(Player_Resurrect), typeof(Player_Sounds), typeof(Player_Stun), typeof(Player_TakeDamage),
                         typeof(Player_Torch), typeof(Player_BattleText),
                     })
            {
                knight.AddComponent(type);
            }
            // The start point (1, 1.5) lies over the tutorial block laid at x 0 to 20.
            knight.transform.position = new Vector3(1, 1.5f, 0);

            // the animator sits on the Graphics child, whose rotation Player_Controller rocks: the relay hands its clip events on
            var graphics = Obj("Graphics", knight.transform, typeof(SpriteRenderer));
            var animator = graphics.AddComponent<Animator>();
            graphics.AddComponent<KnightAnimationEvents>();
            var dust = graphics.AddComponent<PlayerDust>();
            // The two foot points are children of Graphics, so they move with the rocked sprite;
            // PlayerDust gets both.
            dust.leftFoot = Obj("LeftFoot", graphics.transform).transform;
            dust.rightFoot = Obj("RightFoot", graphics.transform).transform;
            // The animator gets its states and transitions from the table KnightClips builds.
            EngineHost.SetAnimatorClips(animator, KnightClips());

            var torch = knight.GetComponent<Player_Torch>();
            // The fire anchor hangs from Graphics, while the torch's particle system is a child of
            // the knight's root.
            torch.fireAnchor = Obj("FireAnchor", graphics.transform).transform;
            torch.torch = Obj("Torch", knight.transform).AddComponent<ParticleSystem>();
            Inspector.Set(knight.GetComponent<Player_Die>(), "dieParticle", Obj("DieParticle", knight.transform).AddComponent<ParticleSystem>());
            // The resurrection effect is a child object of the knight, passed through the
            // component's effect-prefab field.
            Inspector.Set(knight.GetComponent<Player_Resurrect>(), "ressurectionEffectPrefab", Obj("ResurrectionEffect", knight.transform));
            Inspector.Set(knight.GetComponent<Player_Sounds>(), "stepSounds", new[] { Common.Clip("Step1"), Common.Clip("Step2") });
            Inspector.Set(knight.GetComponent<Player_Sounds>(), "landingSounds", new[] { Common.Clip("Landing") });
            Inspector.Set(knight.GetComponent<Player_Jump>(), "sounds", new[] { Common.Clip("Jump") });
            Inspector.Set(knight.GetComponent<Player_Die>(), "sounds", new[] { Common.Clip("Die") });
            Inspector.Set(knight.GetComponent<Player_TakeDamage>(), "sounds", new[] { Common.Clip("Hurt") });
            Inspector.Set(knight.GetComponent<Player_Attack>(), "sounds", new[] { Common.Clip("Attack") });

            // The shadow's mask is also 256, so it only looks at the ground layer.
            var shadow = Obj("Shadow", knight.transform, typeof(SpriteRenderer)).AddComponent<PlayerShadow>();
            shadow.collisionMask = 1 << GroundLayer;
            return knight;
        }

        /// <summary>The knight's animator states (the art is left out): their clip events and the State values entering them.</summary>
        static AnimatorClipTable KnightClips()
        {
            // Every event method named in this table is one of the five methods of
            // KnightAnimationEvents, which sits on the same Graphics child as the animator.
            var table = new AnimatorClipTable()
                .AddState("Idle", 1f, true, null)
                .AddState("Run", 0.6f, true, null, (0.15f, "PlayStepsSound"), (0.45f, "PlayStepsSound"))
                .AddState("Jump", 0.3f, false, null)
                .AddState("Fall", 0.3f, true, null)
                .AddState("Land", 0.1f, false, "Run", (0f, "PlayLandingSound"))
                .AddState("Attack", 0.4f, false, "Run", (0.2f, "CallEventAttack"), (0.4f, "CallEventEndAttack"))
                .AddState("Stun", 1f, true, null)
                .AddState("Die", 1f, false, null, (0.8f, "CallEventShowDeathEffect"))
                .AddState("Interact", 1f, true, null)
                .AddState("Search", 1f, true, null);
            // Nine of the ten states are entered from values of the integer parameter "State";
            // Land is the only one with no State value.
            string state = "State";
            table.WhenInt(state, AnimConstants.KnightStates.Idle, "Idle")
                 .WhenInt(state, AnimConstants.KnightStates.Run, "Run")
                 .WhenInt(state, AnimConstants.KnightStates.Jump, "Jump")
                 .WhenInt(state, AnimConstants.KnightStates.Fall, "Fall")
                 .WhenInt(state, AnimConstants.KnightStates.Attack, "Attack")
                 .WhenInt(state, AnimConstants.KnightStates.Stun, "Stun")
                 .WhenInt(state, AnimConstants.KnightStates.Die, "Die")
                 .WhenInt(state, AnimConstants.KnightStates.Interact, "Interact")
                 .WhenInt(state, AnimConstants.KnightStates.Search, "Search");
            return table;
        }

        /// <summary>
        /// The dragon starts 12 units behind the knight and 1 above it; with the knight at (1, 1.5)
        /// that is (-11, 2.5).
        /// </summary>
        static GameObject Dragon(Vector3 knightPosition)
        {
            var dragon = Obj("Dragon");
            dragon.tag = "Dragon";
            dragon.layer = DragonLayer;
            dragon.transform.position = knightPosition + new Vector3(-12, 1, 0);
            var box = dragon.AddComponent<BoxCollider2D>();
            box.size = new Vector2(3, 2);
            var body = dragon.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            var head = Obj("Head", dragon.transform, typeof(SpriteRenderer));
            head.transform.localPosition = new Vector3(2, 0.5f, 0);
            var animator = dragon.AddComponent<Animator>(); // its clip events call Dragon_Master's methods
            Obj("Flame", head.transform).AddComponent<ParticleSystem>();
            foreach (var type in new[]
                     {
                         typeof(Dragon_Master), typeof(Dragon_FollowPath), typeof(Dragon_Attack), typeof(Dragon_Flame),
                         typeof(Dragon_Grow), typeof(Dragon_Sounds), typeof(Dragon_Disable), typeof(Dragon_Sleep),
                     })
            {
                dragon.AddComponent(type);
            }
            // The dragon starts asleep. LevelEnd adds a DragonEnablePoint trigger to every block
            // prefab.
            dragon.GetComponent<Dragon_Sleep>().sleeping = true;
            // Its runaway collision mask also covers only the ground layer.
            dragon.GetComponent<Dragon_FollowPath>().runawayCollisionMask = 1 << GroundLayer;
            Inspector.Set(dragon.GetComponent<Dragon_Sounds>(), "stepSounds", new[] { Common.Clip("DragonStep") });
            // These two clips hold only until LevelEnd replaces the array with three clips.
            Inspector.Set(dragon.GetComponent<Dragon_Sounds>(), "dragonSounds", new[] { Common.Clip("Roar"), Common.Clip("Fire") });
            // Idle, Run and Fly follow the integer State parameter, while Attack and Grow are
            // entered only through triggers of the same names.
            EngineHost.SetAnimatorClips(animator, new AnimatorClipTable()
                .AddState("Idle", 1f, true, null)
                .AddState("Run", 0.8f, true, null, (0.4f, "CallEventPlayStepSound"))
                .AddState("Fly", 1f, true, null)
                .AddState("Attack", 1f, false, "Run", (0.3f, "CallEventAttack"), (1f, "CallEventEndAttack"))
                .AddState("Grow", 1.5f, false, "Run", (0.5f, "CallEventGrow"))
                .WhenInt("State", AnimConstants.DragonStates.Idle, "Idle")
                .WhenInt("State", AnimConstants.DragonStates.Run, "Run")
                .WhenInt("State", AnimConstants.DragonStates.Fly, "Fly")
                .WhenTrigger("Attack", "Attack")
                .WhenTrigger("Grow", "Grow"));
            return dragon;
        }

        static void LevelCamera(SceneKit kit)
        {
            var cameraObject = kit.MainCamera.gameObject;
            // Orthographic size 7 shows 14 units vertically, and the camera starts at (0, 3) at z
            // -10, in front of the scene at z 0.
            kit.MainCamera.orthographicSize = 7f;
            cameraObject.transform.position = new Vector3(0, 3, -10);
            cameraObject.AddComponent<EZCameraShake.CameraShaker>();
            var follow = cameraObject.AddComponent<SmoothFollowOrto>();
            Inspector.Set(follow, "isOrthographicCamera", true);
            // SmoothFollowOrto uses this offset of 4 units ahead and 3 up, keeping the -10 depth.
            follow.cameraOffset = new Vector3(4, 3, -10);
        }

        static GameObject Terrain(Transform knight, LevelPrefabSet prefabs)
        {
            // The terrain root carries both the master and the generator; the generator parents
            // its blocks under the Blocks child.
            var terrain = Obj("Terrain", null, typeof(Terrain_Master), typeof(Terrain_Generator));
            var parent = Obj("Blocks", terrain.transform);
            var generator = terrain.GetComponent<Terrain_Generator>();
            Inspector.Set(generator, "terrainParent", parent.transform);
            Inspector.Set(generator, "trackObject", knight);
            // The per-level entry type is read through reflection, from the element type of the
            // generator's terrainBlocksByLevel array field, so an array of it can be built here.
            var byLevelType = Inspector.Field(typeof(Terrain_Generator), "terrainBlocksByLevel").FieldType.GetElementType();
            // The array gets one entry for each level of an episode, GameState.LevelsPerEpisode in
            // all.
            var levels = Array.CreateInstance(byLevelType, GameState.LevelsPerEpisode);
            // Masters() is called once per level, so each level entry gets its own arrays.
            TerrainBlock_Master[] Masters() => Array.ConvertAll(prefabs.blocks, b => b.GetComponent<TerrainBlock_Master>());
            for (int i = 0; i < levels.Length; i++)
            {
                var byLevel = Activator.CreateInstance(byLevelType);
                // Each level lists both block prefabs, each with spawnChance 50 and minimum spawn
                // distance 0.
                Inspector.Set(byLevel, "terrainBlocks", Array.ConvertAll(Masters(), m => new TerrainBlockSlot { terrainBlockMaster = m, spawnChance = 50, minSpawnDistance = 0 }));
                levels.SetValue(byLevel, i);
            }
            Inspector.Set(generator, "terrainBlocksByLevel", levels);
            var first = prefabs.blocks[0].GetComponent<TerrainBlock_Master>();
            // Recipe and crossing blocks start as three copies of the first block; LevelEnd later
            // swaps the crossing array for the real crossing block.
            Inspector.Set(generator, "recipeBlocks", new[] { first, first, first });
            Inspector.Set(generator, "crossingBlocks", new[] { first, first, first });
            return terrain;
        }

        // ---------------------------------------------------------------- UI

        static void LevelUI(SceneKit kit)
        {
            var canvas = kit.Canvas;
            // the prepare window (objectives, scroll and potion choice) with its Continue button
            var objectives = Common.Window("ObjectivesWindow", canvas).gameObject.AddComponent<ObjectivesWindowRefs>();
            objectives.continueButton = Common.Button("Continue", objectives.transform, "Continue");
            objectives.buttonScrollLeft = Common.Button("ScrollLeft", objectives.transform, "<");
            objectives.buttonScrollRight = Common.Button("ScrollRight", objectives.transform, ">");
            objectives.selectedScrollItem = Common.InventoryItem(Common.Rect("SelectedScroll", objectives.transform));
            objectives.itemsContainer = Common.Rect("Items", objectives.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
            objectives.itemsLayoutGroup = Common.Rect("Content", objectives.itemsContainer.transform, typeof(HorizontalLayoutGroup)).GetComponent<HorizontalLayoutGroup>();
            objectives.potionBar = Common.Rect("PotionSlots", objectives.transform, typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>();
            kit.Register(Common.Deep(objectives));

            var info = Common.Rect("InfoPanel", canvas).gameObject.AddComponent<InfoPanelRefs>();
            // ActiveScroll is an item object with its own image; LevelEnd later adds
            // Item_ResurrectionScroll to it through InfoPanelRefs.
            var scroll = Common.Rect("ActiveScroll", info.transform, typeof(Item_Master), typeof(Item_Data), typeof(Item_DestroyScroll));
            Common.Rect("Image", scroll, typeof(Image));
            info.activeScroll = scroll.GetComponent<Item_Master>();
            // The miles text starts at "0 m".
            info.milesText = Common.Text("Miles", info.transform, "0 m");
            kit.Register(Common.Deep(info));

            // GameManager_Potions lays the slots out with the GridLayoutGroup on the refs' own object
            var potionBar = Common.Rect("PotionBar", canvas, typeof(CanvasGroup), typeof(GridLayoutGroup)).gameObject.AddComponent<PotionBarRefs>();
            potionBar.potionBar = (RectTransform)potionBar.transform;
            potionBar.potionBarCanvasGroup = potionBar.GetComponent<CanvasGroup>();
            kit.Register(potionBar);

            var gui = Common.Rect("LevelGUI", canvas).gameObject.AddComponent<LevelGUIElementsRefs>();
            var pause = Common.Button("GoToPlayMenu", gui.transform, "Pause");
            gui.pauseButton = pause.GetComponent<Button>();
            gui.pauseButtonRectTransform = (RectTransform)pause.transform;
            gui.countdown = Common.Text("Countdown", gui.transform);
            kit.Register(Common.Deep(gui));
            // The level GUI is registered first and then hidden.
            gui.gameObject.SetActive(false);

            // the play window: pause menu and results
            var playElement = Common.Window("PlayWindow", canvas);
            var play = playElement.gameObject.AddComponent<PlayWindowRefs>();
            play.titleText = Common.Text("Title", play.transform);
            play.resultsScroll = kit.Refs<ResultsScrollRefs>("ResultsScroll", play.transform);
            play.buttonsPanel = Common.Rect("Buttons", play.transform).gameObject;
            // Each play button gets its own "<name> Group" parent; LevelEnd hides the NextLevel
            // button through that parent.
            UIButton PlayButton(string buttonName) => Common.Button(buttonName, Common.Rect(buttonName + " Group", play.buttonsPanel.transform), buttonName);
            play.backButton = Common.BackButton(play.buttonsPanel.transform);
            play.nextLevelButton = PlayButton("NextLevel");
            play.shareButton = PlayButton("Share");
            play.replayButton = PlayButton("Replay");
            play.playAgainButton = PlayButton("RestartLevel");
            play.menuButton = PlayButton("GoToLevelSelectFromGame");
            play.settingsButton = PlayButton("GoToSettings");
            kit.Register(Common.Deep(play));
            // the DoozyUI inspector: the pause button opens the play window; its Back button closes it
            Common.Opens(pause, playElement);

            var settings = Common.SettingsWindow(kit);
            // The play window's settings button opens the shared settings window.
            Common.Opens(play.settingsButton, settings.settingsWindow);
            // Only the resurrection window object is made here; LevelEnd fills in its countdown,
            // slider and buttons through kit.Get.
            kit.Window<ResurrectionWindowRefs>("ResurrectionWindow");
            Common.LoadOverlay(kit);
            Common.ScreenOverlay(kit);
            Common.Dialogs(kit);
            Common.ResourceShopWindow(kit);
            Common.InventoryWindow(kit);
            // The level elements refs are created without a parent.
            kit.Refs<LevelElementsRefs>("LevelElements", null);
        }
    }

    /// <summary>The clip events of the knight's animator (on its Graphics child) handed to Player_Master.</summary>
    public class KnightAnimationEvents : MonoBehaviour
    {
        /// <summary>
        /// The player is looked up through the singleton on every call, so the relay keeps no
        /// reference and needs nothing set in the inspector.
        /// </summary>
        static Player_Master Player => MasterSingleton<Player_Master>.Instance;
        public void CallEventAttack() => Player.CallEventAttack();
        public void CallEventEndAttack() => Player.CallEventEndAttack();
        public void CallEventShowDeathEffect() => Player.CallEventShowDeathEffect();
        /// <summary>
        /// These two methods carry the names used in KnightClips and pass the calls on to
        /// Player_Master's CallEvent methods.
        /// </summary>
        public void PlayStepsSound() => Player.CallEventPlayStepsSound();
        public void PlayLandingSound() => Player.CallEventPlayLandingSound();
    }
}
