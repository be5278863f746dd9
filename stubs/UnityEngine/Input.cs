// Stand-in for the Input System package: actions that the host or a test starts, cancels and gives values to.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        object value;
        public string name { get; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> started, canceled;

        static readonly List<InputAction> actions = new List<InputAction>();

        public InputAction(string name = null) { this.name = name; actions.Add(this); }

        /// <summary>The enabled actions of that name, for the host or a test to drive.</summary>
        public static IEnumerable<InputAction> Enabled(string name) => actions.Where(a => a.enabled && a.name == name).ToList();

        public struct CallbackContext
        {
            public InputAction action { get; internal set; }
        }

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
        public T ReadValue<T>() where T : struct => value is T v ? v : default;

        /// <summary>The host's or a test's input: the action's value.</summary>
        public void SetValue<T>(T newValue) where T : struct
        {
            value = newValue;
        }

        /// <summary>The host's or a test's input: the control is pressed (started) or released (canceled).</summary>
        public void Press(bool down)
        {
            if (!enabled) return;
            (down ? started : canceled)?.Invoke(new CallbackContext { action = this });
        }
    }
}
