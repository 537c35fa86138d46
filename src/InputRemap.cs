/*
 * Redirects named button queries to remapped buttons or keys and saves or loads the mapping.
 * Serialized fields supply the stored remap data, the buttons and keys that can be captured, and
 * the file name. A lookup by input name is built lazily from that data. The three query methods
 * check the lookup first and fall back to the unremapped button name. LoadCurrent replaces the
 * data from disk and drops the lookup so the next query rebuilds it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Input
{
    [System.Serializable]
    public class InputRemap
    {
        /// <summary>
        /// One remap entry: the input name it replaces, plus either a target button name or, when
        /// that is null or empty, a target key.
        /// </summary>
        [System.Serializable]
        public class RemapButton
        {
            public string name;
            public KeyCode newKey;
            public string newButton;
        }
        [System.Serializable]
        public class RemapName
        {
            public string name;
            public string displayName;
        }
        [SerializeField]
        private InputRemapData _currentRemapData;
        [SerializeField]
        private string[] _buttonsToRemap;
        [SerializeField]
        private RemapName[] _remappableButtons;
        [SerializeField]
        private KeyCode[] _remappableKeys;

        [SerializeField]
        private string _remapFilePath;
        /// <summary>
        /// Null until first use, and set back to null after a successful load so it is rebuilt from
        /// the new data.
        /// </summary>
        private Dictionary<string, RemapButton> remapLookup;

        /// <summary>
        /// Built on first access from the current remap data, keyed by input name; Dictionary.Add
        /// throws if two entries share a name. Stays empty when no data is assigned.
        /// </summary>
        private Dictionary<string, RemapButton> RemapLookup {
            get
            {
                if (remapLookup == null)
                {
                    remapLookup = new Dictionary<string, RemapButton>();
                    if (_currentRemapData != null)
                    {
                        foreach (RemapButton button in _currentRemapData.GetButtons())
                        {
                            remapLookup.Add(button.name, button);
                        }
                    }
                }
                return remapLookup;
            }
        }

        /// <summary>
        /// Reports the first held input, checking remappable buttons before keys, so a held button
        /// wins over a held key. On true exactly one out value is set; on false both keep their
        /// null and KeyCode.None defaults.
        /// </summary>
        public bool GetCurrentButton(out string button, out KeyCode key)
        {
            button = null;
            key = KeyCode.None;
            foreach (var b in _remappableButtons)
            {
                if (UnityEngine.Input.GetButton(b.name))
                {
                    button = b.name;
                    return true;
                }
            }
            foreach (var k in _remappableKeys)
            {
                if (UnityEngine.Input.GetKey(k))
                {
                    key = k;
                    return true;
                }
            }
            return false;
        }

        public bool GetButtonUp(string button)
        {
            RemapButton remap;
            if (RemapLookup.TryGetValue(button, out remap))
            {
                // A non-empty newButton takes precedence; an empty one, as Load returns for an
                // entry saved with a null button, falls through to newKey.
                if (!String.IsNullOrEmpty(remap.newButton))
                    return UnityEngine.Input.GetButtonUp(remap.newButton);
                else
                    return UnityEngine.Input.GetKeyUp(remap.newKey);
            }
            else
            {
                // Inputs with no remap entry are queried under their own name.
                return UnityEngine.Input.GetButtonUp(button);
            }
        }

        /// <summary>
        /// Same lookup order as GetButtonUp, true on the frame the input goes down.
        /// </summary>
        public bool GetButtonDown(string button)
        {
            RemapButton remap;
            if (RemapLookup.TryGetValue(button, out remap))
            {
                if (!String.IsNullOrEmpty(remap.newButton))
                    return UnityEngine.Input.GetButtonDown(remap.newButton);
                else
                    return UnityEngine.Input.GetKeyDown(remap.newKey);
            }
            else
            {
                return UnityEngine.Input.GetButtonDown(button);
            }
        }

        /// <summary>
        /// Same lookup order, true on every frame the input is held.
        /// </summary>
        public bool GetButton(string button)
        {
            RemapButton remap;
            if (RemapLookup.TryGetValue(button, out remap))
            {
                if (!String.IsNullOrEmpty(remap.newButton))
                    return UnityEngine.Input.GetButton(remap.newButton);
                else
                    return UnityEngine.Input.GetKey(remap.newKey);
            }
            else
            {
                return UnityEngine.Input.GetButton(button);
            }
        }

        public void SaveCurrent()
        {
            if (_currentRemapData != null)
            {
                // Writes to a file under the persistent data folder; does nothing when no data is
                // assigned.
                _currentRemapData.Save(Application.persistentDataPath + "/" + _remapFilePath);
            }
        }

        public void LoadCurrent()
        {
            if (_currentRemapData == null)
            {
                // Gives Load an object to fill when no data was assigned.
                _currentRemapData = ScriptableObject.CreateInstance<InputRemapData>();
            }
            if (_currentRemapData.Load(Application.persistentDataPath + "/" + _remapFilePath))
            {
                // The lookup is dropped only after a successful load; a failed load keeps the
                // previous lookup in use.
                remapLookup = null;
            }
        }
    }
}
