/*
 * A path modifier contract: PreProcess and Apply each take a Path, and Order is a read-only int.
 */
using UnityEngine;
using Pathfinding;

namespace Pathfinding
{
	public interface IPathModifier
	{
		void Apply(Path p);

		void PreProcess(Path p);

		int Order { get; }
	}
}
