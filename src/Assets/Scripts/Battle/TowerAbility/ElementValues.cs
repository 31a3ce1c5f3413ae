/*
 * Maps each element type to a fixed display colour. FIRE, TOXIC and DARK have their own colours,
 * and any other value falls back to gray.
 */
using UnityEngine;

public static class ElementValues 
{
    /// <summary>
    /// Also returned for any element not listed in the switch below.
    /// </summary>
    private static Color _emptyColor = Color.gray;
    private static Color _fireColor = MyMathfUtils.HexToColor(0xFFC24F);
    private static Color _toxicColor = MyMathfUtils.HexToColor(0x7EED6F);
    private static Color _darkColor = MyMathfUtils.HexToColor(0xDA93E7);

    public static Color GetColorByElement(ElementType elementType)
    {
        switch (elementType)
        {
            case ElementType.FIRE:
                return _fireColor;
            case ElementType.TOXIC:
                return _toxicColor;
            case ElementType.DARK:
                return _darkColor;
        
        }

        return _emptyColor;
    }

}
