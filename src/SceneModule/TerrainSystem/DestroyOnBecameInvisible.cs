/*
 * When this object's renderer stops being visible, it destroys its parent, but only if the nearest
 * Rigidbody2D on itself or a parent has no constraints. When it is destroyed as the last child of
 * that parent, it also schedules the grandparent for destruction 0.1 s later, unless the
 * grandparent is the level's temp parent.
 */
using UnityEngine;

namespace MelteVan
{
  public class DestroyOnBecameInvisible : MonoBehaviour
  {
    private Rigidbody2D leafRigidbody2D;
    private LevelElementsRefs levelElementsRefs;

    private void Awake()
    {
      levelElementsRefs = SceneReferences.GetReference<LevelElementsRefs>();
    }

    private void OnEnable()
    {
      // Looked up on each enable, because GetComponentInParent searches this object first and then
      // its ancestors.
      leafRigidbody2D = GetComponentInParent<Rigidbody2D>();
    }

    private void OnBecameInvisible()
    {
      if (leafRigidbody2D.constraints != RigidbodyConstraints2D.None)
        return;

      Destroy(transform.parent.gameObject);
    }

    private void OnDestroy()
    {
      // Destroy is deferred, so this object still counts as a child here. A count above 1 means
      // siblings remain and the grandparent is kept.
      if (transform.parent.parent == null || transform.parent.childCount > 1)
        return;

      if (transform.parent.parent.gameObject != levelElementsRefs.tempParent)
        Destroy(transform.parent.parent.gameObject, 0.1f);
    }
  }
}
