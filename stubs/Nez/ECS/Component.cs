// Stand-in for Nez (no registry serves it): the component base and the per-frame update interface.
namespace Nez
{
    public interface IUpdatable
    {
        bool Enabled { get; }
        int UpdateOrder { get; }
        void Update();
    }

    public class Component
    {
        public Entity Entity;
        bool _enabled = true;
        int _updateOrder;

        public Transform Transform => Entity.Transform;

        /// <summary>Enabled only while both the component and its entity are.</summary>
        public bool Enabled
        {
            get => Entity != null ? Entity.Enabled && _enabled : _enabled;
            set => SetEnabled(value);
        }

        public int UpdateOrder
        {
            get => _updateOrder;
            set
            {
                _updateOrder = value;
                Entity?.Components.MarkOrderDirty();
            }
        }

        public Component SetEnabled(bool isEnabled)
        {
            if (_enabled == isEnabled)
                return this;
            _enabled = isEnabled;
            if (Entity != null && Entity.Components.IsAttached(this))
            {
                if (_enabled)
                    OnEnabled();
                else
                    OnDisabled();
            }
            return this;
        }

        /// <summary>Called once, right after the component is given to an entity.</summary>
        public virtual void Initialize()
        {
        }

        /// <summary>Called when the entity's component list takes the component in.</summary>
        public virtual void OnAddedToEntity()
        {
        }

        public virtual void OnRemovedFromEntity()
        {
        }

        public virtual void OnEnabled()
        {
        }

        public virtual void OnDisabled()
        {
        }

        public virtual void DebugRender(Batcher batcher)
        {
        }
    }
}
