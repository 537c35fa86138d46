/*
 * Collects keyboard, controller, mouse and touch input each frame and dispatches it to registered
 * callbacks, filtered by layer. Static Bind methods add listeners to a single instance set up in
 * Awake, so they throw until one exists. Update polls every bound input name through the current
 * remap, reduces the movement axes to signs and buffers mouse and touch events. SendCallbacks then
 * delivers to listeners whose layer overlaps CurrentLayer and clears the buffers. Until an
 * UpdateManager is found, Update runs that delivery itself through Tick.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Utility;
using UnityEngine;

namespace Input
{
    public class Manager : MonoBehaviour, IUpdatable
    {
        /// <summary>
        /// Value type held by copy in per-input lists; Unbind finds an entry by delegate equality.
        /// </summary>
        private struct Listener
        {
            public InputCallback Callback;
            public Layer Layer;

            public Listener(InputCallback target, Layer layer)
            {
                Callback = target;
                Layer = layer;
            }
        }

        /// <summary>
        /// Shared by every listener kind; set to Game in Awake and read when events are dispatched,
        /// not when they are bound.
        /// </summary>
        public static Layer CurrentLayer { get; set; }

        private struct MovementListener
        {
            public MovementInputCallback Callback;
            public Layer Layer;

            public MovementListener(MovementInputCallback target, Layer layer)
            {
                Callback = target;
                Layer = layer;
            }
        }

        /// <summary>
        /// A class instead of a struct because SendCallbacks updates CurrentTouchId through an
        /// array copy of the list, which shares state only for reference types. CurrentTouchId
        /// holds the claimed touch or mouse id, with -1 meaning none.
        /// </summary>
        private class MouseListener
        {
            public MouseInputCallback Callback;
            public Layer Layer;
            public int Prio;
            public int CurrentTouchId;

            public MouseListener(MouseInputCallback target, Layer layer, int prio)
            {
                Callback = target;
                Layer = layer;
                Prio = prio;
                CurrentTouchId = -1;
            }
        }

        private const string MovementHorizontalName = "Horizontal";
        private const string MovementVerticalName = "Vertical";
        private const string MovementHorizontalNameOuya = "Joy1 Axis 1";
        private const string MovementVerticalNameOuya = "Joy1 Axis 2";

        private static Manager instance;
        private Dictionary<string, List<Listener>> listeners;
        /// <summary>
        /// Events polled in Update and waiting for dispatch; they build up until SendCallbacks or
        /// Reset clears them.
        /// </summary>
        private List<InputEvent> bufferedEvents;

        /// <summary>
        /// Each component is -1, 0 or 1, and the value is recomputed every frame.
        /// </summary>
        private Vector2 lastMoveDirection;
        private List<MovementListener> movementListeners;

        private List<MouseListener> mouseListeners;
        private List<MouseEvent> bufferedMouseEvents;
        /// <summary>
        /// Last position a Move was emitted for; starts at zero.
        /// </summary>
        private Vector2 lastMousePosition;

        /// <summary>
        /// While false, Update calls Tick itself.
        /// </summary>
        private bool isInUpdateManager;

        public static bool IsValid
        {
            get { return instance != null; }
        }

        /// <summary>
        /// The IUpdatable ordering and lifecycle members below all throw, so any caller of them
        /// gets an InvalidOperationException.
        /// </summary>
        public int UpdateOrder
        {
            get { throw new InvalidOperationException(); }
        }

        public int StartOrder
        {
            get { throw new InvalidOperationException(); }
        }

        public void LateTick()
        {
            throw new InvalidOperationException();
        }

        public void Initialize()
        {
            throw new InvalidOperationException();
        }

        public void Cleanup()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Bind an input callback.
        /// </summary>
        /// <param name="inputName">Name of the input.</param>
        /// <param name="callback">The callback that gets invoked once the input occurs.</param>
        public static void Bind(string inputName, InputCallback callback)
        {
            Bind(inputName, callback, Layer.All);
        }

        /// <summary>
        /// Binding the same callback twice adds two entries, and it is then called twice per event.
        /// </summary>
        public static void Bind(string inputName, InputCallback callback, Layer layer)
        {
            if (instance == null)
            {
                throw new InvalidOperationException("No input manager exists in the scene.");
            }

            if (string.IsNullOrEmpty(inputName))
            {
                throw new ArgumentException("inputName is null or empty.", "inputName");
            }

            if (callback == null)
            {
                throw new ArgumentNullException("callback", "callback is null.");
            }

            instance.AddListener(inputName, new Listener(callback, layer));
        }

        public static void BindMovement(MovementInputCallback callback)
        {
            BindMovement(callback, Layer.All);
        }

        /// <summary>
        /// Movement callbacks run on every Tick while their layer is active, even when the
        /// direction is zero.
        /// </summary>
        public static void BindMovement(MovementInputCallback callback, Layer layer)
        {
            if (instance == null)
            {
                throw new InvalidOperationException("No input manager exists in the scene.");
            }

            if (callback == null)
            {
                throw new ArgumentNullException("callback", "callback is null.");
            }

            instance.movementListeners.Add(new MovementListener(callback, layer));
        }

        /// <summary>
        /// Lower prio values are asked first for each Down. Without touch support the call checks
        /// its arguments and then registers nothing, so the callback is never invoked.
        /// </summary>
        public static void BindMouse(MouseInputCallback callback, Layer layer, int prio)
        {
            if (instance == null)
            {
                throw new InvalidOperationException("No input manager exists in the scene.");
            }

            if (callback == null)
            {
                throw new ArgumentNullException("callback", "callback is null.");
            }

            if (!Platform.HasTouch)
            {
                return;
            }

            instance.mouseListeners.Add(new MouseListener(callback, layer, prio));
            // Kept sorted by ascending Prio, so a lower Prio gets the first chance to claim a
            // Down.
            instance.mouseListeners.Sort
            (
                delegate(MouseListener a, MouseListener b)
                {
                    // List.Sort is not stable, so listeners with equal Prio have no guaranteed
                    // order.
                    return a.Prio.CompareTo(b.Prio);
                }
            );
        }

        /// <summary>
        /// Unbinds an input callback.
        /// </summary>
        /// <param name="inputName">Name of the input.</param>
        /// <param name="callback">
        /// The callback that gets invoked once the input occurs.
        /// Must be the same instance as one used for binding via Bind().
        /// </param>
        public static void Unbind(string inputName, InputCallback callback)
        {
            if (instance == null)
            {
                throw new InvalidOperationException("No input manager exists in the scene.");
            }

            List<Listener> listeners;
            // Removes only the first matching entry; an unknown name or callback is ignored. The
            // name stays a dictionary key, so Update keeps polling it even with no one to notify.
            if (instance.listeners.TryGetValue(inputName, out listeners))
            {
                for (int i = 0; i < listeners.Count; ++i)
                {
                    if (listeners[i].Callback == callback)
                    {
                        listeners.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        public static void UnbindMovement(MovementInputCallback callback)
        {
            if (instance == null)
            {
                throw new InvalidOperationException("No input manager exists in the scene.");
            }

            // Same first-match removal as Unbind.
            for (int i = 0; i < instance.movementListeners.Count; ++i)
            {
                if (instance.movementListeners[i].Callback == callback)
                {
                    instance.movementListeners.RemoveAt(i);
                    break;
                }
            }
        }

        public static void UnbindMouse(MouseInputCallback callback)
        {
            if (instance == null)
            {
                throw new InvalidOperationException("No input manager exists in the scene.");
            }

            for (int i = 0; i < instance.mouseListeners.Count; ++i)
            {
                if (instance.mouseListeners[i].Callback == callback)
                {
                    instance.mouseListeners.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Creates the instance and its collections; Bind calls made before this throw. A later
        /// Manager's Awake replaces the static instance.
        /// </summary>
        private void Awake()
        {
            this.ShowErrorOnMultipleInstances<Manager>();

            if (UpdateManager.IsValid)
            {
                UpdateManager.Input = this;
                isInUpdateManager = true;
            }
            else
            {
                isInUpdateManager = false;
            }

            instance = this;
            listeners = new Dictionary<string, List<Listener>>();
            bufferedEvents = new List<InputEvent>();
            movementListeners = new List<MovementListener>();
            mouseListeners = new List<MouseListener>();
            bufferedMouseEvents = new List<MouseEvent>();

            CurrentLayer = Layer.Game;
        }

        private void OnDisable()
        {
        }

        private void UpdateMoveInput()
        {
            lastMoveDirection = Vector2.zero;

            float xInput;
            float yInput;

            // The Ouya axis names are used only when Platform.IsOuya holds outside the editor;
            // everywhere else the standard axes are read.
            if (!Platform.IsOuya || Application.isEditor)
            {
                xInput = UnityEngine.Input.GetAxisRaw(MovementHorizontalName);
                yInput = UnityEngine.Input.GetAxisRaw(MovementVerticalName);
            }
            else
            {
                xInput = UnityEngine.Input.GetAxisRaw(MovementHorizontalNameOuya);
                yInput = UnityEngine.Input.GetAxisRaw(MovementVerticalNameOuya);

                // Buttons 8 and 9 override the vertical axis and 10 and 11 the horizontal one.
                // Button 8 wins over 9 because of the else, and 11 wins over 10 because it is
                // checked last.
                if (UnityEngine.Input.GetKey(KeyCode.Joystick1Button8))
                {
                    yInput = 1.0f;
                }
                else if (UnityEngine.Input.GetKey(KeyCode.Joystick1Button9))
                {
                    yInput = -1.0f;
                }

                if (UnityEngine.Input.GetKey(KeyCode.Joystick1Button10))
                {
                    xInput = -1.0f;
                }
                if (UnityEngine.Input.GetKey(KeyCode.Joystick1Button11))
                {
                    xInput = 1.0f;
                }
            }

            // Each axis is reduced to its sign, so 0.3 and 1.0 both give 1. A diagonal such as (1,
            // -1) is therefore not unit length.
            if (xInput > 0.0f)
            {
                lastMoveDirection.x = 1.0f;
            }
            else if (xInput < 0.0f)
            {
                lastMoveDirection.x = -1.0f;
            }

            // The vertical sign is inverted: a yInput of 0.7 gives y = -1.
            if (yInput > 0.0f)
            {
                lastMoveDirection.y = -1.0f;
            }
            else if (yInput < 0.0f)
            {
                lastMoveDirection.y = 1.0f;
            }
        }

        private void UpdateMouseInput()
        {
            // With no mouse listeners nothing is buffered, so mouse and touch activity during that
            // time is lost, not queued.
            if (mouseListeners.Count == 0)
            {
                return;
            }

            // The desktop mouse is read on every platform but Android and iPhone players, and is
            // reported with touch id 0.
            if (Application.platform != RuntimePlatform.Android
              && Application.platform != RuntimePlatform.IPhonePlayer)
            {
                Vector3 mousePos = UnityEngine.Input.mousePosition;

                // Down wins over Up if both happen in the same frame.
                if (UnityEngine.Input.GetMouseButtonDown(0))
                {
                    bufferedMouseEvents.Add(new MouseEvent(MouseMode.Down, mousePos, 0));
                }
                else if (UnityEngine.Input.GetMouseButtonUp(0))
                {
                    bufferedMouseEvents.Add(new MouseEvent(MouseMode.Up, mousePos, 0));
                }

                Vector2 newMousePos = mousePos;
                Vector2 moved = newMousePos - lastMousePosition;
                // Moves of 0.1 pixels or less (a squared length of 0.01) are dropped. Because
                // lastMousePosition only advances when a Move is sent, slow drift adds up until it
                // crosses the threshold.
                if (moved.sqrMagnitude > 0.01f)
                {
                    lastMousePosition = newMousePos;
                    bufferedMouseEvents.Add(new MouseEvent(MouseMode.Move, newMousePos, 0));
                }
            }

            for (int i = 0; i < UnityEngine.Input.touchCount; ++i)
            {
                Touch touch = UnityEngine.Input.GetTouch(i);

                // Stationary touches produce no event.
                if (touch.phase == TouchPhase.Began)
                {
                    bufferedMouseEvents.Add(new MouseEvent(MouseMode.Down, touch.position, touch.fingerId));
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    bufferedMouseEvents.Add(new MouseEvent(MouseMode.Up, touch.position, touch.fingerId));
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    bufferedMouseEvents.Add(new MouseEvent(MouseMode.Move, touch.position, touch.fingerId));
                }
            }
        }

        private void Update()
        {
            if (listeners == null)
            {
                Debug.LogWarning("listeners null");
                return;
            }
            // Each bound name gets at most one event per frame, with Pressed ahead of Released
            // ahead of Hold, so the frame a button goes down reports only Pressed.
            InputRemap remap = InputRemapper.Instance.GetRemap();
            foreach (KeyValuePair<string, List<Listener>> events in listeners)
            {
                if (remap.GetButtonDown(events.Key))
                {
                    bufferedEvents.Add(new InputEvent(events.Key, InputAction.Pressed));
                }
                else if (remap.GetButtonUp(events.Key))
                {
                    bufferedEvents.Add(new InputEvent(events.Key, InputAction.Released));
                }
                else if (remap.GetButton(events.Key))
                {
                    bufferedEvents.Add(new InputEvent(events.Key, InputAction.Hold));
                }
            }

            UpdateMoveInput();
            UpdateMouseInput();

            // Without an UpdateManager, this frame's events are delivered here. Once one appears,
            // the Manager registers with it and stops calling Tick itself.
            if (!isInUpdateManager)
            {
                Tick();

                if (UpdateManager.IsValid)
                {
                    Debug.Log("Added input to UpdateManager");
                    UpdateManager.Input = this;
                    isInUpdateManager = true;
                }
            }
        }

        public void Tick()
        {
            SendCallbacks();
        }

        /// <summary>
        /// Drops pending button and mouse events. lastMoveDirection is kept, so movement callbacks
        /// still receive it on the next Tick.
        /// </summary>
        public static void Reset()
        {
            instance.bufferedEvents.Clear();
            instance.bufferedMouseEvents.Clear();
        }

        private void SendCallbacks()
        {
            // Callbacks are collected first and run after the buffer is cleared, so a callback
            // that binds, unbinds or changes CurrentLayer cannot disturb the loops over listeners.
            List<TriggeredEvent> triggeredEvents = new List<TriggeredEvent>(bufferedEvents.Count);

            foreach (InputEvent evt in bufferedEvents)
            {
                // The key is always present, because events are only buffered for names in
                // listeners and names are never removed.
                List<Listener> eventListeners = listeners[evt.Event];
                foreach (Listener listener in eventListeners)
                {
                    if ((listener.Layer & CurrentLayer) != 0)
                    {
                        triggeredEvents.Add(new TriggeredEvent(evt.Action, listener.Callback));
                    }
                }
            }

            bufferedEvents.Clear();

            foreach (TriggeredEvent evt in triggeredEvents)
            {
                evt.Target(evt.Action);
            }

            // CurrentLayer is read again here, so a button callback above that changes the layer
            // decides which movement listeners run in the same Tick.
            List<MovementInputCallback> movementCallbacks = new List<MovementInputCallback>();
            foreach (MovementListener listener in movementListeners)
            {
                if ((listener.Layer & CurrentLayer) != 0)
                {
                    movementCallbacks.Add(listener.Callback);
                }
            }

            foreach (MovementInputCallback callback in movementCallbacks)
            {
                callback(lastMoveDirection, 1.0f);
            }

            // A Down goes to listeners in ascending Prio until one returns true and claims its
            // touch id; the rest are skipped. Up and Move go to every active listener holding that
            // id, and their return value is ignored. With Prio 0 declining and Prio 5 accepting
            // touch 2, a later Move on 2 reaches only Prio 5, and an Up on 2 clears its claim
            // before calling it.
            for (int i = 0; i < bufferedMouseEvents.Count; ++i)
            {
                MouseEvent ev = bufferedMouseEvents[i];
                // A copy, so a callback that binds or unbinds does not shift the listeners that
                // are still to get this event.
                MouseListener[] currentListeners = mouseListeners.ToArray();
                for (int j = 0; j < currentListeners.Length; ++j)
                {
                    MouseListener listener = currentListeners[j];

                    if ((listener.Layer & CurrentLayer) != 0)
                    {
                        MouseInputCallback callback = listener.Callback;

                        if (ev.Event == MouseMode.Down)
                        {
                            if (!callback(ev.Event, ev.Position))
                            {
                                continue;
                            }
                            listener.CurrentTouchId = ev.TouchId;
                            break;
                        }

                        if (ev.TouchId == listener.CurrentTouchId)
                        {
                            if (ev.Event == MouseMode.Up)
                            {
                                listener.CurrentTouchId = -1;
                            }
                            callback(ev.Event, ev.Position);
                        }
                    }
                    else
                    {
                        // An inactive listener does not get the Up but still releases its claim,
                        // so it is not stuck on that id when its layer becomes active again.
                        if (ev.Event == MouseMode.Up && listener.CurrentTouchId == ev.TouchId)
                        {
                            listener.CurrentTouchId = -1;
                        }
                    }
                }
            }

            bufferedMouseEvents.Clear();
        }

        /// <summary>
        /// Creates the list on the first bind of a name; the key then stays for the life of the
        /// Manager.
        /// </summary>
        private void AddListener(string inputName, Listener listener)
        {
            List<Listener> currentListeners;
            if (!listeners.TryGetValue(inputName, out currentListeners))
            {
                currentListeners = new List<Listener>();
                listeners.Add(inputName, currentListeners);
            }

            currentListeners.Add(listener);
        }

        /// <summary>
        /// Pairs an action with the callback to invoke, so every listener is resolved before any
        /// callback runs.
        /// </summary>
        private struct TriggeredEvent
        {
            public InputAction Action;
            public InputCallback Target;

            public TriggeredEvent(InputAction action, InputCallback target)
            {
                Action = action;
                Target = target;
            }
        }

        private struct InputEvent
        {
            /// <summary>
            /// Input name as bound, also used as the key into listeners.
            /// </summary>
            public string Event;
            public InputAction Action;

            public InputEvent(string inputEvent, InputAction action)
            {
                Event = inputEvent;
                Action = action;
            }
        }

        private struct MouseEvent
        {
            public MouseMode Event;
            public Vector2 Position;
            /// <summary>
            /// Touch fingerId, or 0 for the desktop mouse.
            /// </summary>
            public int TouchId;

            public MouseEvent(MouseMode inputEvent, Vector2 position, int touchId)
            {
                Event = inputEvent;
                Position = position;
                TouchId = touchId;
            }
        }
    }
}
