// The host's part: the tavern's episode choice as the inspector joins it ("Play" raises EventShowEpisodes; an episode
// button raises EventSelectEpisode(n) then EventPlayGame), and the pointer gestures of the inventory (tap, drag and drop)
// that Unity's input module sends to the UI objects.
using MelteVan;
using UnityEngine;
using UnityEngine.EventSystems;
using static Example.Common;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The "Play" menu button and the episode buttons (Episode1 .. EpisodeN) in the episodes panel.</summary>
        static void TavernPlay(EpisodesWindowRefs window, ButtonsPanelRefs panel, int episodes = 1)
        {
            Button("Play", panel.transform, "Play").OnClick.AddListener(() => MasterSingleton<GameManager_Master>.Instance.CallEventShowEpisodes());
            var parent = window.transform.Find("Episodes") ?? window.transform;
            for (int i = 1; i <= episodes; i++)
            {
                int episode = i;
                var button = Button("Episode" + episode, parent, "Episode " + episode);
                Deep(button.gameObject.AddComponent<EpisodeButtonRefs>());
                button.OnClick.AddListener(() => MasterSingleton<GameManager_Master>.Instance.CallEventSelectEpisode(episode));
                button.OnClick.AddListener(() => MasterSingleton<GameManager_Master>.Instance.CallEventPlayGame());
            }
        }
    }

    /// <summary>Pointer gestures on UI objects, in the order Unity's input module sends them.</summary>
    public static class Pointer
    {
        static PointerEventData Data(GameObject over, GameObject dragged = null) => new PointerEventData(EventSystem.current)
        {
            pointerCurrentRaycast = new RaycastResult { gameObject = over },
            pointerDrag = dragged,
        };

        /// <summary>A tap: pointer down and up on the object.</summary>
        public static void Tap(GameObject target)
        {
            ExecuteEvents.Execute(target, Data(target), ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(target, Data(target), ExecuteEvents.pointerUpHandler);
        }

        /// <summary>Drags an object and drops it on the target: down, begin drag, drag, up, drop on the target, end drag.</summary>
        public static void Drag(GameObject dragged, GameObject target)
        {
            ExecuteEvents.Execute(dragged, Data(dragged), ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(dragged, Data(dragged), ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(dragged, Data(target), ExecuteEvents.dragHandler);
            ExecuteEvents.Execute(dragged, Data(target), ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(target, Data(target, dragged), ExecuteEvents.dropHandler);
            ExecuteEvents.Execute(dragged, Data(target), ExecuteEvents.endDragHandler);
        }
    }
}
