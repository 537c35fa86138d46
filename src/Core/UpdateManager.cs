using UnityEngine;

namespace Core
{
    /// <summary>
    /// Drives the input each frame through its Tick. IsValid is true while an UpdateManager is live.
    /// </summary>
    public class UpdateManager : MonoBehaviour
    {
        public static bool IsValid { get; private set; }

        public static IUpdatable Input { get; set; }

        private void Awake()
        {
            IsValid = true;
        }

        private void Update()
        {
            if (Input != null)
            {
                Input.Tick();
            }
        }

        private void OnDestroy()
        {
            IsValid = false;
        }
    }
}
