// Stand-in for MoreMountains.NiceVibrations: there is no vibration device, so haptics do nothing.
namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Success,
        LightImpact,
        MediumImpact
    }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type)
        {
        }
    }
}
