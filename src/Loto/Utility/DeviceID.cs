/*
 * Returns Unity's SystemInfo.deviceUniqueIdentifier as the device id.
 */
using UnityEngine;

namespace Loto.Utility
{
    public static class DeviceID
    {
        public static string GenerateDeviceUID()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }
}
