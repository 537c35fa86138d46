/*
 * Checks InputRemap through a loaded scene: how remapped names read their new button or key, which
 * held input GetCurrentButton reports, and that a saved remap is applied again at Start unless the
 * file is cut short.
 */
using System.Collections.Generic;
using System.IO;
using Input;
using UnityEngine;
using Xunit;
using UInput = UnityEngine.Input;

namespace InputTests
{
    public class RemapTests : SceneTest
    {
        [Fact]
        public void ARemappedNameReadsItsNewButtonBeforeItsNewKeyAndAnUnmappedNameItself()
        {
            LoadScene(Data(Remap("Jump", "Fire", KeyCode.Space), Remap("Use", "", KeyCode.Return)));
            List<string> got = new List<string>();
            Manager.Bind("Jump", a => got.Add("Jump " + a));
            Manager.Bind("Use", a => got.Add("Use " + a));
            Manager.Bind("Duck", a => got.Add("Duck " + a));

            UInput.SetFrame(new[] { "Jump", "Use", "Duck" }, new[] { KeyCode.Space });
            Update();
            UInput.SetFrame(new[] { "Fire" }, new[] { KeyCode.Return });
            Update();

            // Frame 1 gives only Duck: Jump reads Fire rather than the held Space, and Use reads
            // Return rather than itself. Frame 2 gives Jump Pressed, Use Pressed and Duck
            // Released, in bind order.
            Assert.Equal(new[] { "Duck Pressed", "Jump Pressed", "Use Pressed", "Duck Released" }, got);
        }

        [Fact]
        public void TheCurrentButtonIsAHeldRemappableButtonBeforeAKey()
        {
            LoadScene();
            InputRemap current = InputRemapper.Instance.GetRemap();
            string button;
            KeyCode key;

            UInput.SetFrame(new[] { "Jump" }, new[] { KeyCode.Return });
            Assert.True(current.GetCurrentButton(out button, out key));
            // Fire and Jump are the remappable buttons, and Space and Return are the remappable
            // keys; Other is neither, so it is never reported.
            Assert.Equal(("Jump", KeyCode.None), (button, key));
            UInput.SetFrame(new[] { "Other" }, new[] { KeyCode.Return });
            Assert.True(current.GetCurrentButton(out button, out key));
            Assert.Equal((null, KeyCode.Return), (button, key));
            UInput.SetFrame(new[] { "Other" });
            Assert.False(current.GetCurrentButton(out button, out key));
            Assert.Equal((null, KeyCode.None), (button, key));
        }

        [Fact]
        public void ASavedRemapToAKeyAloneAppliesWhenTheRemapperStarts()
        {
            LoadScene(Data(Remap("Jump", null, KeyCode.Space)));
            // The next scene's Start reads this save back; the null new button means the key alone
            // is used.
            remap.SaveCurrent();
            UnloadScene();
            LoadScene();
            List<InputAction> got = new List<InputAction>();
            Manager.Bind("Jump", got.Add);

            UInput.SetFrame(null, new[] { KeyCode.Space });
            Update();

            Assert.Equal(new[] { InputAction.Pressed }, got);
        }

        [Fact]
        public void ATruncatedRemapFileLeavesThePreviousData()
        {
            LoadScene(Data(Remap("Jump", "Kick", KeyCode.None)));
            remap.SaveCurrent();
            string path = Path.Combine(dataPath, "input.remap");
            byte[] saved = File.ReadAllBytes(path);
            // The last two bytes are cut off, so the load fails and the scene keeps its own
            // Jump-to-Fire data.
            File.WriteAllBytes(path, saved[..^2]);
            UnloadScene();
            LoadScene(Data(Remap("Jump", "Fire", KeyCode.None)));

            UInput.SetFrame(new[] { "Fire" });
            Assert.True(remap.GetButton("Jump"));
        }
    }
}
