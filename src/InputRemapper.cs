using UnityEngine;

namespace Input
{
    /// <summary>
    /// Holds the game's InputRemap, set in the inspector, and loads the saved remap when it starts.
    /// </summary>
    public class InputRemapper : MonoBehaviour
    {
        public static InputRemapper Instance { get; private set; }

        [SerializeField]
        private InputRemap _remap;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            _remap.LoadCurrent();
        }

        public InputRemap GetRemap()
        {
            return _remap;
        }
    }
}
