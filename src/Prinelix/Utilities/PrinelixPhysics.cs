/*
 * Wraps Unity physics queries (overlap spheres, raycasts and sphere casts) so they return
 * components of type T from the colliders they find, as a list, a single match or a presence flag.
 * Each query is limited by the caller's layer mask. The Slinq-based forms drop colliders that lack
 * T. The single-hit casts return null when nothing is hit or when the hit collider has no T.
 */
using UnityEngine;
using Smooth.Slinq;
using Prinelix.Utilities;
using System.Collections.Generic;

namespace Prinelix.Utilities
{
    public static class PrinelixPhysics
    {
        public static List<T> GetComponentsInBounds <T> (Collider[] colliders, int layermask) where T : Component
        {
            List <T> list = new List <T>();

            for (int i = 0; i < colliders.Length; i++) {
                Collider collider = colliders [i];
                Vector3 min = collider.bounds.min;
                Vector3 max = collider.bounds.max;
                float dist = (min - max).magnitude;
                // dist is the box diagonal, so half of it already encloses the box, and the factor
                // of sqrt(2) widens the sphere further. For a unit cube the diagonal is about
                // 1.732 and the radius about 1.225.
                float radius = dist * Mathf.Sqrt (2f) * 0.5f;
                Collider[] cols = Physics.OverlapSphere (collider.bounds.center, radius, layermask);

                for (int j = 0; j < cols.Length; j++) {
                    // The sphere is only a coarse pass; this AABB test keeps only colliders whose
                    // bounds actually overlap the source bounds. Unlike the Slinq helpers, the
                    // list keeps a null entry when a collider has no T, and it holds a collider
                    // once for each source that reaches it.
                    if (collider.bounds.Intersects (cols [j].bounds)) {
                        list.Add (cols [j].GetComponent<T>());
                    }
                }
            }

            return list;
        }

        public static List<T> GetComponentsInSphere <T> (Vector3 position, float radius, int layermask) where T : Component
        {
            // Results follow the order of OverlapSphere's array, after colliders without T are
            // removed.
            return Physics.OverlapSphere (position, radius, layermask)
                .Slinq ()
                .Select (collider => collider.GetComponent <T>())
                .Where (component => component != null)
                .ToList ();
        }

        public static T GetComponentSphereCast <T> (Ray ray, float radius, float distance, int layermask) where T : Component
        {
            RaycastHit hit; 
            if (Physics.SphereCast (ray, radius, out hit, distance, layermask)) {
                return hit.collider.GetComponent <T>();
            }

            return null;
        }
        
        public static T GetComponentRaycast <T> (Ray ray, float distance, int layermask) where T : Component
        {
            RaycastHit hit;
            if (Physics.Raycast (ray, out hit, distance, layermask)) {
                return hit.collider.GetComponent <T>();
            }

            return null;
        }
        
        public static T GetComponentRaycastAll <T> (Ray ray, float distance, int layermask) where T : Component
        {
            // RaycastAll does not sort its hits by distance, so the first component found here is
            // not necessarily the nearest.
            RaycastHit[] hits = Physics.RaycastAll (ray, distance, layermask);

            return hits.Slinq()
                       .Select (hit => hit.collider.GetComponent <T>())
                       .Where (component => component != null)
                       .FirstOrDefault();
        }

        public static List<T> GetComponentsRaycastAll <T> (Ray ray, float distance, int layermask) where T : Component
        {
            RaycastHit[] hits = Physics.RaycastAll (ray, distance, layermask);
            
            return hits.Slinq()
                       .Select (hit => hit.collider.GetComponent <T>())
                       .Where (component => component != null)
                       .ToList ();   
        }

        public static bool CheckComponentInSphere<T>(Vector3 position, float radius, int layermask) where T : Component
        {
            // Any stops at the first collider that carries T.
            return Physics.OverlapSphere (position, radius, layermask)
                .Slinq ()
                .Any (collider => collider.GetComponent<T>() != null);
        }

        public static bool CheckComponentRaycast <T> (Ray ray, float distance, int layermask) where T : Component
        {      
            RaycastHit hit;
            if (Physics.Raycast (ray, out hit, distance, layermask)) {
                // Only the first hit is tested, so a nearer collider without T hides a farther one
                // that has it, unlike GetComponentRaycastAll.
                if (hit.collider.GetComponent <T>()) {
                    return true;
                }
            }

            return false;
        }

        public static bool CheckComponentSpherecast <T> (Ray ray, float radius, float distance, int layermask) where T : Component
        {     
            RaycastHit hit;
            if (Physics.SphereCast (ray, radius, out hit, distance, layermask)) {
                if (hit.collider.GetComponent <T>()) {
                    return true;
                }
            }

            return false;
        }

    }
}
