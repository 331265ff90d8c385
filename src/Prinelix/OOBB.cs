/*
 * Oriented bounding box captured from a transform's position and axes plus a size, with an
 * intersection test based on separating axes. Intersects tries the three axes of each box and the
 * nine cross products between them. It reports overlap only when none of these axes separates the
 * boxes.
 */
using UnityEngine;

namespace Prinelix
{
    public struct OOBB
    {
        public readonly Vector3 Center;
        public readonly Vector3 Forward;
        public readonly Vector3 Right;
        public readonly Vector3 Up;
        /// <summary>
        /// Full extents along Right (x), Up (y) and Forward (z); the transform's own scale is not
        /// applied.
        /// </summary>
        public readonly Vector3 Size;

        /// <summary>
        /// Values are copied at construction, so the box does not follow later moves of the
        /// transform.
        /// </summary>
        public OOBB(Transform transform, Vector3 size)
        {
            Center = transform.position;
            Forward = transform.forward;
            Right = transform.right;
            Up = transform.up;
            Size = size;
        }

        public bool Intersects(OOBB oobb)
        {
            // Cross products of parallel axes have zero length and normalize to the zero vector,
            // which the loop skips.
            Vector3[] axes = {
		                    Forward,
		                    Right,
		                    Up,
                            oobb.Forward,
		                    oobb.Right,
                            oobb.Up,
		                    Vector3.Cross(Forward, oobb.Forward).normalized,
		                    Vector3.Cross(Forward, oobb.Right).normalized,
		                    Vector3.Cross(Forward, oobb.Up).normalized,
		                    Vector3.Cross(Right, oobb.Forward).normalized,
		                    Vector3.Cross(Right, oobb.Right).normalized,
		                    Vector3.Cross(Right, oobb.Up).normalized,
            		        Vector3.Cross(Up, oobb.Forward).normalized,
		                    Vector3.Cross(Up, oobb.Right).normalized,
		                    Vector3.Cross(Up, oobb.Up).normalized
	};

            // Vector between these two boxes' centers
            Vector3 T = Center - oobb.Center;

            // Four half-diagonals cover every corner, because the other four are their negatives.
            // The largest absolute projection of these four is therefore the box's half-width on
            // any axis.
            Vector3 e1 = 0.5f * (Right * Size.x + Up * Size.y + Forward * Size.z);
            Vector3 e2 = 0.5f * (Right * Size.x + Up * Size.y - Forward * Size.z);
            Vector3 e3 = 0.5f * (Right * Size.x - Up * Size.y + Forward * Size.z);
            Vector3 e4 = 0.5f * (Right * Size.x - Up * Size.y - Forward * Size.z);

            Vector3 oe1 = 0.5f * (oobb.Right * oobb.Size.x + oobb.Up * oobb.Size.y + oobb.Forward * oobb.Size.z);
            Vector3 oe2 = 0.5f * (oobb.Right * oobb.Size.x + oobb.Up * oobb.Size.y - oobb.Forward * oobb.Size.z);
            Vector3 oe3 = 0.5f * (oobb.Right * oobb.Size.x - oobb.Up * oobb.Size.y + oobb.Forward * oobb.Size.z);
            Vector3 oe4 = 0.5f * (oobb.Right * oobb.Size.x - oobb.Up * oobb.Size.y - oobb.Forward * oobb.Size.z);

            float t;
            float[] t1 = new float[2] { 0.0f, 0.0f };
            float[] t2 = new float[2] { 0.0f, 0.0f };
            float[] t3 = new float[2] { 0.0f, 0.0f };
            float[] t4 = new float[2] { 0.0f, 0.0f };
            // Example: two unrotated unit boxes 1.5 apart along x give t = 1.5 on the Right axis
            // against half-widths 0.5 + 0.5, so they are separated; at 0.8 apart no axis separates
            // them.
            for (uint i = 0; i < 15; ++i)
            {
                if (axes[i] == Vector3.zero) continue;

                // Project the distance vector T onto this axis.
                t = Vector3.Dot(T, axes[i]);
                t1[0] = Vector3.Dot(e1, axes[i]);
                t1[1] = Vector3.Dot(e2, axes[i]);
                t2[0] = Vector3.Dot(oe1, axes[i]);
                t2[1] = Vector3.Dot(oe2, axes[i]);
                t3[0] = Vector3.Dot(e3, axes[i]);
                t3[1] = Vector3.Dot(e4, axes[i]);
                t4[0] = Vector3.Dot(oe3, axes[i]);
                t4[1] = Vector3.Dot(oe4, axes[i]);

                // An axis separates only when the centre gap exceeds the sum of the largest
                // diagonal projection of each box.
                if (Mathf.Abs(t) > Mathf.Max(Mathf.Abs(t1[0]), Mathf.Abs(t1[1]), Mathf.Abs(t3[0]), Mathf.Abs(t3[1])) +
                   Mathf.Max(Mathf.Abs(t2[0]), Mathf.Abs(t2[1]), Mathf.Abs(t4[0]), Mathf.Abs(t4[1])))
                {
                    // The first separating axis found ends the test.
                    return false;
                }
            }
            // Touching boxes, where the gap equals the summed half-widths, count as intersecting
            // because the comparison is strict.
            return true;
        }
    }
}
