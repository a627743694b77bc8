using System.Linq;
using UnityEngine;

// Растягивание/сжимание коллайдера платформы в зависимости от распределения вершин (platformVerts) в скрипте Ferr2DT_Path.
// Чтобы платформы слегка не вылезали (хоть и скрывались) за края.

namespace MelteVan
{
    public class PlatformColliderCorrector : MonoBehaviour
    {
        void Start()
        {
            UpdateColliderWidth();
        }

        void UpdateColliderWidth()
        {
            BoxCollider2D col = GetComponent<BoxCollider2D>();
            Ferr2D_Path path = GetComponent<Ferr2D_Path>();

            // The collider spans exactly the x extent of the path vertices. Verts at -3 and 5 give
            // width 8 and offset 1. Min and Max throw on an empty vertex list.
            float leftX = path.pathVerts.Min(v => v.x);
            float rightX = path.pathVerts.Max(v => v.x);

            col.size = new Vector2(rightX - leftX, col.size.y);
            float centerX = (rightX + leftX) / 2;
            col.offset = new Vector2(centerX, col.offset.y);
        }
    }
}
