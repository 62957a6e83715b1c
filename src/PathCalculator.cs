using UnityEngine;

public static class PathCalculator
{
    /// <summary>
    /// Length of the line through the points in order.
    /// </summary>
    public static float Length(Vector3[] path)
    {
        float length = 0;
        for (int i = 1; i < path.Length; i++)
        {
            length += (path[i] - path[i - 1]).magnitude;
        }
        return length;
    }
}
