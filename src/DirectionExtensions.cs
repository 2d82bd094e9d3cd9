/*
 * Classifies a Direction as horizontal or vertical and gives its opposite.
 */
using UnityEngine;

public static class DirectionExtensions
{
    /// <summary>
    /// NONE, and any value other than the four directions, is neither horizontal nor vertical, so
    /// both checks return false for it.
    /// </summary>
    public static bool IsHorizontal(this Direction direction)
    {
        return direction == Direction.LEFT || direction == Direction.RIGHT;
    }

    public static bool IsVertical(this Direction direction)
    {
        return direction == Direction.UP || direction == Direction.DOWN;
    }

    /// <summary>
    /// NONE, and any other value, maps to NONE.
    /// </summary>
    public static Direction Reverse(this Direction direction)
	{
		switch (direction)
		{
		case Direction.DOWN:
			return Direction.UP;
		case Direction.UP:
			return Direction.DOWN;
		case Direction.LEFT:
			return Direction.RIGHT;
		case Direction.RIGHT:
			return Direction.LEFT;
		default:
			return Direction.NONE;
		}
	}
}
