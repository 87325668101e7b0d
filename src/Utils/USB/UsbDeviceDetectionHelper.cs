using System.Runtime.InteropServices;

namespace DranoTra.Utils.USB
{
    public static class UsbDeviceDetectionHelper
    {
        /// <summary>
        /// The volume that WM_DEVICECHANGE tells of (Windows' DEV_BROADCAST_VOLUME).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DEV_BROADCAST_VOLUME
        {
            public int dbcv_size;
            public int dbcv_devicetype;
            public int dbcv_reserved;
            public int dbcv_unitmask;
            public short dbcv_flags;
        }

        /// <summary>
        /// The root of the first drive set in the mask, bit 0 being A: 0x10 gives "E:\".
        /// </summary>
        public static string ToDriveName(int unitmask)
        {
            var index = 0;
            while (index < 25 && (unitmask & (1 << index)) == 0)
            {
                index++;
            }
            return $"{(char)('A' + index)}:\\";
        }
    }
}
