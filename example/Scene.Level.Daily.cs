// The host's part: what a level scene holds for the daily quests (LevelManager_DailyQuests and its quest prefab, whose
// run quests count gold, miles, obelisks, herbs and chests) and, in the tutorial level, the menu tutorial.
using MelteVan;
using UnityEngine;
using static Example.Builder;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>Called after LevelUI (the menu tutorial points at the results window's menu button).</summary>
        static void LevelDaily(SceneKit kit, int episode)
        {
            var quests = Add<LevelManager_DailyQuests>("DailyQuests");
            Inspector.Set(quests, "questPrefab", LevelQuestPrefab());
            Inspector.Set(quests, "questParentTransform", quests.transform);
            if (episode == 0)
            {
                var gui = kit.Refs<TutorialGUIRefs>("TutorialsGUI");
                var go = Obj("Menu Tutorial", gui.transform, typeof(Tutorial_Name), typeof(Tutorial_Master));
                go.GetComponent<Tutorial_Name>().tutorialName = nameof(TutorialName.MenuTutorial);
                go.GetComponent<Tutorial_Master>().steps.Add(new Tutorial_Master.TutorialStep
                {
                    target = kit.Get<PlayWindowRefs>().menuButton.transform, textTerm = "Tutorial/GoToTavern"
                });
            }
        }

        /// <summary>A daily quest of a run: the quest kinds stay disabled until Quest_Config enables the one the quest names
        /// (crafting counts in the tavern); a completed quest shows its battle text.</summary>
        static Quest_Master LevelQuestPrefab()
        {
            var go = Common.Prefab("Quest", typeof(Quest_Master), typeof(Quest_Config), typeof(Quest_UpdateUI), typeof(Quest_BattleText),
                typeof(Quest_Gold), typeof(Quest_Miles), typeof(Quest_Obelisk), typeof(Quest_PickupItems), typeof(Quest_Chest));
            go.GetComponent<Quest_Gold>().enabled = false;
            go.GetComponent<Quest_Miles>().enabled = false;
            go.GetComponent<Quest_Obelisk>().enabled = false;
            go.GetComponent<Quest_PickupItems>().enabled = false;
            go.GetComponent<Quest_Chest>().enabled = false;
            return go.GetComponent<Quest_Master>();
        }
    }
}
