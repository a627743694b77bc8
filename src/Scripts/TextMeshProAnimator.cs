using System.Collections;
using TMPro;
using UnityEngine;

namespace MelteVan
{
    public class TextMeshProAnimator : MonoBehaviour
    {
        private TMP_Text m_TextComponent;
        private bool hasTextChanged;
        private RectTransform rectTransform;

        /// <summary>
        /// Sampled on x from 0 (left edge of the text bounds) to 1 (right edge); the value times
        /// CurveScale is the vertical lift.
        /// </summary>
        [SerializeField] public AnimationCurve VertexCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 2.0f), new Keyframe(0.5f, 0), new Keyframe(0.75f, 2f), new Keyframe(1, 0));
        /// <summary>
        /// Jitter rotation per tick is random within ±5 degrees times this value.
        /// </summary>
        [SerializeField] public float AngleMultiplier = 1.0f;
        [SerializeField] public float SpeedMultiplier = 1.0f;
        /// <summary>
        /// Used by both effects: warp height multiplier, and jitter offset scale of ±0.25 times
        /// this.
        /// </summary>
        [SerializeField] public float CurveScale = 1.0f;

        private struct VertexAnim
        {
            public float angleRange;
            public float speed;
        }

        void Awake()
        {
            m_TextComponent = GetComponent<TMP_Text>();
            rectTransform = GetComponent<RectTransform>();
        }

        void OnEnable()
        {
            // Subscription follows enable state, so text changes made while disabled are not
            // noticed.
            TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
        }

        void OnDisable()
        {
            TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
        }

        public void StartWarpText()
        {
            StartCoroutine(WarpText());
        }

        public void StartTextAnimation()
        {
            StartCoroutine(AnimateVertices());
        }

        AnimationCurve CopyAnimationCurve(AnimationCurve curve)
        {
            // Copies the keys into a new curve so later edits to VertexCurve leave the snapshot
            // unchanged.
            return new AnimationCurve() { keys = curve.keys };
        }

        /// <summary>
        /// Every TMP text change in the scene arrives here; only this component's changes count.
        /// </summary>
        void ON_TEXT_CHANGED(Object obj)
        {
            if (obj == m_TextComponent)
                hasTextChanged = true;
        }

        IEnumerator AnimateVertices()
        {
            // Forces layout now so textInfo holds current characters and vertices before caching.
            m_TextComponent.ForceMeshUpdate();

            TMP_TextInfo textInfo = m_TextComponent.textInfo;
            int loopCount = 0;
            hasTextChanged = true;
            // Per-character data covers at most 1024 characters; characters past that are left
            // unanimated.
            const int maxVisibleCharacters = 1024;
            const int amount = 25;

            // Each character slot gets its own random parameters, fixed for the life of the
            // coroutine.
            var vertexAnim = new VertexAnim[maxVisibleCharacters];
            for (int i = 0; i < maxVisibleCharacters; i++)
            {
                vertexAnim[i].angleRange = Random.Range(10f, 25f);
                vertexAnim[i].speed = Random.Range(1f, 3f);
            }

            // Cache the vertex data of the text object as the Jitter FX is applied to the original position of the characters.
            TMP_MeshInfo[] cachedMeshInfo = textInfo.CopyMeshInfoVertexData();

            while (true)
            {
                if (hasTextChanged)
                {
                    // Re-cache after a text change so jitter is applied around the new rest
                    // positions instead of compounding on jittered ones.
                    cachedMeshInfo = textInfo.CopyMeshInfoVertexData();
                    hasTextChanged = false;
                }

                int characterCount = Mathf.Min(textInfo.characterCount, maxVisibleCharacters);

                // Empty text is polled every 0.25 s instead of every tick.
                if (characterCount == 0)
                {
                    yield return new WaitForSeconds(0.250f);
                    continue;
                }

                for (int i = 0; i < characterCount; i++)
                {
                    // Invisible characters such as spaces have no quad to move.
                    if (!textInfo.characterInfo[i].isVisible)
                        continue;

                    var character = vertexAnim[i];

                    int materialIndex = textInfo.characterInfo[i].materialReferenceIndex;
                    int vertexIndex = textInfo.characterInfo[i].vertexIndex;
                    Vector3[] sourceVertices = cachedMeshInfo[materialIndex].vertices;
                    // Pivot is the midpoint of opposite corners 0 and 2, the quad's centre; e.g.
                    // (0,0) and (10,20) give (5,10). The Vector2 cast drops z.
                    Vector3 charMidBasline = (Vector2)((sourceVertices[vertexIndex + 0] + sourceVertices[vertexIndex + 2]) / 2);
                    Vector3[] destinationVertices = textInfo.meshInfo[materialIndex].vertices;
                    // Each tick starts from the cached rest vertices moved to put the pivot at the
                    // origin, so jitter never accumulates.
                    destinationVertices[vertexIndex + 0] = sourceVertices[vertexIndex + 0] - charMidBasline;
                    destinationVertices[vertexIndex + 1] = sourceVertices[vertexIndex + 1] - charMidBasline;
                    destinationVertices[vertexIndex + 2] = sourceVertices[vertexIndex + 2] - charMidBasline;
                    destinationVertices[vertexIndex + 3] = sourceVertices[vertexIndex + 3] - charMidBasline;

                    var angle = Mathf.SmoothStep(-character.angleRange, character.angleRange,
                        Mathf.PingPong(loopCount / (float) amount * character.speed, 1f));
                    // A fresh random offset and rotation every tick makes characters jitter
                    // instead of moving smoothly.
                    var matrix = Matrix4x4.TRS(new Vector3(Random.Range(-.25f, .25f), Random.Range(-.25f, .25f), 0) * CurveScale, Quaternion.Euler(0, 0, Random.Range(-5f, 5f) * AngleMultiplier), Vector3.one);

                    destinationVertices[vertexIndex + 0] = matrix.MultiplyPoint3x4(destinationVertices[vertexIndex + 0]);
                    destinationVertices[vertexIndex + 1] = matrix.MultiplyPoint3x4(destinationVertices[vertexIndex + 1]);
                    destinationVertices[vertexIndex + 2] = matrix.MultiplyPoint3x4(destinationVertices[vertexIndex + 2]);
                    destinationVertices[vertexIndex + 3] = matrix.MultiplyPoint3x4(destinationVertices[vertexIndex + 3]);

                    destinationVertices[vertexIndex + 0] += charMidBasline;
                    destinationVertices[vertexIndex + 1] += charMidBasline;
                    destinationVertices[vertexIndex + 2] += charMidBasline;
                    destinationVertices[vertexIndex + 3] += charMidBasline;

                    vertexAnim[i] = character;

                }

                // Upload the changed vertex data to the mesh.
                for (int i = 0; i < textInfo.meshInfo.Length; i++)
                {
                    // TMP keeps vertices per material sub-mesh; each one must be pushed to its
                    // mesh or the change is not drawn.
                    textInfo.meshInfo[i].mesh.vertices = textInfo.meshInfo[i].vertices;
                    m_TextComponent.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
                }

                loopCount += 1;

                // About ten jitter updates per second.
                yield return new WaitForSeconds(0.1f);
            }
        }

        IEnumerator WarpText()
        {
            VertexCurve.preWrapMode = WrapMode.Once;
            VertexCurve.postWrapMode = WrapMode.Once;

            // Forces the first pass to run.
            m_TextComponent.havePropertiesChanged = true;
            float CurveScale_old = CurveScale;
            AnimationCurve VertexCurve_old = CopyAnimationCurve(VertexCurve);
            Vector3 oldScale = rectTransform.localScale;

            while (true)
            {
                // Re-warps only when the text, CurveScale, the second key's value or the scale
                // changes; edits to other keys alone are not detected.
                if (!m_TextComponent.havePropertiesChanged && CurveScale_old == CurveScale && VertexCurve_old.keys[1].value == VertexCurve.keys[1].value && oldScale == rectTransform.localScale)
                {
                    yield return null;
                    continue;
                }

                CurveScale_old = CurveScale;
                VertexCurve_old = CopyAnimationCurve(VertexCurve);
                oldScale = rectTransform.localScale;

                // Regenerates flat vertices, so each pass warps from the unwarped layout.
                m_TextComponent.ForceMeshUpdate();

                TMP_TextInfo textInfo = m_TextComponent.textInfo;

                int characterCount = textInfo.characterCount;

                if (characterCount == 0)
                    continue;

                float boundsMinX = m_TextComponent.bounds.min.x;
                float boundsMaxX = m_TextComponent.bounds.max.x;

                for (int i = 0; i < characterCount; i++)
                {
                    if (!textInfo.characterInfo[i].isVisible)
                        continue;

                    int vertexIndex = textInfo.characterInfo[i].vertexIndex;
                    int materialReferenceIndex = textInfo.characterInfo[i].materialReferenceIndex;

                    Vector3[] vertices = textInfo.meshInfo[materialReferenceIndex].vertices;

                    // Pivot is the quad's horizontal centre on the line's baseline, so characters
                    // bend where they sit.
                    Vector3 charMidBasline = new Vector2((vertices[vertexIndex + 0].x + vertices[vertexIndex + 2].x) / 2, textInfo.characterInfo[i].baseLine);

                    vertices[vertexIndex + 0] += -charMidBasline;
                    vertices[vertexIndex + 1] += -charMidBasline;
                    vertices[vertexIndex + 2] += -charMidBasline;
                    vertices[vertexIndex + 3] += -charMidBasline;

                    // Position across the bounds from 0 at the left to 1 at the right; e.g. min
                    // -50, max 50, centre 0 gives 0.5.
                    float x0 = (charMidBasline.x - boundsMinX) / (boundsMaxX - boundsMinX);
                    // A second sample 0.0001 further right gives the local slope of the curve.
                    float x1 = x0 + 0.0001f;
                    float y0 = VertexCurve.Evaluate(x0) * CurveScale;
                    float y1 = VertexCurve.Evaluate(x1) * CurveScale;

                    Vector3 horizontal = new Vector3(1, 0, 0);
                    // normal holds the chord between the two sampled curve points, which sets the
                    // character's tilt.
                    Vector3 normal = new Vector3(x1 * (boundsMaxX - boundsMinX) + boundsMinX, y1) - new Vector3(charMidBasline.x, y0);

                    // Angle between the chord and +x in degrees; 57.2957795 is 180/π.
                    float dot = Mathf.Acos(Vector3.Dot(horizontal, normal.normalized)) * 57.2957795f;
                    Vector3 cross = Vector3.Cross(horizontal, normal);
                    // Acos only gives 0 to 180; a negative cross z means a downward slope, e.g.
                    // 10° down becomes 350°.
                    float angle = cross.z > 0 ? dot : 360 - dot;

                    // Rotates about the pivot, then lifts by the curve height y0.
                    Matrix4x4 matrix = Matrix4x4.TRS(new Vector3(0, y0, 0), Quaternion.Euler(0, 0, angle), Vector3.one);

                    vertices[vertexIndex + 0] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 0]);
                    vertices[vertexIndex + 1] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 1]);
                    vertices[vertexIndex + 2] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 2]);
                    vertices[vertexIndex + 3] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 3]);

                    vertices[vertexIndex + 0] += charMidBasline;
                    vertices[vertexIndex + 1] += charMidBasline;
                    vertices[vertexIndex + 2] += charMidBasline;
                    vertices[vertexIndex + 3] += charMidBasline;

                }

                // Pushes the edited vertices, then waits 0.025 s before checking for changes
                // again.
                m_TextComponent.UpdateVertexData();
                yield return new WaitForSeconds(0.025f);
            }
        }
    }
}
