using DoozyUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MelteVan
{
    /// <summary>
    /// Outside code can only subscribe; C# allows raising the event only inside this class.
    /// </summary>
    public class TapToSkip : MonoBehaviour
    {

        public event System.Action EventTapHandled;

    }
}
