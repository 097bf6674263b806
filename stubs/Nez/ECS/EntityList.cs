// Stand-in for Nez (no registry serves it): a scene's entities, taken in and let go between frames.
using System.Collections.Generic;

namespace Nez
{
    public class EntityList
    {
        readonly Scene _scene;
        readonly List<Entity> _entities = new List<Entity>();
        readonly List<Entity> _toAdd = new List<Entity>();
        readonly List<Entity> _toRemove = new List<Entity>();
        bool _orderDirty;

        public EntityList(Scene scene)
        {
            _scene = scene;
        }

        public int Count => _entities.Count;

        public Entity this[int index] => _entities[index];

        internal void MarkOrderDirty() => _orderDirty = true;

        public void Add(Entity entity) => _toAdd.Add(entity);

        public void Remove(Entity entity)
        {
            if (_toAdd.Remove(entity))
            {
                entity.Scene = null;
                return;
            }
            if (!_toRemove.Contains(entity))
                _toRemove.Add(entity);
        }

        public void RemoveAll()
        {
            UpdateLists();
            foreach (var entity in _entities.ToArray())
            {
                // Nez marks each entity destroyed here before removing it; this stub does not, so
                // IsDestroyed stays false.
                entity.OnRemovedFromScene();
                entity.Scene = null;
            }
            _entities.Clear();
        }

        /// <summary>Takes in new entities and lets go of destroyed ones, then settles each entity's components.</summary>
        public void UpdateLists()
        {
            if (_toRemove.Count > 0)
            {
                var removing = _toRemove.ToArray();
                _toRemove.Clear();
                foreach (var entity in removing)
                {
                    _entities.Remove(entity);
                    entity.OnRemovedFromScene();
                    entity.Scene = null;
                }
            }

            if (_toAdd.Count > 0)
            {
                var adding = _toAdd.ToArray();
                _toAdd.Clear();
                _entities.AddRange(adding);
                _orderDirty = true;
                foreach (var entity in adding)
                    entity.OnAddedToScene();
            }

            if (_orderDirty)
            {
                _orderDirty = false;
                // a stable sort keeps creation order among equal update orders
                var sorted = new List<Entity>(_entities);
                _entities.Clear();
                var index = 0;
                var keyed = sorted.ConvertAll(e => (e, index++));
                keyed.Sort((a, b) => a.e.UpdateOrder != b.e.UpdateOrder ? a.e.UpdateOrder.CompareTo(b.e.UpdateOrder) : a.Item2.CompareTo(b.Item2));
                foreach (var pair in keyed)
                    _entities.Add(pair.e);
            }

            for (var i = 0; i < _entities.Count; i++)
                _entities[i].Components.UpdateLists();
        }

        public void Update()
        {
            for (var i = 0; i < _entities.Count; i++)
            {
                var entity = _entities[i];
                if (entity.Enabled && !entity.IsDestroyed)
                    entity.Update();
            }
        }

        public Entity FindEntity(string name)
        {
            foreach (var entity in _entities)
                if (entity.Name == name && !_toRemove.Contains(entity))
                    return entity;
            foreach (var entity in _toAdd)
                if (entity.Name == name)
                    return entity;
            return null;
        }

        public List<Entity> EntitiesWithTag(int tag)
        {
            var list = new List<Entity>();
            foreach (var entity in AllEntities())
                if (entity.Tag == tag)
                    list.Add(entity);
            return list;
        }

        /// <summary>The entities in the scene and those waiting to join it, less those leaving.</summary>
        internal IEnumerable<Entity> AllEntities()
        {
            foreach (var entity in _entities)
                if (!_toRemove.Contains(entity))
                    yield return entity;
            foreach (var entity in _toAdd)
                yield return entity;
        }
    }
}
