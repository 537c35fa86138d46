/*
 * Declares the press, release and hold phases passed to input callbacks.
 */
namespace Input
{
    public enum InputAction
    {
        Pressed,
        Released,
        Hold
    }

    public delegate void InputCallback(InputAction action);
}
