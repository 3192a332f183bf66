// Stand-in for Unity's XR Plug-in Management (no XR device here): the settings exist and stopping the subsystems does nothing.
namespace UnityEngine.XR.Management
{
    public class XRGeneralSettings
    {
        public static XRGeneralSettings Instance { get; } = new XRGeneralSettings();

        public XRManagerSettings Manager { get; } = new XRManagerSettings();
    }

    public class XRManagerSettings
    {
        public void StopSubsystems()
        {
        }
    }
}
