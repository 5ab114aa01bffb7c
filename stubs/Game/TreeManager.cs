// Stand-in for the game's trees: the tree buffer and its 540x540 grid of 32-unit cells; a new map has no trees.
using ColossalFramework;
using UnityEngine;

public class TreeManager : Singleton<TreeManager>
{
	public const int MAX_TREE_COUNT = 262144;

	public const int TREEGRID_RESOLUTION = 540;

	public Array32<TreeInstance> m_trees;

	/// <summary>
	/// The first tree in each grid cell; the rest of the cell's trees are chained through
	/// TreeInstance.m_nextGridTree.
	/// </summary>
	public uint[] m_treeGrid;

	private void Awake()
	{
		m_trees = new Array32<TreeInstance>(MAX_TREE_COUNT);
		m_treeGrid = new uint[TREEGRID_RESOLUTION * TREEGRID_RESOLUTION];
		m_trees.CreateItem(out uint _);
	}
}

public struct TreeInstance
{
	/// <summary>
	/// 0 for an empty slot; higher while the tree grows.
	/// </summary>
	public int m_growState;

	public Vector3 m_position;

	public uint m_nextGridTree;

	public int GrowState
	{
		get
		{
			return m_growState;
		}
	}

	public Vector3 Position
	{
		get
		{
			return m_position;
		}
	}
}
