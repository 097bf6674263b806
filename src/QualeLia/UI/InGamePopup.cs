/*
 * Base class for modal popups drawn in a UI container. A subclass factory calls Init, which runs
 * OnInit to build the background and content, inserts the background at index 0 behind everything
 * else, and hides the root. Open shows the root and pushes the popup's own GBAControl onto the
 * controller stack. Close hides the root, pops that controller only if it is still on top, then
 * raises OnCloseEvent. isPausingPressInOpen keeps the pause press that opened the popup from
 * acting until it is released.
 */
using System;
using Nez;
using Nez.UI;
using GalnoLio;

namespace QualeLia.UI
{
    public abstract class InGamePopup
    {
        protected Container root;

        public bool IsOpening
        {
            get { return isOpening; }
        }

        protected bool isOpening = false;

        protected Image backgroundImage;

        protected GBAControl control;
        
        public event Action OnCloseEvent;

        protected InGamePopup(Container container)
        {
            root = container;
            isOpening = false;
            control = new GBAControl();
        }

        protected void Init()
        {
            OnInit();
            root.InsertElement(0, backgroundImage);

            isOpening = false;
            root.SetVisible(false);
        }

        protected abstract void OnInit();
        protected abstract void OnOpen();
        protected abstract void OnClose();

        protected bool isPausingPressInOpen = false;

        protected virtual void InitControl()
        {
            ControllerService service =
                Core.GetGlobalManager<ControllerService>();
            service.PushController(control);
            control.ResetData();
            control.Register();
        }

        protected virtual void RemoveControl()
        {
            ControllerService service =
                Core.GetGlobalManager<ControllerService>();
            if (control != null)
            {
                if (service.Peek() == control)
                {
                    service.PopController();
                }
            }
        }

        public virtual void Open()
        {
            // Calling Open again while the popup is open does nothing.
            if (isOpening) return;

            isOpening = true;
            root.SetVisible(true);

            InitControl();
            OnOpen();
            // Read after InitControl has reset the control, so subclasses can ignore a pause
            // button still held from the moment of opening.
            isPausingPressInOpen = control.IsBtnPausePressed();
        }

        public virtual void Close()
        {
            isOpening = false;
            root.SetVisible(false);
            RemoveControl();
            OnClose();

            OnCloseEvent?.Invoke();
        }

        public virtual void Update()
        {
            if (!isOpening) return;


            if (isPausingPressInOpen)
            {
                if (control.IsBtnPauseReleased())
                {
                    isPausingPressInOpen = false;
                }
            }
        }
    }
}
