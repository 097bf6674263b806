// Stand-in for Nez (no registry serves it): buttons and axes made of keyboard and game pad nodes.
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Nez
{
    public abstract class VirtualInput
    {
        public enum OverlapBehavior
        {
            CancelOut,
            TakeOlder,
            TakeNewer
        }

        protected VirtualInput() => Input.VirtualInputs.Add(this);

        public void Deregister() => Input.VirtualInputs.Remove(this);

        public abstract void Update();
    }

    public abstract class VirtualInputNode
    {
        public virtual void Update()
        {
        }
    }

    public class VirtualButton : VirtualInput
    {
        public readonly List<Node> Nodes = new List<Node>();
        public float BufferTime;
        float _bufferCounter;

        /// <summary>A press is kept for bufferTime seconds, so IsPressed stays true that long.</summary>
        public VirtualButton(float bufferTime = 0f) => BufferTime = bufferTime;

        public override void Update()
        {
            // The counter is never cleared when no node is down, so a buffered press stays true
            // for BufferTime even after release; Nez's VirtualButton zeroes it once no node is
            // held.
            _bufferCounter -= Time.UnscaledDeltaTime;
            foreach (var node in Nodes)
            {
                node.Update();
                if (node.IsPressed)
                    _bufferCounter = BufferTime;
            }
        }

        public bool IsDown
        {
            get
            {
                foreach (var node in Nodes)
                    if (node.IsDown)
                        return true;
                return false;
            }
        }

        public bool IsPressed
        {
            get
            {
                if (_bufferCounter > 0)
                    return true;
                foreach (var node in Nodes)
                    if (node.IsPressed)
                        return true;
                return false;
            }
        }

        public bool IsReleased
        {
            get
            {
                foreach (var node in Nodes)
                    if (node.IsReleased)
                        return true;
                return false;
            }
        }

        public abstract class Node : VirtualInputNode
        {
            public abstract bool IsDown { get; }
            public abstract bool IsPressed { get; }
            public abstract bool IsReleased { get; }
        }

        public class KeyboardKey : Node
        {
            public Keys Key;

            public KeyboardKey(Keys key) => Key = key;

            public override bool IsDown => Input.IsKeyDown(Key);
            public override bool IsPressed => Input.IsKeyPressed(Key);
            public override bool IsReleased => Input.IsKeyReleased(Key);
        }

        public class GamePadButton : Node
        {
            public int GamepadIndex;
            public Buttons Button;

            public GamePadButton(int gamepadIndex, Buttons button)
            {
                GamepadIndex = gamepadIndex;
                Button = button;
            }

            public override bool IsDown => Input.GamePads[GamepadIndex].IsButtonDown(Button);
            public override bool IsPressed => Input.GamePads[GamepadIndex].IsButtonPressed(Button);
            public override bool IsReleased => Input.GamePads[GamepadIndex].IsButtonReleased(Button);
        }
    }

    public class VirtualIntegerAxis : VirtualInput
    {
        public readonly List<VirtualAxis.Node> Nodes = new List<VirtualAxis.Node>();

        public override void Update()
        {
            foreach (var node in Nodes)
                node.Update();
        }

        /// <summary>-1, 0 or 1: the first node with a value decides.</summary>
        public int Value
        {
            get
            {
                foreach (var node in Nodes)
                {
                    var value = node.Value;
                    if (value != 0)
                        return System.Math.Sign(value);
                }
                return 0;
            }
        }
    }

    public class VirtualAxis : VirtualInput
    {
        public readonly List<Node> Nodes = new List<Node>();

        public override void Update()
        {
            foreach (var node in Nodes)
                node.Update();
        }

        public float Value
        {
            get
            {
                foreach (var node in Nodes)
                {
                    var value = node.Value;
                    if (value != 0)
                        return value;
                }
                return 0;
            }
        }

        public abstract class Node : VirtualInputNode
        {
            public abstract float Value { get; }
        }

        public class KeyboardKeys : Node
        {
            public OverlapBehavior OverlapBehavior;
            public Keys Negative, Positive;
            float _value;
            bool _turned;

            public KeyboardKeys(OverlapBehavior overlapBehavior, Keys negative, Keys positive)
            {
                OverlapBehavior = overlapBehavior;
                Negative = negative;
                Positive = positive;
            }

            public override void Update()
            {
                var negative = Input.IsKeyDown(Negative);
                var positive = Input.IsKeyDown(Positive);
                if (negative && positive)
                {
                    switch (OverlapBehavior)
                    {
                        case OverlapBehavior.CancelOut:
                            _value = 0;
                            break;
                        case OverlapBehavior.TakeNewer:
                            // the key pressed last wins, once both are held
                            if (!_turned)
                            {
                                _value *= -1;
                                _turned = true;
                            }
                            break;
                    }
                }
                else
                {
                    _turned = false;
                    _value = positive ? 1 : negative ? -1 : 0;
                }
            }

            public override float Value => _value;
        }

        public class GamePadLeftStickX : Node
        {
            readonly int _gamepadIndex;
            readonly float _deadzone;

            public GamePadLeftStickX(int gamepadIndex = 0, float deadzone = 0f)
            {
                _gamepadIndex = gamepadIndex;
                _deadzone = deadzone;
            }

            public override float Value => Input.GamePads[_gamepadIndex].GetLeftStick(_deadzone).X;
        }

        public class GamePadLeftStickY : Node
        {
            readonly int _gamepadIndex;
            readonly float _deadzone;

            public GamePadLeftStickY(int gamepadIndex = 0, float deadzone = 0f)
            {
                _gamepadIndex = gamepadIndex;
                _deadzone = deadzone;
            }

            public override float Value => Input.GamePads[_gamepadIndex].GetLeftStick(_deadzone).Y;
        }

        public class GamePadDpadLeftRight : Node
        {
            readonly int _gamepadIndex;

            public GamePadDpadLeftRight(int gamepadIndex = 0) => _gamepadIndex = gamepadIndex;

            public override float Value
            {
                get
                {
                    var pad = Input.GamePads[_gamepadIndex];
                    return pad.DpadRightDown ? 1f : pad.DpadLeftDown ? -1f : 0f;
                }
            }
        }

        public class GamePadDpadUpDown : Node
        {
            readonly int _gamepadIndex;

            public GamePadDpadUpDown(int gamepadIndex = 0) => _gamepadIndex = gamepadIndex;

            public override float Value
            {
                get
                {
                    var pad = Input.GamePads[_gamepadIndex];
                    return pad.DpadDownDown ? 1f : pad.DpadUpDown ? -1f : 0f;
                }
            }
        }
    }
}
