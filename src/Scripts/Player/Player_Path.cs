using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Player_Controller))]
    [RequireComponent(typeof(Player_Die))]
    public class Player_Path : MonoBehaviour
    {
        [HideInInspector]
        public List<Vector2> path; //Contains all the points our player has been through

        private const float writeInterval = 0.5f; //Sets time delay for our writing to path ccoroutine

        // COMPONENT REFERENCES
        private Player_Controller playerController;

        private void Start()
        {
            SetInitialReferences();
        }

        private void SetInitialReferences()
        {
            playerController = MasterSingleton<Player_Master>.Instance.GetComponent<Player_Controller>();
        }

        private void Update()
        {
            WritePath();
        }

        /// <summary>
        /// Creates a delay for whiting path of the player and then calls a recurrence until the game is over
        /// </summary>
        /// <param name="delay"></param>
        private System.Collections.IEnumerator WritePathCor(float delay)
        {
            yield return new WaitForSeconds(delay);

            WritePath();

            if (!MasterSingleton<GameManager_Master>.Instance.gameOver) //While the game isn't over the path keeps being written
                StartCoroutine(WritePathCor(writeInterval));
        }

        /// <summary>
        /// Writes the path where the player has been
        /// </summary>
        private void WritePath()
        {
            // An empty path compares against the origin, so the first point is added only when the
            // rounded x is above 0.
            Vector2 previousPoint = path.Count == 0 ? Vector2.zero : path[path.Count - 1];
            // Rounding to whole units allows at most one point per unit of x.
            Vector2 newPoint = new Vector2((float)Math.Round(transform.position.x, 0), (float)Math.Round(transform.position.y, 0));

            // Moving back left drops every point ahead of the player.
            path.RemoveAll(delegate (Vector2 v) { return v.x > newPoint.x; }); //remove points beyond the player's current position

            // Points are not recorded mid-jump.
            if (!playerController.playerInJump && previousPoint.x < newPoint.x && previousPoint != newPoint)
            {
                path.Add(newPoint);
            }

            if (MasterSingleton<GameManager_Master>.Instance.gameOver) //Add the temporary last point at the end of the way 
            {
                // Its x is 20 beyond the player, so the next write's RemoveAll drops it again.
                Vector2 v = new Vector2(MasterSingleton<Player_Master>.Instance.transform.position.x + 20, MasterSingleton<Player_Master>.Instance.transform.position.y);
                path.Add(v);
            }
        }
    }
}
