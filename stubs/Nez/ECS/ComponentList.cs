// Stand-in for Nez (no registry serves it): an entity's components, taken in and let go between frames.
using System.Collections.Generic;

namespace Nez
{
    public class ComponentList
    {
        readonly Entity _entity;
        readonly List<Component> _components = new List<Component>();
        readonly List<Component> _toAdd = new List<Component>();
        readonly List<Component> _toRemove = new List<Component>();
        readonly List<IUpdatable> _updatables = new List<IUpdatable>();
        bool _orderDirty;

        public ComponentList(Entity entity)
        {
            _entity = entity;
        }

        public int Count => _components.Count;

        public Component this[int index] => _components[index];

        internal bool IsAttached(Component component) => _components.Contains(component);

        internal void MarkOrderDirty() => _orderDirty = true;

        public void Add(Component component) => _toAdd.Add(component);

        public void Remove(Component component)
        {
            if (_toAdd.Remove(component))
                return;
            if (!_toRemove.Contains(component))
                _toRemove.Add(component);
        }

        public void RemoveAll()
        {
            foreach (var component in _components)
                Detach(component);
            _components.Clear();
            _updatables.Clear();
            _toAdd.Clear();
            _toRemove.Clear();
        }

        /// <summary>
        /// Lets go of removed components and takes in added ones; OnAddedToEntity runs once all
        /// the new ones are in, so each can find the others.
        /// </summary>
        public void UpdateLists()
        {
            if (_toRemove.Count > 0)
            {
                var removing = _toRemove.ToArray();
                _toRemove.Clear();
                foreach (var component in removing)
                {
                    if (_components.Remove(component))
                    {
                        if (component is IUpdatable updatable)
                            _updatables.Remove(updatable);
                        Detach(component);
                    }
                }
            }

            while (_toAdd.Count > 0)
            {
                var adding = _toAdd.ToArray();
                _toAdd.Clear();
                foreach (var component in adding)
                {
                    _components.Add(component);
                    if (component is IUpdatable updatable)
                        _updatables.Add(updatable);
                    if (component is RenderableComponent renderable)
                        _entity.Scene?.RenderableComponents.Add(renderable);
                }
                _orderDirty = true;
                foreach (var component in adding)
                {
                    if (component.Entity != _entity)
                        continue;
                    component.OnAddedToEntity();
                    if (component.Enabled)
                        component.OnEnabled();
                }
            }

            if (_orderDirty)
            {
                _orderDirty = false;
                _updatables.Sort((a, b) => a.UpdateOrder.CompareTo(b.UpdateOrder));
            }
        }

        void Detach(Component component)
        {
            if (component is RenderableComponent renderable)
                _entity.Scene?.RenderableComponents.Remove(renderable);
            component.OnRemovedFromEntity();
            component.Entity = null;
        }

        public void Update()
        {
            for (var i = 0; i < _updatables.Count; i++)
            {
                var updatable = _updatables[i];
                if (updatable.Enabled && !_toRemove.Contains((Component)updatable))
                    updatable.Update();
            }
        }

        internal void OnEntityEnabledChanged(bool isEnabled)
        {
            foreach (var component in _components)
            {
                if (isEnabled)
                    component.OnEnabled();
                else
                    component.OnDisabled();
            }
        }

        internal void OnEntityTransformChanged()
        {
            foreach (var component in _components)
                OnEntityTransformChanged(component);
            foreach (var component in _toAdd)
                OnEntityTransformChanged(component);
        }

        /// <summary>
        /// Nez calls a virtual OnEntityTransformChanged on every component. This stub reaches only
        /// renderables and colliders, so no other component is told when its entity moves.
        /// </summary>
        static void OnEntityTransformChanged(Component component)
        {
            if (component is RenderableComponent renderable)
                renderable.MarkBoundsDirty();
            if (component is Collider collider)
                collider.OnEntityMoved();
        }

        public T GetComponent<T>() where T : class
        {
            foreach (var component in _components)
                if (component is T match && !_toRemove.Contains(component))
                    return match;
            foreach (var component in _toAdd)
                if (component is T match)
                    return match;
            return null;
        }

        public void GetComponents<T>(List<T> list) where T : class
        {
            foreach (var component in _components)
                if (component is T match && !_toRemove.Contains(component))
                    list.Add(match);
            foreach (var component in _toAdd)
                if (component is T match)
                    list.Add(match);
        }

        internal void DebugRender(Batcher batcher)
        {
            foreach (var component in _components)
                if (component.Enabled)
                    component.DebugRender(batcher);
        }
    }
}
