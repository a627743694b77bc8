// The host's part: what a level scene holds for the end of a run: the dragon's wake and grow points in the terrain
// blocks (with a trap the dragon's roar sets off), the crossing block the generator lays when the knight has the
// level's keys, the resurrection window, the results scroll and buttons, and the achievements' ids.
using MelteVan;
using UnityEngine;
using UnityEngine.UI;
using static Example.Builder;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>Called after the terrain is built and before the tutorial's blocks are laid (they are copies of the block prefabs).</summary>
        static void LevelEnd(SceneKit kit, LevelPrefabSet prefabs)
        {
            foreach (var block in prefabs.blocks)
            {
                DragonEnablePoint(block.transform);
            }
            DragonGrowPoint(prefabs.blocks[1].transform); // Block2, a plain block

            var crossing = CrossingBlock();
            var generator = Object.FindObjectOfType<Terrain_Generator>(true);
            Inspector.Set(generator, "crossingBlocks", new[] { crossing, crossing, crossing });

            ResurrectionWindow(kit.Get<ResurrectionWindowRefs>());
            // the active scroll holds the scroll scripts; each one answers for its own scroll (by slug)
            var activeScroll = kit.Get<InfoPanelRefs>().activeScroll.gameObject;
            if (activeScroll.GetComponent<Item_ResurrectionScroll>() == null)
            {
                activeScroll.AddComponent<Item_ResurrectionScroll>();
            }
            var play = kit.Get<PlayWindowRefs>();
            var results = play.resultsScroll;
            results.episodeText = Common.Text("Episode", results.transform);
            results.levelMilesText = Common.Text("Miles", results.transform);
            results.highMilesText = Common.Text("Best", results.transform);
            // the next level button shows on a completed level only
            play.nextLevelButton.transform.parent.gameObject.SetActive(false);

            // the dragon's sounds by the index its scripts play: 1 the roar as it grows, 2 the fire
            Inspector.Set(Object.FindObjectOfType<Dragon_Sounds>(true), "dragonSounds", new[] { Common.Clip("DragonWake"), Common.Clip("Roar"), Common.Clip("Fire") });

            var achievements = Object.FindObjectOfType<Achievements_Master>(true);
            foreach (var name in new[] { "Invulnerable", "Invulnerable perfectionist", "Gold bag", "Golden fever", "Stone Head", "Diver", "Treasure Hunter" })
            {
                achievements.achievements.Add(new Achievement { name = name, googleResourceID = "achievement_" + name.ToLowerInvariant().Replace(' ', '_') });
            }
        }

        /// <summary>A trigger across the block that wakes the dragon when the knight runs into it.</summary>
        static void DragonEnablePoint(Transform block)
        {
            var point = Obj("DragonEnablePoint", block, typeof(DragonEnablePoint));
            point.transform.localPosition = new Vector3(BlockLength / 2, 0, 0);
            var box = point.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1, 20);
        }

        /// <summary>A trigger the dragon flies into: it stops, grows and breathes fire; a trap in the block goes off at the roar.</summary>
        static void DragonGrowPoint(Transform block)
        {
            var point = Obj("DragonGrowPoint", block, typeof(DragonGrowPoint));
            point.transform.localPosition = new Vector3(4, 0, 0);
            var grow = point.GetComponent<DragonGrowPoint>();
            grow.breatheFire = true;
            grow.stopTime = 1f;
            var box = point.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1, 30);

            var trap = Obj("GrowTrap", block, typeof(Trap_Master), typeof(Trap_Activator), typeof(SpriteRenderer));
            trap.transform.localPosition = new Vector3(16, 6, 0);
            trap.GetComponent<Trap_Activator>().activationMethod = TrapActivationMethod.DragonGrow;
        }

        /// <summary>A block with the crossing to the next level: holding stop on it for timeToActivate uses the level's keys.</summary>
        static TerrainBlock_Master CrossingBlock()
        {
            var block = Block("CrossingBlock", prefabsGold: false);
            var crossing = Obj("Crossing", block.transform, typeof(SpriteRenderer), typeof(Interactable_Master), typeof(Interactable_Collision),
                typeof(Interactable_Progress), typeof(Interactable_Crossing));
            crossing.transform.localPosition = new Vector3(BlockLength / 2, 0, 0);
            var box = crossing.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(3, 3);
            box.offset = new Vector2(0, 1.5f);
            crossing.GetComponent<Interactable_Progress>().progressIcon = BlankSprite("crossing");
            var glow = Obj("SymbolGlow", crossing.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            var component = crossing.GetComponent<Interactable_Crossing>();
            component.symbolGlow = new[] { glow };
            Inspector.Set(component, "crossingSound", Common.Clip("Crossing"));
            EngineHost.MakePrefab(block);
            return block.GetComponent<TerrainBlock_Master>();
        }

        /// <summary>The resurrection window: countdown, the knight's position, Resurrect (crystals) and the ad's button in a panel, Back.</summary>
        static void ResurrectionWindow(ResurrectionWindowRefs window)
        {
            window.countdownText = Common.Text("Countdown", window.transform);
            window.playerPositionSlider = Common.Rect("PlayerPosition", window.transform, typeof(Slider)).GetComponent<Slider>();
            var buttons = Common.Rect("Buttons", window.transform);
            window.resurrectButton = Common.Button("Resurrect", buttons);
            window.resurrectButtonText = Common.Text("Text", window.resurrectButton.transform);
            window.resurrectForAdsButton = Common.Button("ResurrectForAds", buttons, "Watch an ad");
            window.backButton = Common.BackButton(window.transform);
        }
    }
}
