using UnityEngine;

namespace Core.Utility
{
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Logs an error naming T when more than one live T exists.
        /// </summary>
        public static void ShowErrorOnMultipleInstances<T>(this MonoBehaviour behaviour) where T : MonoBehaviour
        {
            int count = Object.FindObjectsOfType<T>().Length;
            if (count > 1)
            {
                Debug.LogError(count + " instances of " + typeof(T).Name + " exist; there should be one.");
            }
        }
    }
}
