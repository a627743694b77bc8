/*
 * A trigger that, the first time the player's own GameObject enters it after each enable, waits
 * activationDelay seconds and then asks each listed trap to activate remotely.
 */
using System.Collections;
using UnityEngine;

namespace MelteVan
{
  public class RemoteTrapActivator : MonoBehaviour
  {
    public float activationDelay;
    public Trap_Master[] trapMasters;

    private bool activated;

    #region Init

    private void OnEnable()
    {
      // Resetting the flag here re-arms the trigger whenever the object is enabled again.
      activated = false;
    }

    #endregion

    #region Activation

    private void OnTriggerEnter2D(Collider2D other)
    {
      if (Player_Master.Instance == null)
        return;

      if (activated)
        return;

      // Only the player's root object counts; a collider on any other object is ignored.
      if (other.gameObject != Player_Master.Instance.gameObject)
        return;

      activated = true;
      // Unity stops this coroutine if the GameObject is deactivated before the delay ends, and the
      // traps are then not triggered.
      StartCoroutine(ActivateTraps());
    }

    private IEnumerator ActivateTraps()
    {
      yield return new WaitForSeconds(activationDelay);

      foreach (var trapMaster in trapMasters)
      {
        trapMaster.CallEventRemoteActivateTrap();
      }
    }

    #endregion
  }
}
