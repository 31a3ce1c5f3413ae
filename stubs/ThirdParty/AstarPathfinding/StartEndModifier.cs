// Stand-in for the A* Pathfinding Project (Pathfinding.StartEndModifier): where a path's first and last points go.
// With no graph the path's ends are always the requested points, so the setting changes nothing here.
namespace Pathfinding
{
    [System.Serializable]
    public class StartEndModifier
    {
        /// <summary>
        /// Only Original exists in this stub's enum, while the asset's Exactness has further
        /// values.
        /// </summary>
        public enum Exactness
        {
            Original
        }

        public Exactness exactStartPoint = Exactness.Original;
        public Exactness exactEndPoint = Exactness.Original;
    }
}
