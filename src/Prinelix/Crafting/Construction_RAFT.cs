/*
 * Raft tiles are foundations that float as part of a raft structure. When the structure is
 * checked, a tile's RaftBuoyancy joins the structure's buoyancy list, and on destroy it leaves
 * that list; each change is followed by Recenter and Resize. The tile's own Rigidbody is destroyed
 * on structure check and on load. Placement is accepted as given, and damage is refused while a
 * connector of a supporting kind is not valid.
 */
using Prinelix.Ocean;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Prinelix.Crafting
{
    public class Construction_RAFT : Construction_FOUNDATION
    {
        [PREFAB_PROCESSOR_GetComponentAttribute]
        [SerializeField] [FormerlySerializedAs("_rb")] private RaftBuoyancy _raftBuoyancy;

        #region Constructing
        protected override Placement CheckPlacement(Placement placement)
        {
            return placement;
        }

        public override void CheckStructure()
        {
            // The tile's own Rigidbody is removed before the tile joins a structure; Unity's
            // Destroy takes effect at the end of the frame, not immediately.
            Destroy(GetComponent<Rigidbody>());
            base.CheckStructure();
            // Only a tile snapped by a RAFT connector feeds the structure's buoyancy. After the
            // add, Recenter moves the root to the mean tile position and Resize then runs on the
            // updated list.
            if (MyConnector.Type == ConnectorType.RAFT)
            {
                Construction_STRUCTURE_RAFT structureRaft = Structure as Construction_STRUCTURE_RAFT;
                structureRaft.StructureBuoyancy.RaftBuoyancys.Add(_raftBuoyancy);
                structureRaft.Recenter();
                structureRaft.StructureBuoyancy.Resize();
            }
        }
        #endregion

        #region BaseObject
        public override void Damage(float damage)
        {
            for (int i = 0; i < MyConnectors.Length; i++)
            {
                Connector connector = MyConnectors[i];
                // Only RAFT_FLOOR, VEHICLE_MAST, VEHICLE_MOTOR and OUTRIGGER connectors count as
                // supports; other invalid connectors don't block damage.
                if (connector.Type == ConnectorType.RAFT_FLOOR || connector.Type == ConnectorType.VEHICLE_MAST || connector.Type == ConnectorType.VEHICLE_MOTOR || connector.Type == ConnectorType.OUTRIGGER)
                    if (!connector.IsValid)
                    {
                        Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                        Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. It supports other buildings.", 2f);
                        return;
                    }
            }
            base.Damage(damage);
        }

        public override void Destroy()
        {
            base.Destroy();
            // The buoyancy entry is removed after base.Destroy, followed by the same Recenter and
            // Resize order used when adding.
            if (MyConnector.Type == ConnectorType.RAFT)
            {
                Construction_STRUCTURE_RAFT structureRaft = Structure as Construction_STRUCTURE_RAFT;
                structureRaft.StructureBuoyancy.RaftBuoyancys.Remove(_raftBuoyancy);
                structureRaft.Recenter();
                structureRaft.StructureBuoyancy.Resize();
            }
        }
        #endregion

        #region ISaveable
        public override void Load(JObject data)
        {
            base.Load(data);
            // Load removes the Rigidbody too; the buoyancy list is rebuilt by the raft structure's
            // deferred load step, which gathers child RaftBuoyancy components.
            Destroy(GetComponent<Rigidbody>());
        }
        #endregion
    }
}
