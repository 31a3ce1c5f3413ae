using UnityEngine;

public static class MyMathfUtils
{
    /// <summary> Colour from 0xRRGGBB, opaque. </summary>
    public static Color HexToColor(int hex)
    {
        float r = ((hex >> 16) & 0xFF) / 255f;
        float g = ((hex >> 8) & 0xFF) / 255f;
        float b = (hex & 0xFF) / 255f;
        return new Color(r, g, b, 1f);
    }

    /// <summary> Seconds as m:ss. </summary>
    public static string TimeSecToString(int seconds)
    {
        return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
    }

    /// <summary> The rect spanned by two corner points (x, y). </summary>
    public static Rect GetRectByPoint(Vector3 p1, Vector3 p2)
    {
        float xMin = Mathf.Min(p1.x, p2.x);
        float yMin = Mathf.Min(p1.y, p2.y);
        return new Rect(xMin, yMin, Mathf.Abs(p1.x - p2.x), Mathf.Abs(p1.y - p2.y));
    }
}
