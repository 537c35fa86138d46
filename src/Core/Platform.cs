using UnityEngine;

namespace Core
{
    public static class Platform
    {
        /// <summary>
        /// An Android device whose model names OUYA.
        /// </summary>
        public static bool IsOuya
        {
            get
            {
                return Application.platform == RuntimePlatform.Android
                    && SystemInfo.deviceModel.ToUpperInvariant().Contains("OUYA");
            }
        }

        /// <summary>
        /// Everywhere but OUYA a pointer exists: a touch screen, or a mouse that counts as touch 0.
        /// </summary>
        public static bool HasTouch
        {
            get { return !IsOuya; }
        }
    }
}
