/*
 * Floor pieces are foundations that need support. On placement a floor stays only if an
 * overlapping foundation or panel connector belongs to a foundation with more than one wall, or,
 * failing that, if a floor near one of its FLOOR connectors sits above such a foundation;
 * otherwise it is dismantled. Damage is refused while an invalid FLOOR connector leads to a
 * neighbouring floor that faces this one and has no foundation with at least two walls below it.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_FLOOR : Construction_FOUNDATION
    {
        protected override void Awake()
        {
            base.Awake();
            // Construction_FOUNDATION.Awake adds 0.3, so subtracting 0.3 here leaves a floor with
            // the value the Constructing chain set; for example, 2.0 becomes 2.3 and then returns
            // to 2.0.
            ProximityDistance -= 0.3f;
        }

        public override void Place()
        {
            // Check for valid a foundation as a neighbor
            bool v = false;
            // Collects connectors on the foundation and panel connector layers that overlap this
            // floor's colliders; the same list is refreshed below if placement succeeds.
            List<Connector> connectors = PrinelixPhysics.GetComponentsInBounds<Connector>(GetComponents<Collider>(), (1 << Layers.CONNECTOR_FOUNDATION) | (1 << Layers.CONNECTOR_PANEL));
            foreach (Connector c in connectors)
            {
                Construction_FOUNDATION constructionFoundation = c.Constructing as Construction_FOUNDATION;
                // Both branches accept a neighbour whose Walls count is above 1, whether or not it
                // is itself a floor, and the loop stops at the first match.
                if (constructionFoundation && constructionFoundation.Walls > 1 && constructionFoundation as Construction_FLOOR)
                {
                    v = true;
                    break;
                }
                else if (constructionFoundation && constructionFoundation.Walls > 1 && !(constructionFoundation as Construction_FLOOR))
                {
                    v = true;
                    break;
                }
            }
            // The sphere-and-raycast search runs only when no overlapping connector qualified.
            if (!v)
                v = CheckSupportingNeighbors();

            // Neighbour connectors and this floor's own connectors are refreshed before
            // CheckStructure is called.
            if (v)
            {
                foreach (Connector c in connectors)
                    c.Refresh();
                foreach (Connector c in MyConnectors)
                    c.Refresh();
                CheckStructure();
            }
            else
                Dismantle();
        }

        private bool CheckSupportingNeighbors()
        {
            // Check for valid a foundation as a neighbor
            foreach (Connector connector in MyConnectors)
                if (connector.Type == ConnectorType.FLOOR)
                {
                    // Looks for floors within 0.3 of each FLOOR connector, then casts 3 units
                    // straight down from each floor's geometry center; the first foundation hit
                    // with Walls of 2 or more counts as support.
                    List<Construction_FLOOR> constructionSupportingFloors = PrinelixPhysics.GetComponentsInSphere<Construction_FLOOR>(connector.transform.position, 0.3f, 1 << Layers.CONSTRUCTIONS);
                    foreach (Construction_FLOOR constructionSupportingFloor in constructionSupportingFloors)
                    {
                        Construction_FOUNDATION constructionFoundation = PrinelixPhysics.GetComponentRaycastAll<Construction_FOUNDATION>(new Ray(constructionSupportingFloor.GeometryCenter.position, Vector3.down), 3.0f, 1 << Layers.CONSTRUCTIONS);
                        if (constructionFoundation && constructionFoundation.Walls > 1)
                            return true;
                    }
                }
            return false;
        }

        public override void Damage(float damage)
        {
            foreach (Connector connector in MyConnectors)
                if (connector.Type == ConnectorType.FLOOR)
                    if (!connector.IsValid)
                    {
                        List<Construction_FLOOR> constructionSupportingFloors = PrinelixPhysics.GetComponentsInSphere<Construction_FLOOR>(connector.transform.position, 0.3f, 1 << Layers.CONSTRUCTIONS);
                        foreach (Construction_FLOOR constructionSupportingFloor in constructionSupportingFloors)
                        {
                            Vector3 directionVector = (transform.position - constructionSupportingFloor.transform.position).normalized;
                            // A dot product above 0.5 means the neighbour's forward points within
                            // 60 degrees of the direction toward this floor; a neighbour facing
                            // straight at it gives 1.
                            if (Vector3.Dot(constructionSupportingFloor.transform.forward, directionVector) > 0.5f)
                            {
                                Construction_FOUNDATION constructionFoundation = PrinelixPhysics.GetComponentRaycastAll<Construction_FOUNDATION>(new Ray(constructionSupportingFloor.GeometryCenter.position, Vector3.down), 4.5f, 1 << Layers.CONSTRUCTIONS);
                                // This cast reaches 4.5 units, farther than the 3 used when
                                // placing. If it hits nothing, or hits a foundation with fewer
                                // than 2 walls, damage is refused with a notice and none is
                                // applied.
                                if (!constructionFoundation || (constructionFoundation && constructionFoundation.Walls < 2))
                                {
                                    Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                                    Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. It supports an adjacent building.", 2f);
                                    return;
                                }
                            }
                        }
                    }

            base.Damage(damage);
        }
    }
}
