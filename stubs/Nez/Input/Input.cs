// Stand-in for Nez (no registry serves it): keyboard and game pad state, frame to frame.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Nez
{
    public static class Input
    {
        const int MaxSupportedGamePads = 4;
        static KeyboardState _previousKeyboardState, _currentKeyboardState;
        internal static readonly List<VirtualInput> VirtualInputs = new List<VirtualInput>();

        public static GamePadData[] GamePads { get; } = CreateGamePads();

        static GamePadData[] CreateGamePads()
        {
            var pads = new GamePadData[MaxSupportedGamePads];
            for (var i = 0; i < pads.Length; i++)
                pads[i] = new GamePadData((PlayerIndex)i);
            return pads;
        }

        internal static void Update()
        {
            _previousKeyboardState = _currentKeyboardState;
            // Only the keyboard and game pads are read here. Nez's Input.Update also updates mouse
            // and touch state.
            _currentKeyboardState = Keyboard.GetState();
            foreach (var pad in GamePads)
                pad.Update();
            foreach (var virtualInput in VirtualInputs.ToArray())
                virtualInput.Update();
        }

        public static bool IsKeyDown(Keys key) => _currentKeyboardState.IsKeyDown(key);

        public static bool IsKeyDown(Keys keyA, Keys keyB) => IsKeyDown(keyA) || IsKeyDown(keyB);

        /// <summary>Down this frame and not the one before.</summary>
        public static bool IsKeyPressed(Keys key) => _currentKeyboardState.IsKeyDown(key) && !_previousKeyboardState.IsKeyDown(key);

        /// <summary>Up this frame and down the one before.</summary>
        public static bool IsKeyReleased(Keys key) => !_currentKeyboardState.IsKeyDown(key) && _previousKeyboardState.IsKeyDown(key);
    }

    public class GamePadData
    {
        readonly PlayerIndex _playerIndex;
        GamePadState _previousState, _currentState;
        float _vibrationTime;

        public GamePadData(PlayerIndex playerIndex) => _playerIndex = playerIndex;

        internal void Update()
        {
            if (_vibrationTime > 0)
            {
                _vibrationTime -= Time.UnscaledDeltaTime;
                if (_vibrationTime <= 0)
                    StopVibration();
            }
            _previousState = _currentState;
            _currentState = GamePad.GetState(_playerIndex);
        }

        public bool IsButtonDown(Buttons button) => _currentState.IsButtonDown(button);

        public bool IsButtonPressed(Buttons button) => _currentState.IsButtonDown(button) && !_previousState.IsButtonDown(button);

        public bool IsButtonReleased(Buttons button) => !_currentState.IsButtonDown(button) && _previousState.IsButtonDown(button);

        public Vector2 GetLeftStick(float deadzone)
        {
            var stick = _currentState.ThumbSticks.Left;
            return stick.LengthSquared() < deadzone * deadzone ? Vector2.Zero : new Vector2(stick.X, -stick.Y);
        }

        public bool DpadLeftDown => _currentState.DPad.Left == ButtonState.Pressed;
        public bool DpadRightDown => _currentState.DPad.Right == ButtonState.Pressed;
        public bool DpadUpDown => _currentState.DPad.Up == ButtonState.Pressed;
        public bool DpadDownDown => _currentState.DPad.Down == ButtonState.Pressed;

        /// <summary>Rumbles the pad for duration seconds.</summary>
        public void SetVibration(float left, float right, float duration)
        {
            _vibrationTime = duration;
            GamePad.SetVibration(_playerIndex, left, right);
        }

        public void StopVibration()
        {
            _vibrationTime = 0;
            GamePad.SetVibration(_playerIndex, 0, 0);
        }
    }
}
