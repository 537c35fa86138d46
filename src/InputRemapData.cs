/*
 * Holds the list of remap entries and reads and writes it as a binary file. The file is an entry
 * count followed, for each entry, by the name, the button name and the key as an integer. Load
 * must read the fields in exactly the order Save writes them.
 */
using System;
using System.IO;
using UnityEngine;

namespace Input
{
    public class InputRemapData : ScriptableObject
    {
        /// <summary>
        /// Replaced only by a Load that reads every entry.
        /// </summary>
        [SerializeField]
        private InputRemap.RemapButton[] _buttons;

        public InputRemap.RemapButton[] GetButtons()
        {
            return _buttons;
        }

        public void Save(string path)
        {
            // Errors are logged, not thrown. A null newButton is written as empty, which Load reads
            // back as no button.
            try
            {
                using (FileStream file = File.Create(path))
                {
                    using (BinaryWriter writer = new BinaryWriter(file))
                    {
                        // The count comes first so Load can size its array before reading entries.
                        writer.Write(_buttons.Length);
                        foreach (InputRemap.RemapButton button in _buttons)
                        {
                            writer.Write(button.name);
                            writer.Write(button.newButton ?? "");
                            writer.Write((int)button.newKey);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error saving input remap data: " + e.Message);
            }
        }

        public bool Load(string path)
        {
            // A missing file returns false without logging anything.
            if (File.Exists(path))
            {
                try
                {
                    using (FileStream file = File.OpenRead(path))
                    {
                        using (BinaryReader reader = new BinaryReader(file))
                        {
                            int count = reader.ReadInt32();
                            // A count of zero gives an empty array, which still counts as a
                            // successful load.
                            var buttons = new InputRemap.RemapButton[count];
                            for (int i = 0; i < count; ++i)
                            {
                                var button = new InputRemap.RemapButton();
                                button.name = reader.ReadString();
                                button.newButton = reader.ReadString();
                                button.newKey = (KeyCode)reader.ReadInt32();
                                buttons[i] = button;
                            }
                            // Assigned only after every entry is read, so a truncated or corrupt
                            // file raises before this and leaves the previous entries in place.
                            _buttons = buttons;
                            return true;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // Read failures are logged and reported as false instead of thrown.
                    Debug.LogError("Error loading input remap data: " + e.Message);
                }
            }
            return false;
        }
    }
}
