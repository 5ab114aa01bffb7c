// Stand-in for the framework's PoolList<T>: a list of render data or panel items that is cleared and reused.
using System.Collections.Generic;

namespace ColossalFramework
{
	public class PoolList<T> : List<T>
	{
	}
}
