/*
 * Declares mouse and touch phases and the callback that can claim a Down.
 */
using UnityEngine;

namespace Input
{
    public enum MouseMode
    {
        Down,
        Up,
        Move
    }

    public delegate bool MouseInputCallback(MouseMode mode, Vector2 viewPos);
}
