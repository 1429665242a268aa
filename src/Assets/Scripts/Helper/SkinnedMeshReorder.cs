/*
 * Reorders the triangles of the first SkinnedMeshRenderer on this object or its children by each
 * triangle's mean vertex z, then removes itself. Start splits the index array into Triangle values
 * held in a static buffer, sorts them with Triangle.Compare, writes them into a new array and
 * assigns it to the shared mesh, so every renderer using that mesh sees the new order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Helper
{
    public class SkinnedMeshReorder : MonoBehaviour
    {
        /// <summary>
        /// When true, the comparer's arguments are swapped, so triangles end up in descending mean
        /// z instead of ascending.
        /// </summary>
        public bool Inverse;

        void Start()
        {
            // get index data to sort
            var mesh = this.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh;
            var triangles = mesh.triangles;

            // sort index data
            buffer.Clear();
            for (int i = 0; i < triangles.Length; i += 3)
            {
                buffer.Add(new Triangle(triangles[i], triangles[i + 1], triangles[i + 2]));
            }
            buffer.Sort((t1, t2) => Triangle.Compare(mesh.vertices, Inverse ? t2 : t1, Inverse ? t1 : t2));

            // rebuild index data
            triangles = new int[triangles.Length];
            for (int i = 0; i < triangles.Length; i += 3)
            {
                // Each triangle fills three index slots, so slot i maps to buffer entry i/3; for i
                // = 6 that is entry 2.
                var t = buffer[i/3];
                triangles[i] = t.i1;
                triangles[i + 1] = t.i2;
                triangles[i + 2] = t.i3;
            }

            // modify mesh
            mesh.triangles = triangles;

            // discard
            Destroy(this);
        }


        static readonly List<Triangle> buffer = new List<Triangle>();
        struct Triangle
        {
            public readonly int i1;
            public readonly int i2;
            public readonly int i3;

            public Triangle(int i1, int i2, int i3)
            {
                this.i1 = i1;
                this.i2 = i2;
                this.i3 = i3;
            }

            /// <summary>
            /// Mean z of three vertices, e.g. z values 0, 3 and 6 give 3, which sorts after a
            /// triangle whose vertices all have z = 1.
            /// </summary>
            public static int Compare(Vector3[] vertices, Triangle t1, Triangle t2)
            {
                var z1 = (vertices[t1.i1].z + vertices[t1.i2].z + vertices[t1.i3].z)/3;
                var z2 = (vertices[t2.i1].z + vertices[t2.i2].z + vertices[t2.i3].z)/3;
                return z1.CompareTo(z2);
            }
        }
    }
}
