/*
 * Holds the settings for a two-button dialog: title and body text, plus a label, a colour field
 * and a UnityAction callback per button. The constructor sets both colour fields to Colors.green;
 * callers fill in the rest.
 */
using UnityEngine;
using UnityEngine.Events;


namespace MelteVan
{
    public class DialogSettings
    {
        public string titleText;
        public string dialogText;
        public string leftButtonText;
        public Color leftButtonColor;
        public UnityAction leftButtonCallBack;
        public string rightButtonText;
        public Color button2Color;
        public UnityAction rightButtonCallBack;

        public DialogSettings()
        {
            leftButtonColor = Colors.green;
            button2Color = Colors.green;
        }
    }
}
