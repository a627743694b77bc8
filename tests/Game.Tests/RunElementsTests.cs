/*
 * Exercises what the knight meets during an Episode1 run by driving the real game through the Play
 * helpers. Each case starts a run, often loading potions in the prepare window first. It then
 * finds the next element with Ahead, runs to it with RunUntil and checks inventory, save data,
 * buffs, health, animators or time scale. Must and State turn a failed wait into a message that
 * carries the knight's position, movement flags and the active terrain blocks. Potion cases click
 * PotionBarSlot buttons found through RunSlots. xUnit builds a new instance for each case, and
 * Dispose ends that case's session.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using MelteVan;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>What the knight meets on a run in Episode1 (jobs J7 to J12): pick-ups, traps, obstacles, chests,
    /// the obelisk and the life stone, buffs and the potion bar; reached as the game reaches them.</summary>
    public class RunElementsTests : IDisposable
    {
        /// <summary>
        /// Called after every case on its own instance, so each session is ended before the next
        /// case's StartEpisode1 resets the engine.
        /// </summary>
        public void Dispose() => Session.End();


        /// <summary>The knight and the blocks around him, for the message of a wait that fails.</summary>
        static string State()
        {
            var c = Knight.GetComponent<Player_Controller>();
            // Invariant formatting keeps the decimal point fixed in the message. The block list
            // holds only active TerrainBlock_Master objects, as name@x, sorted by their LeftHook
            // x.
            return FormattableString.Invariant($"knight x={KnightX:0.00} y={Knight.transform.position.y:0.00} v={c.velocity} hp={Health} below={Body.collisions.below} right={Body.collisions.right} ahead={Body.collisions.destructableAhead} stopped={c.stopped} stunned={c.stunned} attack={c.attack} dead={c.almostDead} t={Time.time:0.0} scale={Time.timeScale} paused={GameManager_Pause.gamePaused} ")
                + string.Join(",", UnityEngine.Object.FindObjectsOfType<TerrainBlock_Master>().Where(b => b.gameObject.activeInHierarchy).OrderBy(b => b.LeftHook.x).Select(b => b.name + "@" + b.LeftHook.x));
        }

        /// <summary>
        /// Does nothing when ok is true. Otherwise it fails with the description followed by the
        /// current State snapshot.
        /// </summary>
        static void Must(bool ok, string what = "")
        {
            if (!ok)
            {
                Assert.Fail(what + " " + State());
            }
        }

        /// <summary>The nearest active T at least `margin` ahead of the knight, running on until one is there.</summary>
        static T Ahead<T>(float margin = 3f, Func<T, bool> where = null) where T : Component
        {
            T found = null;
            // The lambda assigns found on every check, so when RunUntil returns true, found holds
            // the match from the last check. Example: with margin 3 and the knight at x = 10, only
            // objects past x = 13 count, and of those the one with the smallest x wins. If none
            // shows up within RunUntil's 40 seconds, Must fails.
            Must(RunUntil(() => (found = UnityEngine.Object.FindObjectsOfType<T>()
                .Where(c => c.gameObject.activeInHierarchy && c.transform.position.x > KnightX + margin && (where == null || where(c)))
                .OrderBy(c => c.transform.position.x).FirstOrDefault()) != null), "a " + typeof(T).Name + " ahead");
            return found;
        }

        /// <summary>Runs to X and holds stop there for the given time.</summary>
        static void HoldStopAt(float x, float seconds)
        {
            // On the way, RunUntil breaks any obstacle. Holding S afterwards lasts the given time,
            // and S is released before returning.
            Must(RunUntil(() => KnightX >= x), "reached " + x);
            Host.Press("S");
            Host.Wait(seconds);
            Host.Release("S");
        }

        // ---------------------------------------------------------------- J7

        [Fact]
        public void J7_HerbPickedUpGoesIntoTheInventoryOnceWithScoreAndEvent()
        {
            StartRun();
            var picked = new System.Collections.Generic.List<Item>();
            int score = -1;
            bool justPicked = false;
            // The justPicked flag pairs each score event with a pickup just before it. A score
            // event that does not follow a pickup only clears the flag, so unrelated score
            // increases are not recorded.
            Level.EventItemPickedUp += item => { picked.Add(item); justPicked = true; };
            Level.EventIncreaseScore += s => { if (justPicked) score = s; justPicked = false; };
            // Only pickups whose item is of type Ingredient qualify, at least one unit ahead.
            var herb = Ahead<Item_Pickup>(1f, p => p.GetComponent<Item_Data>().itemStack.item.itemType == ItemTypes.Ingredient);
            var item = herb.GetComponent<Item_Data>().itemStack.item;
            int touched = 0;
            // This counter follows only this one object, whereas EventItemPickedUp fires for every
            // item the knight picks up.
            herb.GetComponent<Item_Master>().EventPickUpItem += () => touched++;
            int before = Inventory.GetItemAmount(item);
            // Clearing here drops items picked up while Ahead was running toward the herb.
            picked.Clear();
            Must(RunUntil(() => touched > 0, 25), "picked up");
            Assert.Equal(item, picked.Last());
            Assert.Equal(item.score, score);
            // The inventory grows by every pickup of the same item since the clear, which includes
            // the herb and any duplicates met on the way.
            Assert.Equal(before + picked.Count(p => p == item), Inventory.GetItemAmount(item));
            float at = herb.transform.position.x;
            Host.Wait(1f);
            // A second later the counter is still 1, so the pickup event fired only once for this
            // object.
            Assert.Equal(1, touched);
            // back in the pool, or already spawned again on a block ahead
            Assert.True(!herb.gameObject.activeInHierarchy || herb.transform.position.x > at + 10, "the item is recycled");
        }

        [Fact]
        public void J7_PotionMarkedUseOnPickupActsAtOnce()
        {
            // The settings are changed between StartEpisode1 and ContinueRun, so they are in place
            // before the run spawns its items.
            StartEpisode1();
            // the level's item spawn points give potions only (one in five otherwise)
            Settings.spawnSettings.HerbsSpawnSettings.potionSpawnChance = 101;
            ContinueRun();
            Item_Pickup potion = null;
            // Unlike Ahead, this search does not require the pickup to be active, and it takes the
            // first match found rather than the nearest.
            Must(RunUntil(() => (potion = UnityEngine.Object.FindObjectsOfType<Item_Pickup>().FirstOrDefault(p => p.transform.position.x > KnightX + 1
                && p.GetComponent<Item_Data>().itemStack.item.useOnPickup)) != null, 40), "a potion on the way");
            var item = potion.GetComponent<Item_Data>().itemStack.item;
            // The pickup carries a component of the item's own script type.
            Assert.NotNull(potion.GetComponent(item.ItemScriptType));
            bool picked = false;
            Level.EventItemPickedUp += i => picked |= i == item;
            Must(RunUntil(() => picked, 25), "picked up");
            // An amount of 0 means the potion acted at once instead of being stored.
            Assert.Equal(0, Inventory.GetItemAmount(item));
            // Only a potion with a positive usingTime is expected to leave a bonus on the knight.
            if (item.usingTime > 0)
            {
                Assert.NotEmpty(Knight.Bonuses);
            }
        }

        [Fact]
        public void J7_RecipeNoteAtTheRecipeMileOpensTheRecipeAndFliesToTheKnight()
        {
            StartRun();
            var note = Ahead<Item_Recipe>(1f);
            // Single throws unless exactly one recipe opens at episode 1, level 1.
            var recipe = Settings.alchemyRecipes.recipes.Single(r => r.openOnEpisode == 1 && r.openOnLevel == 1);
            // The note is not placed before the recipe's mile.
            Assert.True(note.transform.position.x >= recipe.openOnMiles);
            Assert.DoesNotContain(GameState.saveData.openedAlchemyRecipes, r => r.recipeID == recipe.itemRecipe.itemID);
            Must(RunUntil(() => GameState.saveData.openedAlchemyRecipes.Any(r => r.recipeID == recipe.itemRecipe.itemID), 25), "the note is picked up");
            // The opened recipe is already written to the stored save string, not only held in
            // memory.
            Assert.Contains($"\"recipeID\":{recipe.itemRecipe.itemID}", PlayerPrefs.GetString("SaveString"));
            var sprite = note.GetComponentInChildren<SpriteRenderer>();
            Assert.True(Host.WaitUntil(() => !sprite.enabled, 3), "the note flies to the knight and goes");
        }

        [Fact]
        public void J7_GoldCountsTimesTheGreedValue()
        {
            // One of item 106 goes into the inventory, and it is loaded into the potion bar while
            // the prepare window is open.
            StartEpisode1(null, (106, 1));
            LoadPotion(106, 1);
            ContinueRun();
            Ahead<Item_Gold>(2f);
            int gold = GameState.saveData.goldQuantity;
            Must(RunUntil(() => GameState.saveData.goldQuantity > gold, 25));
            // The first gold pickup, taken without any buff, gives the plain amount.
            int plain = GameState.saveData.goldQuantity - gold;

            // The bar's only filled slot is clicked, and a Greed bonus is expected afterwards.
            RunSlots().Single(s => s.item != null).GetComponent<Button>().onClick.Invoke();
            Assert.Contains(Knight.Bonuses, b => b.buffType == BuffTypes.Greed);
            Ahead<Item_Gold>(2f);
            gold = GameState.saveData.goldQuantity;
            Must(RunUntil(() => GameState.saveData.goldQuantity > gold, 25));
            // With Greed active, the next pickup must pay exactly twice the plain amount; for
            // example, a plain 5 means 10. This relies on each gold pickup paying the same plain
            // amount.
            Assert.Equal(plain * 2, GameState.saveData.goldQuantity - gold);
        }

        // ---------------------------------------------------------------- J8

        [Fact]
        public void J8_SpikesDamageOnContactAndMudSlowsUntilLeft()
        {
            StartRun();
            var spikes = Ahead<Trap_Spikes>();
            int health = Health;
            Must(RunUntil(() => KnightX > spikes.transform.position.x + 1, 25));
            // Passing the spikes costs exactly 10 health.
            Assert.Equal(health - 10, Health);

            var mud = Ahead<Trap_MudPool>();
            float speed = Knight.Speed;
            Must(RunUntil(() => KnightX > mud.transform.position.x + 1, 25));
            Assert.Contains(Knight.Modifiers, m => m.buffType == BuffTypes.Speed && m.value < 0);
            // In the mud the speed drops below half of what it was before.
            Assert.True(Knight.Speed < speed * 0.5f, "slowed in the mud");
            // Five units past the mud, the modifier list is empty again and the speed is back.
            Must(RunUntil(() => KnightX > mud.transform.position.x + 5, 25));
            Assert.Empty(Knight.Modifiers);
            Assert.True(Knight.Speed >= speed, "the modifiers go when he leaves");
        }

        [Fact]
        public void J8_OnSlickGroundTheKnightCanNeitherStopNorJump()
        {
            StartRun();
            var slick = Ahead<Trap_SlickGround>();
            // Half a unit onto the slick ground is enough for both bonuses to be present.
            Must(RunUntil(() => KnightX > slick.transform.position.x + 0.5f, 25));
            Assert.Contains(Knight.Bonuses, b => b.buffType == BuffTypes.CanNotStop);
            Assert.Contains(Knight.Bonuses, b => b.buffType == BuffTypes.CanNotJump);
            float x = KnightX, y = Knight.transform.position.y;
            Host.Press("S");
            Host.Wait(0.2f);
            Host.Release("S");
            // Holding stop for 0.2 s still leaves the knight more than one unit further on.
            Assert.True(KnightX > x + 1, "holding stop does not stop him");
            Tap("Space");
            Host.Wait(0.1f);
            Assert.True(Knight.transform.position.y <= y + 0.01f, "no jump");
            // Only 5 s are allowed here to get five units past the slick ground. After that, both
            // bonus and modifier lists must be empty.
            Must(RunUntil(() => KnightX > slick.transform.position.x + 5, 5));
            Assert.Empty(Knight.Bonuses);
            Assert.Empty(Knight.Modifiers);
        }

        [Fact]
        public void J8_RemoteActivatorSetsOffItsTrapWhenTheKnightPasses()
        {
            StartRun();
            // Only an activator whose first trap master has Trap_SpikeHoles qualifies.
            var activator = Ahead<RemoteTrapActivator>(3f, a => a.trapMasters[0].GetComponent<Trap_SpikeHoles>() != null);
            var holes = activator.trapMasters[0].GetComponentInChildren<Animator>();
            // The spike holes' animator State is 0 until the knight passes the activator. After
            // that it goes to 1 within 0.5 s and then to 2 within 1.5 s.
            Assert.Equal(0, holes.GetInteger("State"));
            Must(RunUntil(() => KnightX > activator.transform.position.x + 0.5f, 25));
            Assert.True(Host.WaitUntil(() => holes.GetInteger("State") == 1, 0.5f), "the spike holes come up");
            Assert.True(Host.WaitUntil(() => holes.GetInteger("State") == 2, 1.5f), "and go down again");
        }

        [Fact]
        public void J8_ColorShroomSeenChangesItsColourAndGivesItsBuffOnContact()
        {
            StartRun();
            // A margin of 14 places the shroom far enough ahead that it starts out of view, as the
            // next assertion requires.
            var shroom = Ahead<Trap_ColorShroom>(14f);
            var sprite = shroom.GetComponent<SpriteRenderer>();
            Assert.False(sprite.isVisible);
            Must(RunUntil(() => sprite.isVisible, 25), "the shroom comes into view");
            // The set keeps only distinct colours. Holding S keeps the knight in place until at
            // least three distinct colours have been seen, within 5 s.
            var seen = new System.Collections.Generic.HashSet<Color> { sprite.color };
            Host.Press("S");
            Assert.True(Host.WaitUntil(() => { seen.Add(sprite.color); return seen.Count >= 3; }, 5), "its colour changes");
            Host.Release("S");
            int buffs = 0;
            // Only buffs lasting exactly 5 that are of type Speed or Jump are counted, and exactly
            // one is expected from the contact.
            Knight.EventAddPlayerBuff += b => buffs += b.duration == 5f && (b.buffType == BuffTypes.Speed || b.buffType == BuffTypes.Jump) ? 1 : 0;
            Must(RunUntil(() => KnightX > shroom.transform.position.x + 1, 10));
            Assert.Equal(1, buffs);
            Assert.Contains(Knight.Bonuses, b => b.buffType == BuffTypes.Speed || b.buffType == BuffTypes.Jump);
        }

        [Fact]
        public void J8_PushTrapThrowsTheKnightAndWaterSlowsHimUntilLeft()
        {
            StartRun();
            var push = Ahead<Trap_PushTrap>();
            // The knight only has to come within half a unit of the trap to be thrown.
            Must(RunUntil(() => KnightX > push.transform.position.x - 0.5f, 25));
            // The knight must be above y = 2 within a second. RunUntil taps Space only for
            // obstacles, so this height comes from the trap.
            Must(Host.WaitUntil(() => Knight.transform.position.y > 2f, 1f), "thrown up without a jump");
            Must(RunUntil(() => Body.collisions.below, 3), "lands");
            Assert.True(KnightX > push.transform.position.x + 2, "ahead of the trap");

            var water = Ahead<Trap_Water>(1f);
            float speed = Knight.Speed, jump = Knight.JumpHeight;
            Must(RunUntil(() => KnightX > water.transform.position.x + 2, 25), "in the water");
            // In the water both speed and jump height drop below 70 % of their earlier values.
            Assert.True(Knight.Speed < speed * 0.7f && Knight.JumpHeight < jump * 0.7f, "slowed in the water");
            Must(RunUntil(() => KnightX > water.transform.position.x + 5, 10));
            Assert.Empty(Knight.Modifiers);
            Assert.True(Knight.Speed >= speed, "the modifiers go when he leaves");
        }

        [Fact]
        public void J8_MovingPlatformCarriesTheKnightUpAndDown()
        {
            StartRun();
            var platform = Ahead<Trap_Platform>();
            // The current parent is kept so that, after the ride, the knight can be checked to be
            // back under it.
            var parent = Knight.transform.parent;
            float y = platform.transform.position.y, top = y;
            Must(RunUntil(() => Knight.transform.parent == platform.transform, 25), "on the platform");
            // During the ride, top tracks the highest y the knight reaches. The ride ends when the
            // knight is no longer a child of the platform, which must happen within 3 s.
            Must(RunUntil(() =>
            {
                top = Math.Max(top, Knight.transform.position.y);
                return Knight.transform.parent != platform.transform;
            }, 3), "leaves the platform");
            Assert.True(top > y + 1f, "lifted with it");
            Assert.Equal(parent, Knight.transform.parent);
            float x = KnightX;
            Host.Wait(1f);
            Assert.True(KnightX > x + 3, "runs on");
            // After the extra second, the platform is back at its starting height to two decimals.
            Assert.Equal(y, platform.transform.position.y, 2);
        }

        // ---------------------------------------------------------------- J9

        [Fact]
        public void J9_JumpAtAnObstacleAttacksItUntilItBreaks()
        {
            StartRun();
            var tree = Ahead<Trap_Durability>();
            // Waits until the collision info names this very tree as the destructable object
            // ahead.
            Must(RunUntil(() => Body.collisions.destructableAhead && Body.collisions.destructableObject == tree.gameObject, 20),
                "the knight stands before the obstacle");
            int durability = tree.durability;
            float x = KnightX;
            Host.Wait(0.5f);
            // Without a tap, the knight stays at the same x for half a second: the obstacle blocks
            // him.
            Assert.Equal(x, KnightX);

            Tap("Space");
            // One tap lowers the durability within a second, and the attack flag is already set at
            // that point.
            Assert.True(Host.WaitUntil(() => tree.durability < durability, 1), "the attack's clip event hits it");
            Assert.True(Knight.GetComponent<Player_Controller>().attack);
            Assert.True(Host.WaitUntil(() => !Knight.GetComponent<Player_Controller>().attack, 1), "the attack ends");
            Assert.Equal(x, KnightX);
            // Up to ten more taps, half a second apart, stop as soon as the durability reaches 0
            // or less.
            for (int i = 0; i < 10 && tree.durability > 0; i++)
            {
                Tap("Space");
                Host.Wait(0.5f);
            }
            Assert.True(tree.durability <= 0);
            // Passing true lets GetComponentInChildren find the terrain even though it is now
            // inactive.
            Assert.False(tree.GetComponentInChildren<Ferr2DT_PathTerrain>(true).gameObject.activeSelf, "the trunk is gone");
            Host.Wait(1f);
            Assert.True(KnightX > x + 3, "the knight runs on");
        }

        // ---------------------------------------------------------------- J10

        [Fact]
        public void J10_ChestSearchPaysGoldInStepsAndEndsWhenLetGo()
        {
            StartRun();
            bool opened = false;
            Level.EventChestOpened += () => opened = true;
            var chest = Ahead<Interactable_Chest>();
            int gold = GameState.saveData.goldQuantity;
            // The knight stops half a unit short of the chest for one second, which earns part of
            // the gold but does not open the chest.
            HoldStopAt(chest.transform.position.x - 0.5f, 1f);
            int partGold = GameState.saveData.goldQuantity;
            Assert.True(partGold > gold, "gold while searching");
            // Right after S is released the search is still on. Within 0.3 s it ends, and no more
            // gold comes.
            Assert.True(Knight.GetComponent<Player_Controller>().search);
            Host.Wait(0.3f);
            Assert.False(opened);
            Assert.False(Knight.GetComponent<Player_Controller>().search, "letting go ends the search");
            Assert.Equal(partGold, GameState.saveData.goldQuantity);
            Host.Wait(0.05f); // still at the chest (stopped short of its middle), taken up again while the broken-off search's circle fades out
            // The knight is already at KnightX, so RunUntil returns at once and S is held in place
            // for 2.6 s.
            HoldStopAt(KnightX, 2.6f);
            Assert.True(opened, "the search taken up again is completed");
            opened = false;

            var next = Ahead<Interactable_Chest>();
            gold = GameState.saveData.goldQuantity;
            int crystals = GameState.saveData.crystalsQuantity;
            int items = Inventory.GetItemsByTypes(new[] { ItemTypes.Ingredient, ItemTypes.Key }).Length;
            HoldStopAt(next.transform.position.x, 2.6f);
            Assert.True(opened, "the search is completed");
            Assert.False(next.GetComponent<SpriteRenderer>().enabled, "the empty chest is hidden");
            // The finished search pays at least five coins' worth: 5 × GetCoinPrice.
            Assert.True(GameState.saveData.goldQuantity >= gold + 5 * Settings.spawnSettings.GetCoinPrice());
            // The bonus shows as gold beyond those five coins, more crystals, or more ingredient
            // and key items than before.
            Assert.True(GameState.saveData.goldQuantity > gold + 5 * Settings.spawnSettings.GetCoinPrice()
                        || GameState.saveData.crystalsQuantity > crystals
                        || Inventory.GetItemsByTypes(new[] { ItemTypes.Ingredient, ItemTypes.Key }).Length > items, "a bonus at the end");
        }

        [Fact]
        public void J10_ObeliskActivatesItsTrapsDeactivatesOthersMovesTheGateOpensTheTrapdoorAndClearsTheFog()
        {
            StartRun();
            bool used = false;
            Level.EventObeliskUsed += () => used = true;
            var obelisk = Ahead<Interactable_Obelisk>();
            // The checks use the first joined trap, the first trap to deactivate, the first joined
            // interactable as the gate, the single trapdoor and the particle systems of the single
            // fog.
            var on = obelisk.joinedTraps[0].GetComponentInChildren<Animator>();
            var off = obelisk.trapsForDeactivate[0].GetComponentInChildren<Animator>();
            var gate = obelisk.joinedInteractables[0].transform;
            var door = obelisk.joinedInteractables.Select(i => i.GetComponent<Interactable_Trapdoor>()).Single(d => d != null);
            var fog = obelisk.joinedInteractables.Single(i => i.GetComponent<Interactable_Fog>() != null).GetComponentsInChildren<ParticleSystem>();
            Assert.NotEmpty(fog);
            Assert.All(fog, p => Assert.True(p.isPlaying));
            float gateX = gate.localPosition.x;
            float doorX = door.doorPanel.transform.localPosition.x;
            // Eight units before the obelisk, the trap to be deactivated is already enabled.
            Must(RunUntil(() => KnightX > obelisk.transform.position.x - 8, 20));
            Assert.True(off.enabled, "the spike holes work from the block's activation");
            Must(RunUntil(() => KnightX >= obelisk.transform.position.x), "at the obelisk");
            Host.Press("S");
            Assert.True(Host.WaitUntil(() => used, 1.5f), "held for its time, the obelisk is used");
            Assert.True(obelisk.activated);
            // Health is read after the obelisk is used but before the stalactite hits, so the
            // later comparison measures its damage.
            int health = Health;
            Assert.True(Host.WaitUntil(() => Knight.GetComponent<Player_Controller>().stunned, 1.5f), "the stalactite over the obelisk falls on the knight");
            Host.Release("S");
            Assert.True(Health < health, "and hurts him");
            Assert.True(on.enabled && on.GetInteger("State") != 0, "the joined trap is activated");
            Assert.False(off.enabled, "the other trap is turned off");
            Assert.All(fog, p => Assert.False(p.isPlaying));
            Host.Wait(1f);
            // A second after use, the gate and the door panel have each moved two units along
            // local x, and the panel's collider is off.
            Assert.Equal(gateX + 2, gate.localPosition.x, 2);
            Assert.Equal(doorX + 2, door.doorPanel.transform.localPosition.x, 2);
            Assert.False(door.doorPanel.GetComponent<Collider2D>().enabled);
            // stunned for the stalactite's scale in seconds (about one; its shake punches the scale)
            Assert.True(Host.WaitUntil(() => !Knight.GetComponent<Player_Controller>().stunned, 1f), "the stun ends");
        }

        [Fact]
        public void J10_LifeStoneHealsWhileHeldAndStopsWhenLetGo()
        {
            StartRun();
            // a life stone on a block with traps (from mile 40 on): spikes before it
            var stone = Ahead<Interactable_LifeStone>(3f, l => l.transform.position.x > 60);
            // A spike trap sharing the stone's grandparent counts as being on the same block.
            var spikes = UnityEngine.Object.FindObjectsOfType<Trap_Spikes>()
                .First(s => s.transform.parent.parent == stone.transform.parent.parent);
            Must(RunUntil(() => KnightX > spikes.transform.position.x + 1, 20));
            int hurt = Health;
            Assert.True(hurt < Knight.GetComponent<Player_Health>().maxHealth, "hurt by the spikes before the stone");
            var heals = new System.Collections.Generic.List<string>();
            // The heal and damage log, with timestamps, is used only in the failure message below.
            Knight.EventHealthIncrease += h => heals.Add(h + "@" + Time.time);
            Knight.EventTakeDamage += h => heals.Add("-" + h + "@" + Time.time);
            HoldStopAt(stone.transform.position.x, 2.1f);
            // Holding for 2.1 s heals exactly two rhythms; for example, hurt = 80 and
            // healthPerRhythm = 5 give 90.
            Assert.True(hurt + 2 * stone.healthPerRhythm == Health, $"{hurt} -> {Health}: {string.Join(" ", heals)}");
            heals.Clear();
            Host.Wait(1.2f);
            // After letting go, no heal of the stone's size comes within 1.2 s.
            Assert.DoesNotContain(heals, h => h.StartsWith(stone.healthPerRhythm + "@"));
        }

        // ---------------------------------------------------------------- J11, J12

        static PotionBarSlot[] RunSlots() => SceneReferences.GetReference<PotionBarRefs>().potionBar.GetComponentsInChildren<PotionBarSlot>();

        /// <summary>
        /// Needs the prepare window to be open. The failure message lists every SlotButton
        /// (including inactive ones) as id:active, together with Host.Show. Each of the given
        /// number of clicks loads one unit.
        /// </summary>
        static void LoadPotion(int id, int times)
        {
            var button = Host.Visible<SlotButton>().FirstOrDefault(b => b.item.id == id);
            Assert.True(button != null, string.Join(",", UnityEngine.Object.FindObjectsOfType<SlotButton>(true).Select(b => b.item?.id + ":" + b.gameObject.activeInHierarchy)) + " " + Host.Show());
            for (int i = 0; i < times; i++)
            {
                button.GetComponent<DoozyUI.UIButton>().ExecuteClick();
            }
        }

        [Fact]
        public void J12_PotionLoadedInThePrepareWindowIsDrunkFromTheBar()
        {
            // The edit makes the potion bar five slots long, and three of item 102 go into the
            // inventory.
            StartEpisode1(s => s.potionBarLength = 5, (102, 3));
            var prepared = SceneReferences.GetReference<ObjectivesWindowRefs>().potionBar.GetComponentsInChildren<PotionBarSlot>();
            Assert.Equal(5, prepared.Length);
            LoadPotion(102, 2);
            // Two loads of the same item stack into one slot with amount 2.
            Assert.Equal(2, prepared.Single(s => s.item != null).amount);
            ContinueRun();

            var slots = RunSlots();
            Assert.Equal(5, slots.Length);
            var slot = slots.Single(s => s.item != null);
            // The run bar has the same length as the prepare bar and carries the same slot
            // content.
            Assert.Equal((102, 2), (slot.item.id, slot.amount));
            float speed = Knight.Speed;
            // Active progress bars and visible battle texts are counted before drinking, so that
            // each can be checked to grow by the drink.
            int bars = UnityEngine.Object.FindObjectsOfType<ActionBarProgressRefs>().Count(b => b.gameObject.activeInHierarchy);
            int texts = Host.Visible<BattleTextRefs>().Count();

            slot.GetComponent<Button>().onClick.Invoke();
            Host.Wait(0.1f);
            Assert.Contains(Knight.Bonuses, b => b.buffType == BuffTypes.Speed);
            Assert.True(Knight.Speed > speed * 1.2f, "the speed potion acts");
            Assert.True(Host.Visible<BattleTextRefs>().Count() > texts, "a battle text shows the buff");
            Assert.Equal(bars + 1, UnityEngine.Object.FindObjectsOfType<ActionBarProgressRefs>().Count(b => b.gameObject.activeInHierarchy));
            Assert.Equal(1, slot.amount);
            // Drinking one leaves 1 in the slot and takes the inventory from 3 to 2, so the
            // inventory is reduced when a potion is drunk, not when it is loaded.
            Assert.Equal(2, Inventory.GetItemAmount(slot.item));

            // A second click right away changes nothing, and the amount stays 1.
            slot.GetComponent<Button>().onClick.Invoke();
            Host.Wait(0.1f);
            Assert.Equal(1, slot.amount);
        }

        [Fact]
        public void J11_ScrollAndEquipmentChangeSpeedAndJump()
        {
            StartEpisode1(s => { s.itemIDs[4] = 53; s.quantity[4] = 1; }, (201, 1));
            LoadPotion(201, 1);
            ContinueRun();
            Host.Wait(0.2f);
            // Single requires exactly one Speed bonus, and its value is 10.
            var scroll = Knight.Bonuses.Single(b => b.buffType == BuffTypes.Speed);
            Assert.Equal(10f, scroll.value);
            // Worked out, the expected speed is 8 × 1.09 × 1.1 ≈ 9.59 and the jump height 3 × 1.09
            // = 3.27, compared to two decimals.
            Assert.Equal(8f * 1.09f * 1.1f, Knight.Speed, 2);
            Assert.Equal(3f * 1.09f, Knight.JumpHeight, 2);
            // Item 201 was only loaded, never clicked, and it is already gone from the inventory
            // once the run starts.
            Assert.Equal(0, Inventory.GetItemAmount(ItemsDatabase.FetchItemByID(201)));
        }

        [Fact]
        public void J11_PotionBuffEndsAfterItsDurationAndSlotCoolsDown()
        {
            StartEpisode1(null, (102, 2));
            LoadPotion(102, 2);
            ContinueRun();
            var slot = RunSlots().Single(s => s.item != null);
            float speed = Knight.Speed;
            slot.GetComponent<Button>().onClick.Invoke();
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<ActionBarProgressRefs>(), b => b.gameObject.activeInHierarchy);
            // The bonus is still there at 9.5 s and gone by 10.5 s. The speed drops back and the
            // progress bar goes.
            Host.Wait(9.5f);
            Assert.Contains(Knight.Bonuses, b => b.buffType == BuffTypes.Speed);
            Host.Wait(1f);
            Assert.DoesNotContain(Knight.Bonuses, b => b.buffType == BuffTypes.Speed);
            Assert.True(Knight.Speed < speed * 1.2f);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ActionBarProgressRefs>(), b => b.gameObject.activeInHierarchy);
            // A click just after the buff ends is refused, but the next click, 5 s later, drinks:
            // the cooldown runs out between about 10.5 s and 15.5 s after the first drink.
            slot.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(1, slot.amount);
            Host.Wait(5f);
            slot.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(0, slot.amount);
        }

        [Fact]
        public void J11_TimeStinkAndGeckoPotionsActForTheirTime()
        {
            StartEpisode1(null, (111, 1), (109, 1), (107, 1));
            LoadPotion(111, 1);
            LoadPotion(109, 1);
            LoadPotion(107, 1);
            ContinueRun();
            // The dictionary is keyed by item id, so each loaded item must sit in its own slot.
            var slots = RunSlots().Where(s => s.item != null).ToDictionary(s => s.item.id);
            foreach (var slot in slots.Values)
            {
                slot.GetComponent<Button>().onClick.Invoke();
            }
            Host.Wait(0.1f);
            // Within 0.1 s, time runs at 0.7, a StinkyCloud child is attached and bit 24 of the
            // collision mask is set.
            Assert.Equal(0.7f, Time.timeScale, 3);
            Assert.Contains(Knight.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("StinkyCloud"));
            Assert.NotEqual(0, Body.collisionMask & (1 << 24));

            // After another 5.2 s the time scale is back to 1, while the Stink bonus is still
            // active.
            Host.Wait(5.2f);
            Assert.Equal(1f, Time.timeScale, 3);
            Assert.Contains(Knight.Bonuses, b => b.buffType == BuffTypes.Stink);
            Host.Wait(6.5f); // 10 s of game time in all, the first 5 s (real time) at 0.7
            // By the end the bonuses, the cloud and the mask bit are all gone.
            Assert.DoesNotContain(Knight.Bonuses, b => b.buffType == BuffTypes.Stink || b.buffType == BuffTypes.Gecko || b.buffType == BuffTypes.Time);
            Assert.DoesNotContain(Knight.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("StinkyCloud"));
            Assert.Equal(0, Body.collisionMask & (1 << 24));
        }

        [Fact]
        public void PotionSlotTakesNineOfAKindAndItsRemoveButtonGivesOneBack()
        {
            // Twelve of item 101 are in the inventory, and all twelve clicks try to load them.
            StartEpisode1(null, (101, 12));
            LoadPotion(101, 12);
            var prepared = SceneReferences.GetReference<ObjectivesWindowRefs>().potionBar.GetComponentsInChildren<PotionBarSlot>();
            var slot = prepared.Single(s => s.item != null);
            var button = Host.Visible<SlotButton>().Single(b => b.item.id == 101);
            // The slot stops at 9, and the button shows the remaining 3. One press of remove moves
            // one back: 8 in the slot, 4 on the button.
            Assert.Equal(9, slot.amount);
            Assert.Equal(3, button.amount);
            slot.removeButton.onClick.Invoke();
            Assert.Equal(8, slot.amount);
            Assert.Equal(4, button.amount);
            ContinueRun();
            Assert.Equal(8, RunSlots().Single(s => s.item != null).amount);
            // The run keeps 8 in the slot while the inventory still counts 12, because loading
            // does not take from the inventory.
            Assert.Equal(12, Inventory.GetItemAmount(slot.item));
        }

        /// <summary>Drinks the slot's potion just before the next obelisk, uses the obelisk and waits until its stalactite
        /// falls on the knight.</summary>
        static int DrinkAndStandUnderTheStalactite(PotionBarSlot slot)
        {
            // The handlers are kept in variables so they can be removed at the end. Otherwise
            // repeated calls would stack subscriptions on the same events.
            bool used = false, hit = false;
            int health = 0;
            Action onUsed = () => used = true;
            // Health is recorded at the moment the stun event fires, which can be before any
            // damage is applied.
            Action<float> onStun = d => { hit = true; health = Health; };
            Level.EventObeliskUsed += onUsed;
            Knight.EventStun += onStun;
            var obelisk = Ahead<Interactable_Obelisk>();
            // The potion is drunk three units before the obelisk, so it acts by the time the
            // stalactite falls.
            Must(RunUntil(() => KnightX > obelisk.transform.position.x - 3), "before the obelisk");
            slot.GetComponent<Button>().onClick.Invoke();
            Must(RunUntil(() => KnightX >= obelisk.transform.position.x), "at the obelisk");
            Host.Press("S");
            Assert.True(Host.WaitUntil(() => used, 1.5f), "the obelisk is used");
            Assert.True(Host.WaitUntil(() => hit, 2f), "the stalactite falls on the knight");
            Host.Release("S");
            Level.EventObeliskUsed -= onUsed;
            Knight.EventStun -= onStun;
            // Returns the health recorded at the stun event. It stays 0 only if the stun event
            // never fired, and in that case the assertion above has already failed.
            return health;
        }

        [Fact]
        public void J11_FreedomAndInsightPotionsKeepTheStalactiteFromStunning()
        {
            StartEpisode1(null, (110, 1), (108, 1));
            LoadPotion(110, 1);
            LoadPotion(108, 1);
            ContinueRun();
            var slots = RunSlots().Where(s => s.item != null).ToDictionary(s => s.item.id);
            var controller = Knight.GetComponent<Player_Controller>();

            // EventStun still fires under this potion, but the controller never sets stunned, and
            // damage is still taken after the event.
            int health = DrinkAndStandUnderTheStalactite(slots[110]);
            Assert.Contains(Knight.Bonuses, b => b.buffType == BuffTypes.StunProtection);
            Assert.False(controller.stunned, "freedom: no stun");
            Assert.True(Health < health, "the stalactite still hurts");

            var heals = new System.Collections.Generic.List<int>();
            Knight.EventHealthIncrease += h => heals.Add(h);
            health = DrinkAndStandUnderTheStalactite(slots[108]);
            Assert.False(controller.stunned, "insight: no stun");
            // A heal of exactly 20 is expected among the health increases logged after the second
            // potion.
            Assert.Contains(20, heals);
            Assert.Equal(health, Health); // the heal comes with the stun, then no damage
            Assert.Contains(Knight.Bonuses, b => b.buffType == BuffTypes.DamageProtection);
        }

        [Fact]
        public void J11_ProtectionPotionBlocksTrapDamage()
        {
            StartEpisode1(null, (104, 1));
            LoadPotion(104, 1);
            ContinueRun();
            // A margin of 6 leaves room to drink the potion three units before the spikes.
            var spikes = Ahead<Trap_Spikes>(6f);
            Must(RunUntil(() => KnightX > spikes.transform.position.x - 3, 25));
            RunSlots().Single(s => s.item != null).GetComponent<Button>().onClick.Invoke();
            int health = Health;
            Must(RunUntil(() => KnightX > spikes.transform.position.x + 1, 5));
            // With the potion active, passing the spikes leaves health unchanged.
            Assert.Equal(health, Health);
        }

        [Fact]
        public void TrapDamageHasACooldown()
        {
            StartRun();
            var spikes = Ahead<Trap_Spikes>(6f);
            var master = spikes.GetComponent<Trap_Master>();
            // Holding S keeps the knight in place while damage is triggered directly through
            // Trap_Master.
            Host.Press("S");
            Host.Wait(0.5f);
            int health = Health;
            master.CallEventDoDamage();
            int damage = health - Health;
            // The first hit costs at least 10. A second hit at once and a third 0.4 s later are
            // both ignored, and a fourth after a further 0.2 s lands. So the cooldown ends between
            // 0.4 and 0.6 s. For example, 100 health goes to 90, stays 90, then drops to 80.
            Assert.True(damage >= 10);
            master.CallEventDoDamage();
            Host.Wait(0.4f);
            master.CallEventDoDamage();
            Assert.Equal(health - damage, Health);
            Host.Wait(0.2f);
            master.CallEventDoDamage();
            Assert.Equal(health - 2 * damage, Health);
            Host.Release("S");
        }
    }
}
