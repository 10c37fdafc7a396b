// Stand-in for InControl's PlayerActionSet: owns the actions, tracks the last input type and rebinding each frame
// (EngineHost.FrameStarted), and saves bindings as text: one "action name=binding;binding" line per action.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public abstract class PlayerActionSet
    {
        static readonly KeyCode[] allKeyCodes = (KeyCode[])Enum.GetValues(typeof(KeyCode));
        readonly List<PlayerAction> actions = new List<PlayerAction>();
        BindingSource replacing;

        protected PlayerActionSet()
        {
            EngineHost.FrameStarted += Update;
        }

        public ReadOnlyCollection<PlayerAction> Actions => actions.AsReadOnly();
        public InputDevice ActiveDevice => InputManager.ActiveDevice;
        public BindingSourceType LastInputType { get; private set; }
        public BindingListenOptions ListenOptions { get; set; } = new BindingListenOptions();
        internal PlayerAction ListeningAction { get; private set; }

        protected PlayerAction CreatePlayerAction(string name)
        {
            var action = new PlayerAction(name, this);
            actions.Add(action);
            return action;
        }

        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction)
        {
            return new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
        }

        public void Destroy()
        {
            EngineHost.FrameStarted -= Update;
        }

        internal void Listen(PlayerAction action, BindingSource binding)
        {
            ListeningAction = action;
            replacing = binding;
        }

        /// <summary>
        /// Writes readable text lines; InControl's Save returns base64-encoded binary, so saves
        /// from one cannot be loaded by the other.
        /// </summary>
        public string Save()
        {
            return string.Join("\n", actions.Select(a => a.Name + "=" + string.Join(";", a.bindings.Select(b => b.Code))));
        }

        public void Load(string data)
        {
            foreach (string line in (data ?? "").Split('\n'))
            {
                int split = line.IndexOf('=');
                PlayerAction action = split < 0 ? null : actions.FirstOrDefault(a => a.Name == line.Substring(0, split));
                if (action == null)
                    continue;
                action.bindings.Clear();
                action.bindings.AddRange(line.Substring(split + 1).Split(';').Select(BindingSource.Parse).Where(b => b != null));
            }
        }

        public void Reset()
        {
            foreach (PlayerAction action in actions)
            {
                action.bindings.Clear();
                action.bindings.AddRange(action.defaults);
            }
        }

        void Update()
        {
            foreach (BindingSource binding in actions.SelectMany(a => a.bindings))
                if (binding.WentDown)
                    LastInputType = binding.Type;
            if (ListeningAction != null)
                ListenStep();
        }

        void ListenStep()
        {
            BindingSource found = FindPressedBinding();
            PlayerAction action = ListeningAction;
            if (found == null || (ListenOptions.OnBindingFound != null && !ListenOptions.OnBindingFound(action, found)))
                return;
            BindingSource replaced = replacing;
            Listen(null, null);
            if (action.bindings.Contains(found) && found != replaced)
            {
                ListenOptions.OnBindingRejected?.Invoke(action, found, BindingSourceRejectionType.DuplicateBindingOnAction);
                return;
            }
            if (ListenOptions.UnsetDuplicateBindingsOnSet)
                foreach (PlayerAction other in actions.Where(a => a != action))
                    other.bindings.Remove(found);
            int index = replaced == null ? -1 : action.bindings.IndexOf(replaced);
            if (index >= 0)
            {
                action.bindings[index] = found;
            }
            else
            {
                while (ListenOptions.MaxAllowedBindings > 0 && action.bindings.Count >= ListenOptions.MaxAllowedBindings)
                    action.bindings.RemoveAt(0);
                action.bindings.Add(found);
            }
            ListenOptions.OnBindingAdded?.Invoke(action, found);
        }

        // A key or gamepad button that went down this frame (mouse buttons are not listened for, as in InControl's defaults).
        static BindingSource FindPressedBinding()
        {
            foreach (var control in InputManager.ActiveDevice.Controls)
                if (control.Value.WasPressed)
                    return new DeviceBindingSource(control.Key);
            foreach (KeyCode code in allKeyCodes)
            {
                if (!Input.GetKeyDown(code))
                    continue;
                string name = code.ToString().Replace("Alpha", "Key");
                if (Enum.TryParse(name, out Key key) && key != Key.None && KeyBindingSource.ToKeyCode(key) == code)
                    return new KeyBindingSource(key);
            }
            return null;
        }
    }
}
