/*
 * Plays the engine for a console run: it creates an UpdateManager, an InputRemapper holding a
 * remap built from the command-line names, and a Manager, then starts the remapper so it loads any
 * saved remap. It binds listeners that print what they hear. Then it turns each line of standard
 * input into one frame of held buttons, keys, axes, pointer position and click. Each frame is
 * written into the stub input first, then the Manager's Update and the UpdateManager's Update run
 * in that order, the same order SceneTest.Update uses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Core;
using Input;
using UnityEngine;
using UInput = UnityEngine.Input;

namespace Example
{
    /// <summary>
    /// Does the engine's part: builds the scene, binds a listener for each name given, then runs one
    /// frame per line of standard input. See README.md for the line format.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] names)
        {
            // Runs from the current directory, so the remap file input.remap is read and written
            // there; the truncation test finds that file under this same path.
            Application.persistentDataPath = Directory.GetCurrentDirectory();
            UpdateManager updateManager = MonoBehaviour.Create<UpdateManager>();
            InputRemapper remapper = MonoBehaviour.Create<InputRemapper>(r => Serialization.Set(r, "_remap", NewRemap(names)));
            Manager manager = MonoBehaviour.Create<Manager>();
            // Create sends only Awake, so Start is sent by hand; it loads the saved remap.
            remapper.SendMessage("Start");

            foreach (string name in names)
            {
                Manager.Bind(name, action => Console.WriteLine(name + " " + action));
            }
            Manager.BindMovement((direction, strength) =>
            {
                if (direction.x != 0 || direction.y != 0)
                {
                    Console.WriteLine("Direction " + Format(direction));
                }
            });
            Manager.BindMouse((mode, position) =>
            {
                Console.WriteLine(mode + " " + Format(position));
                // Returning true on Down captures the pointer, so its later Move and Up come to
                // this listener, as the capture test expects.
                return mode == MouseMode.Down;
            }, Layer.All, 0);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                List<string> buttons = new List<string>();
                List<KeyCode> keys = new List<KeyCode>();
                Dictionary<string, float> axes = new Dictionary<string, float>();
                bool click = false;
                foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    // The split is made first but used only after the prefix checks, so a word
                    // starting key: or mouse: is never an axis even if it holds '='. For example,
                    // "Horizontal=0.5" sets that axis to 0.5, while "a=b=c" splits into three
                    // parts and becomes a held button.
                    string[] axis = word.Split('=');
                    if (word.StartsWith("key:"))
                    {
                        keys.Add(Enum.Parse<KeyCode>(word.Substring(4)));
                    }
                    else if (word.StartsWith("mouse:"))
                    {
                        string[] xy = word.Substring(6).Split(',');
                        // The position is not part of SetFrame and stays until the next mouse:
                        // word, so a line without one keeps the last pointer position.
                        UInput.mousePosition = new Vector3(Parse(xy[0]), Parse(xy[1]), 0);
                    }
                    else if (word == "click")
                    {
                        click = true;
                    }
                    else if (axis.Length == 2)
                    {
                        axes[axis[0]] = Parse(axis[1]);
                    }
                    else
                    {
                        buttons.Add(word);
                    }
                }
                // SetFrame replaces the whole frame, so a button or key must be repeated on every
                // line to stay held; the stub's Down and Up compare each line with the one before.
                UInput.SetFrame(buttons, keys, axes, click);
                manager.SendMessage("Update");
                updateManager.SendMessage("Update");
            }
        }

        /// <summary>
        /// The InputRemapper's inspector values: the names given are remappable, and the starting
        /// remap data is empty.
        /// </summary>
        private static InputRemap NewRemap(string[] names)
        {
            InputRemapData data = ScriptableObject.CreateInstance<InputRemapData>();
            Serialization.Set(data, "_buttons", new InputRemap.RemapButton[0]);
            InputRemap remap = new InputRemap();
            Serialization.Set(remap, "_currentRemapData", data);
            Serialization.Set(remap, "_remapFilePath", "input.remap");
            Serialization.Set(remap, "_remappableButtons", Array.ConvertAll(names, n => new InputRemap.RemapName { name = n }));
            Serialization.Set(remap, "_remappableKeys", new[] { KeyCode.Space, KeyCode.Return, KeyCode.Escape });
            return remap;
        }

        private static float Parse(string value)
        {
            return float.Parse(value, CultureInfo.InvariantCulture);
        }

        private static string Format(Vector2 v)
        {
            return v.x.ToString(CultureInfo.InvariantCulture) + "," + v.y.ToString(CultureInfo.InvariantCulture);
        }
    }
}
