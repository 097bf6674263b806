// Stand-in for Nez (no registry serves it): the root of a UI canvas's element tree.
namespace Nez.UI
{
    public class Stage
    {
        readonly Group _root = new Group();

        public T AddElement<T>(T element) where T : Element => _root.AddElement(element);

        /// <summary>Lays the tree out, then draws it in screen space; the batcher must have begun.</summary>
        internal void Draw(Batcher batcher)
        {
            _root.Validate();
            _root.DrawIfVisible(batcher, 1f);
        }
    }
}
