/*
 * Turns four on-screen arrow regions into a movement direction. Enter and Exit toggle a held flag
 * per index, and Direction combines the flags into a unit vector.
 */
using UnityEngine;

public class MovementArrows : MonoBehaviour
{
    private bool[] enters = new bool[4];
    private Vector2 direction = Vector2.zero;

    public Vector2 Direction()
    {
        // Right wins over left and up over down; holding two axes gives a diagonal that
        // normalization scales to length 1.
        direction.x = enters[1] ? 1 : enters[3] ? -1 : 0;
        direction.y = enters[0] ? 1 : enters[2] ? -1 : 0;
        return direction.normalized;
    }

    public void Enter(int index)
    {
        enters[index] = true;
    }

    public void Exit(int index)
    {
        enters[index] = false;
    }
}
