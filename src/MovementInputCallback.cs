/*
 * Receives each frame's movement direction and a strength that Manager always passes as 1.
 */
using UnityEngine;

namespace Input
{
    public delegate void MovementInputCallback(Vector2 direction, float strength);
}
