// Stand-in for Nez (no registry serves it): a UI element holding child elements, drawn in order.
using System.Collections.Generic;

namespace Nez.UI
{
    public class Group : Element
    {
        protected readonly List<Element> Children = new List<Element>();

        public T AddElement<T>(T element) where T : Element => InsertElement(Children.Count, element);

        /// <summary>Adds the element at the index in the drawing order (0 is drawn first), taking it from any old parent.</summary>
        public T InsertElement<T>(int index, T element) where T : Element
        {
            element.Remove();
            element.Parent = this;
            Children.Insert(index, element);
            return element;
        }

        public virtual bool RemoveElement(Element element)
        {
            if (!Children.Remove(element))
                return false;
            element.Parent = null;
            return true;
        }

        /// <summary>Whether this group sets the child's size and position; a plain group leaves children where they are put.</summary>
        internal virtual bool LaysOut(Element child) => false;

        protected override void Layout()
        {
            foreach (var child in Children)
                child.Validate();
        }

        public override void Draw(Batcher batcher, float parentAlpha)
        {
            foreach (var child in Children)
                child.DrawIfVisible(batcher, parentAlpha);
        }
    }
}
