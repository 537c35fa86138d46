/*
 * Drives a loaded scene frame by frame and checks what Manager delivers: button actions over held
 * frames, layer filtering and unbinding, argument checks, the movement callback, OUYA input,
 * pointer capture and priority for mouse and touch. It also checks how Manager's Update and the
 * UpdateManager's tick split the work. Each test starts from a fresh scene through SceneTest and
 * the stub input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Core;
using Input;
using UnityEngine;
using Xunit;
using UInput = UnityEngine.Input;

namespace InputTests
{
    public class ManagerTests : SceneTest
    {
        [Fact]
        public void BoundButtonGetsPressedHoldThenReleased()
        {
            LoadScene();
            List<InputAction> got = new List<InputAction>();
            Manager.Bind("Jump", got.Add);

            Frame("Jump");
            Frame("Jump");
            // The fourth frame adds nothing, so after Released the button stays silent.
            Frame();
            Frame();

            Assert.Equal(new[] { InputAction.Pressed, InputAction.Hold, InputAction.Released }, got);
        }

        [Fact]
        public void OnlyListenersSharingABitWithTheCurrentLayerHearAndUnbindStopsOne()
        {
            LoadScene();
            List<string> got = new List<string>();
            InputCallback all = a => got.Add("all");
            Manager.Bind("Jump", a => got.Add("map"), Layer.Map);
            Manager.Bind("Jump", all);
            Manager.Bind("Jump", a => got.Add("game"), Layer.Game | Layer.Chest);

            // At the default CurrentLayer, the Map listener stays silent while the default-layer
            // and Game|Chest listeners hear, in bind order. After the switch to Map, only the Map
            // listener hears, and the unbound one is gone.
            Frame("Jump");
            Manager.CurrentLayer = Layer.Map;
            Manager.Unbind("Jump", all);
            Frame("Jump");

            Assert.Equal(new[] { "all", "game", "map" }, got);
        }

        [Fact]
        public void BindThrowsWithoutAManagerAndOnAnEmptyNameOrNullCallback()
        {
            // No Manager is live yet, because the previous test's Dispose destroyed its scene.
            Assert.Throws<InvalidOperationException>(() => Manager.Bind("Jump", a => { }));
            LoadScene();
            Assert.Throws<ArgumentException>(() => Manager.Bind("", a => { }));
            Assert.Throws<ArgumentNullException>(() => Manager.Bind("Jump", null));
        }

        [Fact]
        public void MovementGivesTheAxesSignsWithYInvertedEveryTick()
        {
            LoadScene();
            List<Vector2> got = new List<Vector2>();
            Manager.BindMovement((direction, strength) => { Assert.Equal(1f, strength); got.Add(direction); });

            // Horizontal 0.2 and Vertical 0.5 give (1,-1): only the signs are kept, y is flipped,
            // and strength is 1. Frame() then clears the axes, and the callback still runs, with
            // zero.
            UInput.SetFrame(axisValues: new Dictionary<string, float> { { "Horizontal", 0.2f }, { "Vertical", 0.5f } });
            Update();
            Frame();

            Assert.Equal(new[] { new Vector2(1, -1), Vector2.zero }, got);
        }

        [Fact]
        public void OnOuyaTheDpadOverridesTheStickAndNoPointerIsBound()
        {
            Application.platform = RuntimePlatform.Android;
            SystemInfo.deviceModel = "OUYA Console";
            LoadScene();
            Vector2 direction = Vector2.zero;
            bool pointed = false;
            Manager.BindMovement((d, s) => direction = d);
            Manager.BindMouse((m, p) => pointed = true, Layer.All, 0);
            // The stick values and Horizontal -1 are there to be overridden: the expected (1,-1)
            // comes from the held dpad keys. The click and the began touch reach no pointer
            // listener.
            Dictionary<string, float> axes = new Dictionary<string, float> { { "Joy1 Axis 1", -0.5f }, { "Joy1 Axis 2", -1f }, { "Horizontal", -1f } };
            KeyCode[] dpad = { KeyCode.Joystick1Button8, KeyCode.Joystick1Button10, KeyCode.Joystick1Button11 };

            UInput.SetFrame(null, dpad, axes, true, new[] { new Touch { fingerId = 0, phase = TouchPhase.Began } });
            Update();
            Assert.Equal(new Vector2(1, -1), direction);
            Assert.False(pointed);

            // In the editor the same frame gives the Horizontal and Vertical signs again:
            // Horizontal -1 with Vertical unset (0) makes (-1,0).
            Application.isEditor = true;
            UInput.SetFrame(null, dpad, axes);
            Update();
            Assert.Equal(new Vector2(-1, 0), direction);
        }

        [Fact]
        public void MouseDownIsCapturedThenMovesAndUpGoToTheHolder()
        {
            LoadScene();
            List<string> got = new List<string>();
            Manager.BindMouse((mode, p) => { got.Add(mode + " " + p.x + "," + p.y); return true; }, Layer.All, 0);
            MouseInputCallback once = null;
            once = (mode, p) => { Manager.UnbindMouse(once); return false; };
            Manager.BindMouse(once, Layer.All, -1);

            // The prio -1 listener is offered Down first; it unbinds itself and passes, so the
            // prio 0 listener captures. The holder then gets Moves at (10,20) and (15,20) and an
            // Up at (15,20), since Frame() releases the button without moving the pointer.
            UInput.mousePosition = new Vector3(10, 20, 0);
            UInput.SetFrame(leftMouseButton: true);
            Update();
            UInput.mousePosition = new Vector3(15, 20, 0);
            UInput.SetFrame(leftMouseButton: true);
            Update();
            Frame();

            Assert.Equal(new[] { "Down 10,20", "Move 10,20", "Move 15,20", "Up 15,20" }, got);
        }

        private static Touch Finger(int id, TouchPhase phase, float x)
        {
            return new Touch { fingerId = id, phase = phase, position = new Vector2(x, 0) };
        }

        [Fact]
        public void DownIsOfferedByAscendingPrioUntilCapturedAndUpReleasesOnAnInactiveLayer()
        {
            Application.platform = RuntimePlatform.Android;
            LoadScene();
            List<string> got = new List<string>();
            Manager.BindMouse((m, p) => { got.Add("high " + m); return true; }, Layer.All, 1);
            Manager.BindMouse((m, p) => { got.Add("low " + m); return p.x < 100; }, Layer.Map, int.MinValue);
            Manager.BindMouse((m, p) => { got.Add("pass " + m); return false; }, Layer.All, 0);
            Manager.CurrentLayer = Layer.Game | Layer.Map;

            // Not OUYA, so touches count. Finger 3 at x=10 goes first to low (prio int.MinValue,
            // and Map is active), which captures it. Finger 5 at x=200 is refused by low and pass
            // and then captured by high; the Stationary phase adds nothing.
            UInput.SetFrame(frameTouches: new[] { Finger(3, TouchPhase.Began, 10) });
            Update();
            UInput.SetFrame(frameTouches: new[] { Finger(3, TouchPhase.Stationary, 10), Finger(5, TouchPhase.Began, 200) });
            Update();
            UInput.SetFrame(frameTouches: new[] { Finger(3, TouchPhase.Moved, 20), Finger(5, TouchPhase.Moved, 210) });
            Update();
            // With Map off the layer, finger 3's Ended reaches no listener yet frees it, so its
            // later Move is dropped, while finger 5's Canceled gives high its Up.
            Manager.CurrentLayer = Layer.Game;
            UInput.SetFrame(frameTouches: new[] { Finger(3, TouchPhase.Ended, 20) });
            Update();
            Manager.CurrentLayer = Layer.Game | Layer.Map;
            UInput.SetFrame(frameTouches: new[] { Finger(3, TouchPhase.Moved, 30), Finger(5, TouchPhase.Canceled, 210) });
            Update();

            Assert.Equal(new[] { "low Down", "low Down", "pass Down", "high Down", "low Move", "high Move", "high Up" }, got);
        }

        [Fact]
        public void TheUpdateManagersFrameDeliversWhatUpdateBufferedAndResetDropsIt()
        {
            LoadScene();
            List<InputAction> got = new List<InputAction>();
            Manager.Bind("Jump", got.Add);

            UInput.SetFrame(new[] { "Jump" });
            // Manager's Update alone delivers nothing, and Reset drops what it buffered. The next
            // frame's Jump is then a Hold, because the stub still had Jump held.
            manager.SendMessage("Update");
            Assert.Empty(got);
            Manager.Reset();
            updateManager.SendMessage("Update");
            Assert.Empty(got);
            Frame("Jump");

            Assert.Same(manager, UpdateManager.Input);
            Assert.Equal(new[] { InputAction.Hold }, got);
        }

        [Fact]
        public void WithoutAnUpdateManagerUpdateTicksItselfUntilOneAppears()
        {
            LoadScene(withUpdateManager: false);
            List<InputAction> got = new List<InputAction>();
            Manager.Bind("Jump", got.Add);

            Frame("Jump");
            Assert.Equal(new[] { InputAction.Pressed }, got);
            updateManager = MonoBehaviour.Create<UpdateManager>();
            Frame("Jump");
            // With the UpdateManager live, Manager's Update no longer delivers on its own, so this
            // release never reaches the listener.
            UInput.SetFrame();
            manager.SendMessage("Update");

            Assert.Same(manager, UpdateManager.Input);
            Assert.Equal(new[] { InputAction.Pressed, InputAction.Hold }, got);
        }

        [Fact]
        public void ASecondManagerLogsAnError()
        {
            LoadScene();
            TextWriter error = Console.Error;
            StringWriter log = new StringWriter();
            // The stub's Debug.LogError writes to Console.Error, so Console.Error is swapped out
            // to capture the message and restored in finally.
            Console.SetError(log);
            try
            {
                MonoBehaviour.Create<Manager>();
            }
            finally
            {
                Console.SetError(error);
            }
            Assert.Contains("Manager", log.ToString());
        }
    }
}
