/*
 * Returns the first map component, in array order, whose ID equals the requested one; a null array
 * returns null.
 */
using UnityEngine;

public class BackMapCollection : MonoBehaviour
{
    public BackgroundMapComponent[] maps;

    public BackgroundMapComponent GetByMapID(short mapID)
    {
        if (maps == null)
            return null;
        for (int i = 0; i < maps.Length; i++)
        {
            // Null slots are skipped, not compared.
            if(maps[i] != null)
                if (maps[i].backgroundMapID == mapID)
                    return maps[i];
        }
        return maps[0]; // Возвращаем первую карту, если не нашли необходимую
    }
}
