/*
 * Static vibration helpers. Every method returns at once on non-mobile platforms and does nothing
 * further on mobile either. HasAmplitudeControl always returns false, and androidApiLevel always
 * returns 0.
 */
using UnityEngine;

namespace SimpleDiskUtils
{
    public static class MediaUtils
    {
        static bool _internal_initialized;
        
        /// <summary>
        /// The flag is set on the first call, and every later call returns at once.
        /// </summary>
        public static void Init()
        {
            if (_internal_initialized)
                return;
            _internal_initialized = true;
        }

        public static void VibrateTopEdge()
        {
            if (!Application.isMobilePlatform)
                return;
        }

        public static void VibrateRightEdge()
        {
            if (!Application.isMobilePlatform)
                return;
        }

        public static void VibrateBottomEdge()
        {
            if (!Application.isMobilePlatform)
                return;
        }

        public static void VibratePhoneForMilliseconds(int intensity, long durationInMilliseconds)
        {
            if (!Application.isMobilePlatform)
                return;
        }

        public static void VibratePhone(long durationInMilliseconds)
        {
            if (!Application.isMobilePlatform)
                return;
        }

        public static void VibratePhoneByPattern(long[] timings, int intensity)
        {
            if (!Application.isMobilePlatform)
                return;
        }

        public static void Cancel()
        {
            if (!Application.isMobilePlatform)
                return;
        }

        /// <summary>
        /// Returns false on every platform.
        /// </summary>
        public static bool HasAmplitudeControl()
        {
            if (!Application.isMobilePlatform)
                return false;
            return false;
        }

        public static void Reset()
        {
        }

        public static int androidApiLevel
        {
            get { return 0; }
        }
    }
}
