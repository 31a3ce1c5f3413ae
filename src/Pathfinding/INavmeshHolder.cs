/*
 * Exposes Int3 vertices by index, the mapping to vertex array indices, and tile coordinates
 * returned through out parameters.
 */
namespace Pathfinding
{
    public interface INavmeshHolder
    {
        Int3 GetVertex(int i);
        int GetVertexArrayIndex(int index);

        void GetTileCoordinates(int tileIndex, out int x, out int z);
    }
}
