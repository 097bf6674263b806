// Stand-in for Nez (no registry serves it): a named holder of components with a transform.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nez
{
    public class Entity
    {
        public Scene Scene;
        public string Name;
        public readonly Transform Transform;
        public readonly ComponentList Components;
        public int Tag;
        bool _enabled = true;
        int _updateOrder;

        public Entity(string name = null)
        {
            Name = name;
            Transform = new Transform(this);
            Components = new ComponentList(this);
        }

        public bool IsDestroyed { get; private set; }

        public Vector2 Position
        {
            get => Transform.Position;
            set => Transform.Position = value;
        }

        public bool Enabled
        {
            get => _enabled;
            set => SetEnabled(value);
        }

        public int UpdateOrder
        {
            get => _updateOrder;
            set
            {
                _updateOrder = value;
                Scene?.Entities.MarkOrderDirty();
            }
        }

        public Entity SetEnabled(bool isEnabled)
        {
            if (_enabled == isEnabled)
                return this;
            _enabled = isEnabled;
            Components.OnEntityEnabledChanged(isEnabled);
            return this;
        }

        public Entity SetTag(int tag)
        {
            Tag = tag;
            return this;
        }

        public Entity SetPosition(Vector2 position)
        {
            Transform.Position = position;
            return this;
        }

        public T AddComponent<T>(T component) where T : Component
        {
            component.Entity = this;
            Components.Add(component);
            component.Initialize();
            return component;
        }

        public T AddComponent<T>() where T : Component, new() => AddComponent(new T());

        public T GetComponent<T>() where T : class => Components.GetComponent<T>();

        public bool HasComponent<T>() where T : class => Components.GetComponent<T>() != null;

        public List<T> GetComponents<T>() where T : class
        {
            var list = new List<T>();
            Components.GetComponents(list);
            return list;
        }

        public void GetComponents<T>(List<T> list) where T : class => Components.GetComponents(list);

        public bool RemoveComponent<T>() where T : Component
        {
            var component = GetComponent<T>();
            if (component == null)
                return false;
            RemoveComponent(component);
            return true;
        }

        public void RemoveComponent(Component component) => Components.Remove(component);

        /// <summary>Takes the entity out of its scene at the scene's next update.</summary>
        public void Destroy()
        {
            if (IsDestroyed)
                return;
            IsDestroyed = true;
            Scene?.Entities.Remove(this);
        }

        internal void OnTransformChanged() => Components.OnEntityTransformChanged();

        public virtual void OnAddedToScene()
        {
        }

        /// <summary>
        /// This stub removes every component whenever the entity leaves a scene, including when the
        /// scene ends; Nez removes them only from a destroyed entity and keeps them on one that was
        /// merely detached.
        /// </summary>
        public virtual void OnRemovedFromScene()
        {
            Components.RemoveAll();
        }

        public virtual void Update()
        {
            Components.UpdateLists();
            Components.Update();
        }

        public virtual void DebugRender(Batcher batcher) => Components.DebugRender(batcher);

        public override string ToString() => $"[Entity: name: {Name}, tag: {Tag}, enabled: {Enabled}]";
    }
}
