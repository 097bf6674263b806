/*
 * Wraps Nez virtual buttons and two integer axes into a six-button pad with a direction, bound to
 * keyboard keys and the first gamepad. OnActive binds the inputs and enables the pad, and DeActive
 * disables it and removes every binding, so the two should alternate. Most queries read the Nez
 * state directly. The just-pressed and just-released checks instead compare the current state with
 * a per-button snapshot that LateUpdate takes through Register at the end of each frame. Several
 * press queries also record whether the keyboard or a gamepad was used last.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nez;
using Nez.Console;
using System.Collections.Generic;
using QualeLia;
namespace GalnoLio
{
    public  class GBAControl
    {
        private bool enabled;
        private VirtualButton btnB, btnA, btnL, btnR, btnPause;

        private VirtualButton btnSelect;
        private VirtualIntegerAxis xAxisInput, yAxisInput;
        /// <summary>
        /// Holds each button's IsReleased as of the last Register call. IsBtnJustReleased reads it
        /// so that a release already seen in the snapshot is not reported again.
        /// </summary>
        private Dictionary<VirtualButton, bool> lastBtnReleasedDict;
        /// <summary>
        /// Holds each button's IsDown as of the last Register call. IsBtnJustPressed treats a
        /// button that is down now but false here as a new press.
        /// </summary>
        private Dictionary<VirtualButton, bool> lastBtnDownDict;
        public bool Enabled { get => enabled; set { enabled = value; } }
        /// <summary>
        /// Each component comes from a VirtualIntegerAxis, so it is -1, 0 or 1. On the keyboard, W
        /// gives y = -1 and S gives y = 1, because the negative key is listed first in Setup.
        /// </summary>
        public Vector2 DirectionValue
        {
            get
            {
                if (!enabled) return Vector2.Zero;
                else if (DebugConsole.Instance.IsOpen) return Vector2.Zero;
                return new Vector2(xAxisInput.Value, yAxisInput.Value);
            }
        }
        /// <summary>
        /// Starts as None and is changed only by CheckUpdateControlMode, so once a mode is set it
        /// never returns to None.
        /// </summary>
        ControlMode controlMode = ControlMode.None;
        public bool IsUsingJoystick => controlMode == ControlMode.Joystick;
        public bool IsUsingKeyboard => controlMode == ControlMode.Keyboard;

        public GBAControl()
        {
            enabled = false;
            // Each button passes 0.2 to the Nez VirtualButton constructor as its buffer time.
            btnB = new VirtualButton(0.2f);
            btnA = new VirtualButton(0.2f);
            btnL = new VirtualButton(0.2f);
            btnR = new VirtualButton(0.2f);
            btnPause = new VirtualButton(0.2f);
            btnSelect = new VirtualButton(0.2f);
            xAxisInput = new VirtualIntegerAxis();
            yAxisInput = new VirtualIntegerAxis();
            // Both dictionaries get an entry for all six buttons here, so the indexer lookups in
            // Register, ResetData and the just-pressed and just-released checks always find their
            // key.
            lastBtnReleasedDict = new Dictionary<VirtualButton, bool>();
            lastBtnReleasedDict.Add(btnA, false);
            lastBtnReleasedDict.Add(btnB, false);
            lastBtnReleasedDict.Add(btnL, false);
            lastBtnReleasedDict.Add(btnR, false);
            lastBtnReleasedDict.Add(btnPause, false);
            lastBtnReleasedDict.Add(btnSelect, false);

            lastBtnDownDict = new Dictionary<VirtualButton, bool>();
            lastBtnDownDict.Add(btnA, false);
            lastBtnDownDict.Add(btnB, false);
            lastBtnDownDict.Add(btnL, false);
            lastBtnDownDict.Add(btnR, false);
            lastBtnDownDict.Add(btnPause, false);
            lastBtnDownDict.Add(btnSelect, false);

        }
        /// <summary>
        /// Unlike most queries, this method and IsBtnAReleased ignore both the enabled flag and the
        /// debug console, and return the Nez release state as it is.
        /// </summary>
        public bool IsBtnBReleased()
        {
            return btnB.IsReleased;
        }
        public bool IsBtnAReleased()
        {
            return btnA.IsReleased;

        }
        public bool IsBtnAJustReleased() { return IsBtnJustReleased(btnA); }
        /// <summary>
        /// Finds the first binding node of the button that reports pressed and sets controlMode
        /// from that node's type. OnControlModeChange is called only when the mode actually
        /// changes. The loop stops at that first pressed node, so if a key and a gamepad button go
        /// down together, the node added earlier in Setup decides; for btnB that is the K key.
        /// </summary>
        void CheckUpdateControlMode(VirtualButton button)
        {
            foreach (var node in button.Nodes)
            {
                if (node.IsPressed)
                {
                    if (node is VirtualButton.KeyboardKey)
                    {
                        if (controlMode != ControlMode.Keyboard)
                        {
                            this.controlMode = ControlMode.Keyboard;
                            OnControlModeChange(ControlMode.Keyboard);
                        }
                    }
                    if (node is VirtualButton.GamePadButton)
                    {
                        if (controlMode != ControlMode.Joystick)
                        {
                            this.controlMode = ControlMode.Joystick;
                            OnControlModeChange(ControlMode.Joystick);
                        }
                    }
                    break;
                }
            }
        }
        void OnControlModeChange(ControlMode targetMode)
        {
        }
        /// <summary>
        /// CheckUpdateControlMode runs only on a true result, so a press blocked by the console or
        /// by the disabled state never changes the control mode.
        /// </summary>
        public bool IsBtnAPressed()
        {
            if (DebugConsole.Instance.IsOpen) return false;
            var result = enabled && btnA.IsPressed;
            if (result)
                CheckUpdateControlMode(btnA);
            return result;
        }
        public bool IsBtnAJustPressed() { return IsBtnJustPressed(btnA); }
        public bool IsBtnBPressed()
        {

            if (DebugConsole.Instance.IsOpen) return false;
            // Unlike the A variant, this does not update the control mode.
            return enabled && btnB.IsPressed;

        }
        public bool IsBtnBJustPressed() { return IsBtnJustPressed(btnB); }

        public bool IsBtnBDown()
        {
            // IsDown stays true while the button is held, so the control mode is rechecked every
            // frame it is held. This query does not check the debug console.
            var result = enabled && btnB.IsDown; ;
            if (result)
                CheckUpdateControlMode(btnB);
            return result;
        }
        public bool IsBtnLPressed()
        {
            var result = enabled && btnL.IsPressed;
            if (result)
                CheckUpdateControlMode(btnL);
            return result;
        }
        public bool IsBtnLReleased()
        {
            var result = enabled && btnL.IsReleased;
            if (result)
                CheckUpdateControlMode(btnL);
            return result;
        }
        public bool IsBtnRPressed()
        {
            var result = enabled && btnR.IsPressed;
            if (result)
                CheckUpdateControlMode(btnR);
            return result;
        }

        public bool IsBtnRReleased()
        {
            return enabled && btnR.IsReleased;
        }
        public bool IsBtnPausePressed()
        {
            var result = enabled && btnPause.IsPressed;
            if (result)
                CheckUpdateControlMode(btnPause);
            return result;
        }
        public bool IsBtnPauseJustPressed() { return IsBtnJustPressed(btnPause); }

        public bool IsBtnPauseReleased()
        {
            return enabled && btnPause.IsReleased;
        }
        public bool IsBtnPauseJustReleased() { return IsBtnJustReleased(btnPause); }
        public bool IsBtnSelectPressed()
        {
            var result = enabled && btnSelect.IsPressed;
            if (result)
                CheckUpdateControlMode(btnSelect);
            return result;
        }
        public bool IsBtnSelectReleased()
        {
            return enabled && btnSelect.IsReleased;
        }
        /// <summary>
        /// Detects a press edge against the snapshot. If B was up at the last Register and is down
        /// now, this returns true for the frame. After LateUpdate stores true, the next frame
        /// returns false until the button is let go and a Register records it up again.
        /// </summary>
        bool IsBtnJustPressed(VirtualButton button)
        {
            if (!enabled) return false;
            else if (DebugConsole.Instance.IsOpen) return false;
            var result = button.IsDown && !lastBtnDownDict[button];
            if (result)
                CheckUpdateControlMode(button);
            return result;
        }
        /// <summary>
        /// True only when the button reports released now and the last Register did not already
        /// record it as released, so each release is reported at most once between snapshots.
        /// </summary>
        bool IsBtnJustReleased(VirtualButton button)
        {
            if (!enabled) return false;
            else if (DebugConsole.Instance.IsOpen) return false;
            return !lastBtnReleasedDict[button] && button.IsReleased;

        }
        public void Update()
        {
        }
        /// <summary>
        /// Must run after every query in the frame. If it ran earlier, the snapshot would equal the
        /// current state and every just-pressed or just-released check would return false.
        /// </summary>
        public void LateUpdate()
        {
            Register();
        }
        public void Register()
        {
            // While the pad is disabled the snapshot is left untouched, so the values from before
            // disabling persist; ResetData sets them back to false.
            if (!enabled) return;
            lastBtnReleasedDict[btnA] = btnA.IsReleased;
            lastBtnReleasedDict[btnB] = btnB.IsReleased;
            lastBtnReleasedDict[btnL] = btnL.IsReleased;
            lastBtnReleasedDict[btnR] = btnR.IsReleased;
            lastBtnReleasedDict[btnPause] = btnPause.IsReleased;
            lastBtnReleasedDict[btnSelect] = btnSelect.IsReleased;

            lastBtnDownDict[btnA] = btnA.IsDown;
            lastBtnDownDict[btnB] = btnB.IsDown;
            lastBtnDownDict[btnL] = btnL.IsDown;
            lastBtnDownDict[btnR] = btnR.IsDown;
            lastBtnDownDict[btnPause] = btnPause.IsDown;
            lastBtnDownDict[btnSelect] = btnSelect.IsDown;
        }

        /// <summary>
        /// After this, a button still held at the next query counts as just pressed, because its
        /// stored down state is false.
        /// </summary>
        public void ResetData()
        {
            VirtualButton[] btns = { btnA, btnB, btnL, btnR, btnPause, btnSelect };
            foreach (var item in btns)
            {
                lastBtnReleasedDict[item] = false;
            }
            foreach (var item in btns)
            {
                lastBtnDownDict[item] = false;
            }
        }

        /// <summary>
        /// Adds nodes instead of replacing them, so calling it a second time without DeActive in
        /// between binds every input twice. All gamepad nodes use gamepad index 0.
        /// </summary>
        void Setup()
        {
            btnB.Nodes.Add(new VirtualButton.KeyboardKey(Keys.K));
            btnB.Nodes.Add(new VirtualButton.GamePadButton(0, Buttons.A));
            btnB.Nodes.Add(new VirtualButton.GamePadButton(0, Buttons.Y));

            btnA.Nodes.Add(new VirtualButton.KeyboardKey(Keys.J));
            btnA.Nodes.Add(new VirtualButton.GamePadButton(0, Buttons.B));
            btnA.Nodes.Add(new VirtualButton.GamePadButton(0, Buttons.X));

            btnL.Nodes.Add(new VirtualButton.KeyboardKey(Keys.L));
            btnL.Nodes.Add(new VirtualButton.GamePadButton(0, Buttons.LeftShoulder));
            btnL.Nodes.Add(new VirtualButton.GamePadButton(0, Buttons.LeftTrigger));

            btnR.Nodes.Add(new VirtualButton.KeyboardKey(Keys.I));
            btnR.Nodes.Add(new VirtualButton.GamePadButton(0, Buttons.RightShoulder));
            btnR.Nodes.Add(new VirtualButton.GamePadButton(0, Buttons.RightTrigger));

            btnPause.Nodes.Add(new VirtualButton.KeyboardKey(Keys.Enter));
            // Escape is bound to pause only when GameConfig.IsRelease is true, while Enter, Start
            // and Back are always bound.
            if (GameConfig.IsRelease)
                btnPause.Nodes.Add(new VirtualButton.KeyboardKey(Keys.Escape));
            btnPause.Nodes.Add(new VirtualButton.GamePadButton(0, Buttons.Start));
            btnPause.Nodes.Add(new VirtualButton.GamePadButton(0, Buttons.Back));

            xAxisInput.Nodes.Add(new VirtualAxis.GamePadDpadLeftRight(0));
            // 0.1 is the dead zone passed to the stick node, so a stick deflection smaller than
            // that reads as zero.
            xAxisInput.Nodes.Add(new VirtualAxis.GamePadLeftStickX(0, 0.1f));
            // TakeNewer means that when both keys of a pair are held, the key pressed most
            // recently sets the sign.
            xAxisInput.Nodes.Add(new VirtualAxis.KeyboardKeys(VirtualInput.OverlapBehavior.TakeNewer, Keys.Left, Keys.Right));
            xAxisInput.Nodes.Add(new VirtualAxis.KeyboardKeys(VirtualInput.OverlapBehavior.TakeNewer, Keys.A, Keys.D));

            yAxisInput.Nodes.Add(new VirtualAxis.GamePadDpadUpDown(0));
            yAxisInput.Nodes.Add(new VirtualAxis.GamePadLeftStickY(0, 0.1f));
            yAxisInput.Nodes.Add(new VirtualAxis.KeyboardKeys(VirtualInput.OverlapBehavior.TakeNewer, Keys.W, Keys.S));
        }

        public void OnActive()
        {
            // Bindings are added before enabled becomes true, so no enabled query sees a pad
            // without bindings.
            Setup();
            enabled = true;
        }
        /// <summary>
        /// Only the binding nodes are cleared, so the same button and axis objects can be rebound
        /// by OnActive. The snapshot dictionaries are not reset here.
        /// </summary>
        public void DeActive()
        {
            enabled = false;
            xAxisInput.Nodes.Clear();
            yAxisInput.Nodes.Clear();

            VirtualButton[] btns = { btnA,btnB,btnL,btnR,btnPause,btnSelect };
            foreach (var item in btns)
            {
                item.Nodes.Clear();
            }
        }
    }
}
