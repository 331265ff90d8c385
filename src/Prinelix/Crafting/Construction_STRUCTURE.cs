/*
 * A root object that groups the constructions of one build. Pieces register and unregister through
 * AddConstruction and RemoveConstruction, and when the list becomes empty the root passes its
 * GameObject to BravaNia.Destroy. Saving writes only reference ids. Loading queues each id on
 * LevelLoader's DeferredLoading; when that runs, the piece is found, re-parented under this root,
 * given its saved local pose and registered again.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_STRUCTURE : BaseObject
    {
        private List<Constructing> _constructions = new List<Constructing>();

        protected List<Constructing> Constructions
        {
            get { return _constructions; }
        }

        public void AddConstruction(Constructing constructing)
        {
            _constructions.Add(constructing);
        }

        public void RemoveConstruction(Constructing constructing)
        {
            _constructions.Remove(constructing);
            // The emptiness check runs after every removal, even when the piece was not in the
            // list.
            if (_constructions.Count == 0)
                BravaNia.Destroy(gameObject);
        }

        public T GetConstruction<T>() where T : Constructing
        {
            // Matches the exact runtime type, so a subclass of T is not returned; the result is
            // null when nothing matches.
            return _constructions.FirstOrDefault(construction => construction.GetType() == typeof(T)) as T;
        }

        public virtual void Recenter() { }

        #region ISaveable
        public override JObject Save()
        {
            JObject data = base.Save();
            JObject constructionsData = new JObject();
            for (int i = 0; i < _constructions.Count; i++)
            {
                var construction = _constructions[i];
                // Keys carry the index and the object name, such as "[2]" followed by the name, so
                // pieces with equal names stay distinct; Load reads only the values.
                constructionsData.AddField("[" + i + "]" + construction.name, construction.ReferenceId);
            }
            data.AddField("Constructions", constructionsData);
            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);

            JObject field = data.GetField("Constructions");
            if (field != null && !field.IsNull())
                for (int i = 0; i < field.Children.Count; i++)
                {
                    JObject constructionData = field.Children[i];
                    string referenceId = constructionData.GetValue<string>();
                    // The lookup is queued on DeferredLoading instead of running now, and an id
                    // that finds no Constructing is skipped.
                    LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                    {
                        Constructing construction = referenceId.FindObjectByReferenceIdOfType<Constructing>();
                        if (construction)
                        {
                            construction.Structure = this;
                            construction.TransformParent = transform;
                            construction.transform.parent = transform;
                            // Pos and Rot are applied as local values under this root, and the
                            // scale is reset to one.
                            construction.transform.localPosition = construction.Pos;
                            construction.transform.localRotation = construction.Rot;
                            construction.transform.localScale = Vector3.one;
                            AddConstruction(construction);
                        }
                    });
                }
        }
        #endregion
    }
}
