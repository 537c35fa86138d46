/*
 * Gives each test a fresh engine state and loads the scene in the engine's order. It runs frames
 * with Manager's Update before the UpdateManager's, and in Dispose it tears everything down,
 * including the static settings that tests change.
 */
using System;
using System.IO;
using Core;
using Input;
using UnityEngine;
using Xunit;
using UInput = UnityEngine.Input;

// Manager's instance, CurrentLayer and the engine's input are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InputTests
{
    /// <summary>
    /// Does the engine's part for a test: loads a scene (UpdateManager, InputRemapper, Manager) and
    /// runs its frames.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own temporary folder as persistentDataPath, which Dispose
        /// deletes.
        /// </summary>
        protected readonly string dataPath = Directory.CreateTempSubdirectory().FullName;
        protected UpdateManager updateManager;
        protected Manager manager;
        protected InputRemap remap;

        protected SceneTest()
        {
            Application.persistentDataPath = dataPath;
            // Two empty frames clear both the current and the previous sets left by an earlier
            // test, so the first frame shows no stray Down or Up.
            UInput.SetFrame();
            UInput.SetFrame();
            // SetFrame leaves the pointer position alone, so it is reset separately.
            UInput.mousePosition = new Vector3(0, 0, 0);
        }

        protected static InputRemapData Data(params InputRemap.RemapButton[] buttons)
        {
            InputRemapData data = ScriptableObject.CreateInstance<InputRemapData>();
            Serialization.Set(data, "_buttons", buttons);
            return data;
        }

        protected static InputRemap.RemapButton Remap(string name, string newButton, KeyCode newKey)
        {
            return new InputRemap.RemapButton { name = name, newButton = newButton, newKey = newKey };
        }

        protected void LoadScene(InputRemapData data = null, bool withUpdateManager = true)
        {
            if (withUpdateManager)
            {
                updateManager = MonoBehaviour.Create<UpdateManager>();
            }
            remap = new InputRemap();
            Serialization.Set(remap, "_currentRemapData", data ?? Data());
            Serialization.Set(remap, "_remapFilePath", "input.remap");
            Serialization.Set(remap, "_remappableButtons", new[] { new InputRemap.RemapName { name = "Fire" }, new InputRemap.RemapName { name = "Jump" } });
            Serialization.Set(remap, "_remappableKeys", new[] { KeyCode.Space, KeyCode.Return });
            // The remap is set before Awake, as the engine deserializes a component before its
            // Awake runs. Start is sent last by hand, after the Manager exists, since Create only
            // sends Awake.
            InputRemapper remapper = MonoBehaviour.Create<InputRemapper>(r => Serialization.Set(r, "_remap", remap));
            manager = MonoBehaviour.Create<Manager>();
            remapper.SendMessage("Start");
        }

        /// <summary>
        /// The frame's Updates in the engine's order, after the input was set.
        /// </summary>
        protected void Update()
        {
            manager.SendMessage("Update");
            if (updateManager != null)
            {
                updateManager.SendMessage("Update");
            }
        }

        protected void Frame(params string[] heldButtons)
        {
            UInput.SetFrame(heldButtons);
            Update();
        }

        protected void UnloadScene()
        {
            foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                UnityEngine.Object.Destroy(behaviour);
            }
            // Clearing the field makes Update skip the destroyed UpdateManager, whose OnDestroy
            // has already cleared IsValid.
            updateManager = null;
        }

        public void Dispose()
        {
            UnloadScene();
            // UpdateManager.Input is static and survives destruction, so it is cleared here.
            UpdateManager.Input = null;
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.isEditor = false;
            SystemInfo.deviceModel = "PC";
            Directory.Delete(dataPath, true);
        }
    }
}
