// Stand-in for InControl's PlayerAction: a named action pressed when any of its bindings is.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace InControl
{
    public class PlayerAction : OneAxisInputControl
    {
        internal readonly string Name;
        internal readonly List<BindingSource> bindings = new List<BindingSource>();
        internal readonly List<BindingSource> defaults = new List<BindingSource>();
        readonly PlayerActionSet owner;

        internal PlayerAction(string name, PlayerActionSet owner)
        {
            Name = name;
            this.owner = owner;
        }

        public ReadOnlyCollection<BindingSource> Bindings => bindings.AsReadOnly();
        public override bool IsPressed => bindings.Any(b => b.IsHeld);
        public override bool WasPressed => bindings.Any(b => b.WentDown);
        public override bool WasReleased => !IsPressed && bindings.Any(b => b.WentUp);
        public override float Value => bindings.Count == 0 ? 0 : bindings.Max(b => b.Value);
        public bool IsListeningForBinding => owner.ListeningAction == this;

        public void AddDefaultBinding(params Key[] keys)
        {
            AddDefault(new KeyBindingSource(keys));
        }

        public void AddDefaultBinding(Mouse control)
        {
            AddDefault(new MouseBindingSource(control));
        }

        public void AddDefaultBinding(InputControlType control)
        {
            AddDefault(new DeviceBindingSource(control));
        }

        void AddDefault(BindingSource binding)
        {
            if (defaults.Contains(binding))
                return;
            defaults.Add(binding);
            bindings.Add(binding);
        }

        public void ListenForBinding()
        {
            owner.Listen(this, null);
        }

        public void ListenForBindingReplacing(BindingSource binding)
        {
            owner.Listen(this, binding);
        }

        public void StopListeningForBinding()
        {
            if (IsListeningForBinding)
                owner.Listen(null, null);
        }
    }
}
