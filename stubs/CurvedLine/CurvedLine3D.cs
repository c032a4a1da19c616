// Plain stand-in for BelneVik CurvedLine3D, which can't be had here.
using UnityEngine;

namespace BelneVik.CurvedLine
{
    public class CurvedLine3D : MonoBehaviour
    {
        public Transform[] paths;
        public Material material;
        public Vector3[] points;

        // Records where the path's points are now; the real one builds a tube mesh through them.
        public void NewMesh()
        {
            points = new Vector3[paths == null ? 0 : paths.Length];
            for (int i = 0; i < points.Length; i++) points[i] = paths[i].position;
        }
    }
}
