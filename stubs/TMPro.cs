// Stand-in for TextMeshPro (TMPro): text components keep text, colour, alpha and font size. The text info
// (characters, links, a quad of four vertices per visible character on a plain monospaced grid) is rebuilt
// from the text when the mesh is updated; rich-text tags are stripped, <link="id">..</link> become linkInfo.
// FindIntersectingLink hits a link only where the host has registered a screen rect for it (SetLinkScreenRect).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int vertexIndex;
        public int materialReferenceIndex;
        public float baseLine;
        public Vector3 bottomLeft, topRight;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public Vector3[] vertices;
        public int vertexCount;
    }

    public struct TMP_LinkInfo
    {
        internal string id;
        public string GetLinkID() => id;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int linkCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { vertices = new Vector3[0] } };

        public TMP_TextInfo(TMP_Text owner) { textComponent = owner; }

        /// <summary>A copy of the vertex arrays, as the effects cache them.</summary>
        public TMP_MeshInfo[] CopyMeshInfoVertexData()
        {
            var copy = new TMP_MeshInfo[meshInfo.Length];
            for (int i = 0; i < meshInfo.Length; i++)
                copy[i] = new TMP_MeshInfo { vertices = (Vector3[])meshInfo[i].vertices.Clone(), vertexCount = meshInfo[i].vertexCount };
            return copy;
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public float fontSize = 36f;
        public bool richText = true;
        public int maxVisibleCharacters = 99999;
        public bool havePropertiesChanged { get; set; }

        TMP_TextInfo info;
        bool dirty = true;
        Bounds meshBounds;
        readonly Dictionary<string, Rect> linkRects = new Dictionary<string, Rect>();

        public virtual string text
        {
            get => m_text;
            set
            {
                value ??= "";
                if (value == m_text) return;
                m_text = value;
                havePropertiesChanged = true;
                dirty = true;
            }
        }

        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }

        /// <summary>
        /// Reading textInfo rebuilds it and raises TEXT_CHANGED_EVENT whenever the text has
        /// changed, while TMP's getter returns the stored info and leaves the rebuild to its own
        /// update or to ForceMeshUpdate.
        /// </summary>
        public TMP_TextInfo textInfo { get { if (dirty || info == null || info.textComponent != this) ForceMeshUpdate(); return info; } }
        public Bounds bounds { get { if (dirty || info == null) ForceMeshUpdate(); return meshBounds; } }

        /// <summary>Rebuilds the text info and vertices from the text and raises TEXT_CHANGED_EVENT.</summary>
        public void ForceMeshUpdate()
        {
            if (info == null || info.textComponent != this) info = new TMP_TextInfo(this); // a clone gets its own
            var chars = new List<TMP_CharacterInfo>();
            var links = new List<TMP_LinkInfo>();
            var verts = new List<Vector3>();
            float w = fontSize * 0.6f, h = fontSize, lineH = fontSize * 1.2f;
            int line = 0, col = 0;
            string linkId = null;
            Vector3 lo = new Vector3(float.MaxValue, float.MaxValue), hi = -lo;
            string s = m_text ?? "";

            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                bool sprite = false;
                if (richText && ch == '<')
                {
                    int end = s.IndexOf('>', i);
                    if (end > i)
                    {
                        string tag = s.Substring(i + 1, end - i - 1);
                        i = end;
                        if (tag.StartsWith("link", StringComparison.OrdinalIgnoreCase))
                        {
                            linkId = tag.Length > 5 ? tag.Substring(5).Trim('"', '\'') : "";
                        }
                        else if (tag.Equals("/link", StringComparison.OrdinalIgnoreCase) && linkId != null)
                        {
                            links.Add(new TMP_LinkInfo { id = linkId });
                            linkId = null;
                        }
                        if (!tag.StartsWith("sprite", StringComparison.OrdinalIgnoreCase)) continue;
                        sprite = true;
                    }
                }

                var ci = new TMP_CharacterInfo { baseLine = -line * lineH };
                ci.isVisible = sprite || !char.IsWhiteSpace(ch);
                if (ci.isVisible && chars.Count < maxVisibleCharacters)
                {
                    ci.vertexIndex = verts.Count;
                    ci.bottomLeft = new Vector3(col * w, ci.baseLine, 0);
                    ci.topRight = new Vector3((col + 1) * w, ci.baseLine + h, 0);
                    verts.Add(ci.bottomLeft);
                    verts.Add(new Vector3(ci.bottomLeft.x, ci.topRight.y, 0));
                    verts.Add(ci.topRight);
                    verts.Add(new Vector3(ci.topRight.x, ci.bottomLeft.y, 0));
                    lo = Vector3.Min(lo, ci.bottomLeft);
                    hi = Vector3.Max(hi, ci.topRight);
                }
                else ci.isVisible = false;
                chars.Add(ci);
                if (ch == '\n' && !sprite) { line++; col = 0; } else col++;
            }

            info.characterCount = chars.Count;
            info.characterInfo = chars.ToArray();
            info.linkCount = links.Count;
            info.linkInfo = links.ToArray();
            var mesh = info.meshInfo[0].mesh ?? new Mesh();
            info.meshInfo = new[] { new TMP_MeshInfo { mesh = mesh, vertices = verts.ToArray(), vertexCount = verts.Count } };
            meshBounds = verts.Count == 0 ? new Bounds(Vector3.zero, Vector3.zero) : new Bounds((lo + hi) * 0.5f, hi - lo);
            dirty = false;
            havePropertiesChanged = false;
            TMPro_EventManager.TEXT_CHANGED_EVENT.Call(this);
        }

        /// <summary>The vertices are the state; there is no GPU mesh to upload to.</summary>
        public void UpdateVertexData() { }
        /// <summary>
        /// Does nothing in this stub, while in TMP it pushes the given mesh to the text's renderer.
        /// </summary>
        public void UpdateGeometry(Mesh mesh, int index) { }

        /// <summary>Host side: where a link of this text lies on screen, for FindIntersectingLink.</summary>
        public void SetLinkScreenRect(string linkId, Rect screenRect) => linkRects[linkId] = screenRect;
        internal bool LinkContains(string linkId, Vector3 point) => linkId != null && linkRects.TryGetValue(linkId, out var r) && r.Contains(point);
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public static class TMP_TextUtilities
    {
        /// <summary>Index into textInfo.linkInfo of the link under the screen point, or -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (text == null) return -1;
            var links = text.textInfo.linkInfo;
            for (int i = 0; i < text.textInfo.linkCount; i++)
                if (text.LinkContains(links[i].GetLinkID(), position)) return i;
            return -1;
        }
    }

    public class FastAction<A>
    {
        readonly List<Action<A>> list = new List<Action<A>>();
        public void Add(Action<A> rhs) { if (!list.Contains(rhs)) list.Add(rhs); }
        public void Remove(Action<A> rhs) => list.Remove(rhs);
        public void Call(A a)
        {
            foreach (var f in list.ToArray())
            {
                // Each handler's exception is caught and logged so the rest still run, while TMP's
                // FastAction calls its handlers without catching.
                try { f(a); }
                catch (Exception e) { EngineHost.LogException(e); }
            }
        }
    }

    public static class TMPro_EventManager
    {
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable] public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public TMP_Text captionText;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        [SerializeField] int m_Value;

        /// <summary>Setting a new value refreshes the caption and raises onValueChanged, as in TMP.</summary>
        public int value { get => m_Value; set => Set(value); }

        void Set(int input)
        {
            // With no options, the input is stored unclamped and still raises onValueChanged,
            // while TMP's dropdown leaves the value unchanged in play mode when it has no options.
            int v = options.Count == 0 ? input : Mathf.Clamp(input, 0, options.Count - 1);
            if (v == m_Value) return;
            m_Value = v;
            RefreshShownValue();
            onValueChanged.Invoke(v);
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = m_Value >= 0 && m_Value < options.Count ? options[m_Value].text : "";
        }
        public void AddOptions(List<string> texts) { foreach (var t in texts) options.Add(new OptionData(t)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
    }
}
