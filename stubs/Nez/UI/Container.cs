// Stand-in for Nez (no registry serves it): a group whose one content element fills it; other children stay where they are put.
namespace Nez.UI
{
    public class Container : Group
    {
        readonly Element _content;

        public Container()
        {
        }

        public Container(Element content)
        {
            _content = AddElement(content);
        }

        internal override bool LaysOut(Element child) => child == _content;

        public override float PreferredWidth => _content != null ? _content.PreferredWidth : base.PreferredWidth;

        public override float PreferredHeight => _content != null ? _content.PreferredHeight : base.PreferredHeight;

        protected override void Layout()
        {
            if (_content != null && _content.Parent == this)
                _content.SetBounds(0, 0, Width, Height);
            base.Layout();
        }
    }
}
