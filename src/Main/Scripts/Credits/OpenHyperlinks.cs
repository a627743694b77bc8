using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

// клик по текст меш про элементу, открывающий гиперссылку, прошитую в тексте
// в ассет TM_EditorWindow нажать Linker для создания гиперссылки

namespace MelteVan
{
    [RequireComponent(typeof(TextMeshPro))]
    public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler
    {
        // Reference to the text component
        TextMeshPro pTextMeshPro;

        // Reference to the camera being used
        Camera pCamera;

        /// <summary>
        /// Camera.main is cached once, so a camera tagged MainCamera must exist by Start.
        /// </summary>
        void Start()
        {
            pTextMeshPro = GetComponent<TextMeshPro>();
            pCamera = Camera.main;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // FindIntersectingLink returns -1 when the point is over no link. The link's ID string
            // is passed straight to OpenURL as the address.
            var linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, pCamera);
            if (linkIndex != -1)
            {
                TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
                Application.OpenURL(linkInfo.GetLinkID());
            }
        }

        /// <summary>
        /// Polls the left mouse button every frame, independently of the EventSystem click handler
        /// above.
        /// </summary>
        void LateUpdate()
        {
            if (Input.GetMouseButtonDown(0))
            {
                var linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, pCamera);
                if (linkIndex != -1)
                { // was a link clicked?
                    TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
                    Application.OpenURL(linkInfo.GetLinkID());
                }
            }
        }
    }
}
