// Stand-in for Unity's Behaviour (engine not rebuilt): a component that can be enabled and disabled (OnEnable/OnDisable).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool enabledValue = true;

        internal override bool EnabledSelf => enabledValue;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value)
                    return;
                enabledValue = value;
                EngineHost.Refresh(this);
            }
        }

        public bool isActiveAndEnabled => enabledValue && go != null && go.InScene;
    }
}
