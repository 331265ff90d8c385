/*
 * Wall panels placed on foundations. Place keeps the panel only if an overlapping connector
 * belongs to a foundation, or to a piece that is itself snapped to a foundation. It then refreshes
 * connectors, adds end caps where nothing is built and checks the structure; otherwise it
 * dismantles the panel. Damage is refused while a foundation to either side or a panel above still
 * relies on this one. The cap flags are saved, and on load the caps are rebuilt from those flags
 * instead of being probed again.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_PANEL : Constructing
    {
        [SerializeField] private GameObject _cap;
        [SerializeField] private Transform _leftCapPosition;
        [SerializeField] private Transform _rightCapPosition;

        /// <summary>
        /// Set when a cap is created on that side; Save writes these flags so Load can recreate the
        /// same caps.
        /// </summary>
        private bool _hasLeftCap;
        private bool _hasRightCap;

        public override void Place()
        {
            // Check for valid a foundation as a neighbor
            bool v = false;
            // Uses ConnectorLayerMask from the base, unlike the fixed foundation-and-panel mask
            // that floors use.
            List<Connector> connectors = PrinelixPhysics.GetComponentsInBounds<Connector>(GetComponents<Collider>(), ConnectorLayerMask);
            foreach (Connector c in connectors)
            {
                // Foundation
                if (c.Constructing is Construction_FOUNDATION)
                {
                    v = true;
                    break;
                }
            }
            // The second pass runs only if no direct foundation connector was found: a connector
            // whose piece is snapped to a foundation also counts, and a null SnappedConnector is
            // skipped.
            if (!v)
            {
                foreach (Connector c in connectors)
                {
                    // Panel
                    if (c.Constructing.SnappedConnector && c.Constructing.SnappedConnector.Constructing is Construction_FOUNDATION)
                    {
                        v = true;
                        break;
                    }
                }
            }

            if (v)
            {
                // This panel's own DOOR connectors are left untouched in both loops, while every
                // other connector found or owned is refreshed.
                foreach (Connector c in connectors)
                    if (c.Constructing == this && c.Type == ConnectorType.DOOR)
                    {
                        // Skip this one
                    }
                    else
                        c.Refresh();
                foreach (Connector c in MyConnectors)
                {
                    if (c.Type == ConnectorType.DOOR)
                        continue;
                    c.Refresh();
                }
                // Caps are added after the connectors are refreshed and before CheckStructure
                // runs.
                CheckForCaps(); // Check for door cap or half-wall cap
                CheckStructure();
            }
            else
                Dismantle();
        }

        private void CheckForCaps()
        {
            // Check for half walls
            if (SnappedConnector.Constructing.ColliderType == GhostCollider.ColliderType.WALL_HALF)
                return;
            // The half-wall check above returns first, so panels snapped onto a half wall get no
            // caps. Each side is probed with a 0.14 sphere centred 0.14 below the cap point, so
            // the sphere's top just reaches that point; a cap is added only if no construction
            // overlaps the sphere.
            if (!Physics.CheckSphere(_leftCapPosition.position - new Vector3(0.0f, 0.14f, 0.0f), 0.14f, (1 << Layers.CONSTRUCTIONS)))
            {
                CreateCap(_leftCapPosition.position);
                _hasLeftCap = true;
            }
            if (!Physics.CheckSphere(_rightCapPosition.position - new Vector3(0.0f, 0.14f, 0.0f), 0.14f, (1 << Layers.CONSTRUCTIONS)))
            {
                CreateCap(_rightCapPosition.position);
                _hasRightCap = true;
            }
        }

        private void CreateCap(Vector3 position)
        {
            // The cap is parented to the panel and its local rotation reset, so it takes the
            // panel's orientation and moves with it.
            GameObject cap = (GameObject)Instantiate(_cap, position, Quaternion.identity);
            cap.transform.parent = transform;
            cap.transform.localRotation = Quaternion.identity;
        }

        public override void Damage(float damage)
        {
            // Look for a foundation/panel directly orthognal
            List<Connector> connectors;
            // Right
            connectors = PrinelixPhysics.GetComponentsInSphere<Connector>(transform.position + (transform.forward * 0.75f + Vector3.up * ONE_HALF_UNIT), CONNECTOR_PANEL_DIAMTER,
                1 << Layers.CONNECTOR_FOUNDATION);
            // Right probe: a sphere 0.75 along forward and ONE_HALF_UNIT up. A foundation there
            // that is not a floor, whose connector is not valid and whose Walls is 2 or less,
            // blocks the damage.
            foreach (Connector connector in connectors)
            {
                Construction_FOUNDATION foundation = connector.Constructing as Construction_FOUNDATION;
                if (foundation && !connector.IsValid && !(foundation is Construction_FLOOR) && !(foundation.Walls > 2))
                {
                    Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                    Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. It supports the building above it.", 2f);
                    return;
                }
            }

            // Left
            connectors = PrinelixPhysics.GetComponentsInSphere<Connector>(transform.position + (transform.forward * -0.75f + Vector3.up * ONE_HALF_UNIT), CONNECTOR_PANEL_DIAMTER,
                1 << Layers.CONNECTOR_FOUNDATION);
            // The left probe mirrors the right one at 0.75 against forward, with the same blocking
            // rule.
            foreach (Connector connector in connectors)
            {
                Construction_FOUNDATION foundation = connector.Constructing as Construction_FOUNDATION;
                if (foundation && !connector.IsValid && !(foundation is Construction_FLOOR) && !(foundation.Walls > 2))
                {
                    Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                    Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. It supports the building above it.", 2f);
                    return;
                }
            }

            // Top
            connectors = PrinelixPhysics.GetComponentsInSphere<Connector>(transform.position + Vector3.up * 3f,
                0.3f, 1 << Layers.CONNECTOR_PANEL);
            // Top probe: panel connectors within 0.3 of a point 3 units above. An invalid
            // connector belonging to a panel also blocks the damage.
            foreach (Connector connector in connectors)
            {
                Construction_PANEL foundation = connector.Constructing as Construction_PANEL;
                if (foundation && !connector.IsValid)
                {
                    Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                    Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. It supports the building above it.", 2f);
                    return;
                }
            }

            // Damage reaches the base only when none of the three probes found a dependent piece.
            base.Damage(damage);
        }

        #region ISaveable
        public override JObject Save()
        {
            JObject data = base.Save();
            data.AddField("HasLeftCap", _hasLeftCap.Serialize());
            data.AddField("HasRightCap", _hasRightCap.Serialize());
            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            JObject field = data.GetField("HasLeftCap");
            // Both cap fields are read without a presence check, so the data must contain them, as
            // Save writes them.
            _hasLeftCap = field.GetValue<bool>();
            field = data.GetField("HasRightCap");
            _hasRightCap = field.GetValue<bool>();
            // Caps come back from the saved flags, not from a new physics probe.
            if (_hasLeftCap)
                CreateCap(_leftCapPosition.position);
            if (_hasRightCap)
                CreateCap(_rightCapPosition.position);
        }
        #endregion
    }
}
