/*
 * Runs grid path searches that can be spread over many Update calls. ASyncGridSearch wraps each
 * cell of a caller-supplied T[,] in a Node<T> and links it to up to four orthogonal neighbours
 * that are not omitted. Each search gets its own GridSearchInfo, which holds that search's cost,
 * parent and state arrays. Search queues an iterator from InternalSearch, and Update steps the
 * queued iterators in turn, calling the finished callback when one ends. InstantSearch drives the
 * same iterator to completion at once. Step costs come from the metadata's AdjacentCost, and
 * expansion picks the open node with the smallest accumulated cost g.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DalriLix
{
	/// <summary>
	/// Wraps one grid cell's metadata. Neighbours stays null until SetNeighbours runs, and the
	/// ASyncGridSearch constructor calls it for every node.
	/// </summary>
	public class Node<T> where T : GridNodeMetadata
	{
		/// <summary>
		/// Stores a reference to the metadata object, so later changes to its fields are seen by
		/// every search that uses this node.
		/// </summary>
		public Node(ref T data)
		{
			Data = data;
		}
		
		public T Data { get; protected set; }
		public List<Node<T>> Neighbours { get; protected set; }
		public void SetNeighbours(List<Node<T>> neighbours) { Neighbours = neighbours; }
	}

	public abstract class BaseNodeMetadata
	{
		protected BaseNodeMetadata()
		{	
		}

		/// <summary>
		/// The default just reads the omit field. The grid constructor calls this with a null info,
		/// so overrides must accept null.
		/// </summary>
		public virtual bool Omit(BaseSearchInfo info) { return omit; }
		public bool omit = false;

		public abstract float EstimateCost(BaseNodeMetadata other, BaseSearchInfo info);
		/// <summary>
		/// Cost of stepping from this node to an adjacent one. SetParent and InternalSearch add it
		/// to the parent's g.
		/// </summary>
		public abstract float AdjacentCost(BaseNodeMetadata other, BaseSearchInfo info);
	}

	public abstract class GridNodeMetadata : BaseNodeMetadata
	{
		protected GridNodeMetadata()
		{
		}

		/// <summary>
		/// Every search indexes its g, h, parent and states arrays with these coordinates. They
		/// must match the cell's position in the array given to ASyncGridSearch and lie within its
		/// bounds.
		/// </summary>
		public int x;
		public int y;
	}

	public class GridNodeSorter<T> : IComparer<Node<T>> where T: GridNodeMetadata
	{
		/// <summary>
		/// Holds the search's own g array, not a copy, so comparisons see costs as they change
		/// during the search.
		/// </summary>
		private float[,] f;
		
		public GridNodeSorter(GridSearchInfo<T> info)
		{
			f = info.g;
		}
		
		#region IComparer<T> implementation
		
		/// <summary>
		/// Orders nodes by current accumulated cost. Nodes not yet reached still have g 0, so they
		/// sort first.
		/// </summary>
		public int Compare (Node<T> x, Node<T> y)
		{
			return f[x.Data.x,x.Data.y].CompareTo(f[y.Data.x,y.Data.y]);
		}
		
		#endregion
	}

	public class BaseSearchInfo
	{
		/// <summary>
		/// Free-form options that reach the metadata cost methods through their info argument; may
		/// be null.
		/// </summary>
		public Dictionary<string,object> parameters;

		public BaseSearchInfo()
		{
		}
	}

	public class GridSearchInfo<T> : BaseSearchInfo where T : GridNodeMetadata
	{
		public IEnumerator search;
		
		public Node<T> from;
		public Node<T> to;
		/// <summary>
		/// Stays null until the target is expanded. It then holds the nodes from start to target,
		/// both included.
		/// </summary>
		public List<Node<T>> path;
		
		public List<Node<T>> open;
		
		public int width;
		public int height;
		
		public NodeState[,] states;
		public float[,] g;
		public float[,] h;
		public Node<T>[,] parent;
		
		/// <summary>
		/// Update calls this once when the iterator ends; InstantSearch leaves it null.
		/// </summary>
		public Action<bool,List<Node<T>>> finished;

		public GridSearchInfo (Node<T> from, Node<T> to, Action<bool,List<Node<T>>> finished, int width, int height, Dictionary<string,object> parameters = null) : base()
		{
			this.from = from;
			this.to = to;
			this.finished = finished;
			this.width = width;
			this.height = height;
			this.parameters = parameters;
			this.g = new float[width,height];
			this.h = new float[width,height];
			this.parent = new Node<T>[width,height];
			this.states = new NodeState[width,height];
			
			for( int x=0; x < width; x++ )
			{
				for( int y=0; y < height; y++ )
				{
					this.g[x,y] = 0;
					this.h[x,y] = 0;
					this.parent[x,y] = null;
					this.states[x,y] = NodeState.Untested;
				}
			}
			
			open = new List<Node<T>>();
		}

		/// <summary>
		/// Links node to parentNode and derives node's g from the parent. With parent g 3 and
		/// AdjacentCost 1.5, the node's g becomes 4.5. A null parent marks a start node with g 0.
		/// </summary>
		public void SetParent(int x, int y, Node<T> node, Node<T> parentNode)
		{
			parent[x,y] = parentNode;
			
			if( parentNode == null )
			{
				g[x,y] = 0;
				return;
			}
			
			g[x,y] = g[parentNode.Data.x,parentNode.Data.y] + parentNode.Data.AdjacentCost(node.Data,this);
		}

		/// <summary>
		/// Linear scan of open for the lowest g. Because the comparison is strict, the earliest
		/// entry wins a tie. Returns null when open is empty or no g is below float.MaxValue.
		/// </summary>
		public Node<T> GetCheapest()
		{
			float min = float.MaxValue;
			int minIndex = -1;
			
			float f = 0;
			
			for( int ii = 0, l = open.Count; ii < l; ii++ )
			{
				f = g[ open[ii].Data.x, open[ii].Data.y];
				if( f < min )
				{
					min = f;
					minIndex = ii;
				}
			}
			
			if( minIndex == -1 )
				return null;
			
			return open[minIndex];
		}


	}

	public class ASyncGridSearch<T> where T : GridNodeMetadata
	{
		private List<GridSearchInfo<T>> m_activeSearch = new List<GridSearchInfo<T>>();

		private Node<T>[,] m_grid;
		/// <summary>
		/// Number of iterator steps Update spends per call; 8*8*3 is 192.
		/// </summary>
		private int m_priority = 8 * 8 * 3;

		private int m_currentRoutine;

		private float[] m_smoothStrain;
		private int m_currentStrain;

		/// <summary>
		/// Builds the node graph once. Which nodes are linked is fixed here, so omit values changed
		/// later do not alter the links.
		/// </summary>
		public ASyncGridSearch( T[,] data, int priority = 8*8*3)
		{
			m_priority = priority;
			int width = data.GetLength(0);
			int height = data.GetLength(1);
			
			m_grid = new Node<T>[width,height];
			
			Node<T> node = null;
			
			for( int x=0; x<width; x++ )
			{
				for( int y=0; y<height; y++ )
				{
					node = new Node<T>(ref data[x,y]);
					m_grid[x,y] = node;
				}
			}

			List<Node<T>> neighbours;

			for( int x=0; x<width; x++ )
			{
				for( int y=0; y<height; y++ )
				{
					// Candidates are left, down, right and up, clipped at the grid edges: a corner
					// cell gets two and an inner cell four.
					neighbours = new List<Node<T>>();

					if( x > 0 ) 
						neighbours.Add( m_grid[x-1,y] );

					if( y > 0 )
						neighbours.Add( m_grid[x,y-1] );

					if( x < width - 1 )
						neighbours.Add( m_grid[x+1,y] );

					if( y < height - 1 )
						neighbours.Add( m_grid[x,y+1] );

					// Iterating backwards keeps RemoveAt from shifting entries not yet checked. An
					// omitted node still keeps its own outgoing links.
					for( int ii = neighbours.Count-1; ii >= 0; ii-- )
					{
						if( neighbours[ii].Data.Omit(null) )
						{
							neighbours.RemoveAt(ii);
							continue;
						}
					}
	
					m_grid[x,y].SetNeighbours( neighbours );
				}
			}
		}

		/// <summary>
		/// Moves to the next search, then spends the whole step budget on it unless it ends first.
		/// When a search ends, its callback runs, it is removed, and the index advances. With
		/// [A,B,C] and A at index 0 finishing, the list becomes [B,C] and the index 1, so C runs
		/// next.
		/// </summary>
		public void Update()
		{
			if( m_activeSearch.Count == 0 )
				return;
			
			m_currentRoutine = (m_currentRoutine+1) % m_activeSearch.Count;
			
			for( int ii = 0; ii < m_priority; ii++ )
			{
				if( m_activeSearch[m_currentRoutine].search.MoveNext() == true )
					continue;
				
				GridSearchInfo<T> info = m_activeSearch[m_currentRoutine];
				if( info.finished != null )
				{
					info.finished( info.path != null && info.path.Count > 0, info.path );
				}
				
				m_activeSearch.RemoveAt(m_currentRoutine);
				
				if( m_activeSearch.Count == 0 )
					break;
				
				m_currentRoutine = (m_currentRoutine+1) % m_activeSearch.Count;
			}	
		}

		/// <summary>
		/// Scans the whole grid for each argument. Result slots follow argument order, and an
		/// object not found leaves null in its slot.
		/// </summary>
		public Node<T>[] FindNodes(params T[] data)
		{
			Node<T>[] nodes = new Node<T>[data.Length];
			
			int width = m_grid.GetLength(0);
			int height = m_grid.GetLength(1);
			
			for( int x=0; x<width; x++ )
			{
				for( int y=0; y<height; y++ )
				{
					for( int ii = 0; ii < data.Length; ii++ )
					{
						if( m_grid[x,y].Data == data[ii] )
						{
							nodes[ii] = m_grid[x,y];
						}
					}
				}
			}

			return nodes;
		}

		/// <summary>
		/// Resolves both metadata objects to their nodes first; an object not in the grid gives a
		/// null node.
		/// </summary>
		public void Search(T from, T to, Action<bool,List<Node<T>>> whenDone, Dictionary<string,object> parameters = null)
		{
			Node<T>[] nodes = FindNodes(from, to);
			
			Search(nodes[0], nodes[1], whenDone, parameters);
		}

		public void InstantSearch(T from, T to, ref List<Node<T>> path, Dictionary<string,object> parameters = null)
		{
			Node<T>[] nodes = FindNodes(from, to);

			InstantSearch( nodes[0], nodes[1], ref path, parameters );
		}

		/// <summary>
		/// Only queues the search; its first step runs on a later Update.
		/// </summary>
		public void Search(Node<T> from, Node<T> to, Action<bool,List<Node<T>>> whenDone, Dictionary<string,object> parameters = null)
		{
			int width = m_grid.GetLength(0);
			int height = m_grid.GetLength(1);
		
			GridSearchInfo<T> info = new GridSearchInfo<T>(from, to, whenDone, width, height, parameters );
			info.search = InternalSearch( info, true );
			
			m_activeSearch.Add( info );
		}

		/// <summary>
		/// With yield off, the single MoveNext loop does all the work. Returns true only for a path
		/// with at least one node; path is null when the target was never expanded.
		/// </summary>
		public bool InstantSearch(Node<T> from, Node<T> to, ref List<Node<T>> path, Dictionary<string,object> parameters = null)
		{
			int width = m_grid.GetLength(0);
			int height = m_grid.GetLength(1);

			GridSearchInfo<T> info = new GridSearchInfo<T>(from, to, null, width, height, parameters );
			info.search = InternalSearch( info, false  );

			while(info.search.MoveNext());

			path = info.path;

			return path != null && path.Count > 0;
		}
		
		/// <summary>
		/// Walks parent links back from the target to the start, whose parent is null, then
		/// reverses the list. A search from a node to itself gives a one-node path.
		/// </summary>
		private void FindPath( GridSearchInfo<T> info )
		{
			info.path = new List<Node<T>>();
			
			Node<T> rev = info.to;
			
			while( rev != null )
			{
				info.path.Add( rev );
				rev = info.parent[ rev.Data.x, rev.Data.y ];
			}		
	
			info.path.Reverse();
		}

		/// <summary>
		/// With yield true, the iterator pauses once after seeding and once per expanded node;
		/// these pauses are the steps Update counts against m_priority.
		/// </summary>
		private IEnumerator InternalSearch( GridSearchInfo<T> info, bool yield )
		{
			info.states[info.from.Data.x,info.from.Data.y] = NodeState.Open;
			info.open.Add(info.from);
			
			if( yield == true )
				yield return null;
			
			GridNodeSorter<T> sorter = new GridNodeSorter<T>( info );
			List<Node<T>> nextNodes = new List<Node<T>>(8);
			
			while( info.open.Count > 0 )
			{
				Node<T> current = info.GetCheapest();

				// The search ends only when the target is chosen for expansion, not when it is
				// first met as a neighbour.
				if( current == info.to) {
					FindPath(info);
					yield break;
				}
				
				info.open.Remove(current);
				info.states[current.Data.x,current.Data.y] = NodeState.Closed;
				
				nextNodes.Clear();
				nextNodes.AddRange(current.Neighbours);
				Node<T> currentNeighbour = null;
				
				// The sort sets the order in which new neighbours are appended to open, and that
				// order decides ties in GetCheapest.
				nextNodes.Sort( sorter );
				
				if( yield == true )
					yield return null;
				
				for( int ii = 0; ii < nextNodes.Count; ii++ )
				{
					currentNeighbour = nextNodes[ii];
					
					if( info.states[currentNeighbour.Data.x,currentNeighbour.Data.y] == NodeState.Closed ) {
						continue;
					}
					
					// A neighbour not yet open is added and parented whatever this cost is. One
					// already open is re-parented only when this route is strictly cheaper.
					float f = info.g[current.Data.x,current.Data.y] + current.Data.AdjacentCost(currentNeighbour.Data,info);
					
					if( !info.open.Contains(currentNeighbour) ) {
						info.open.Add(currentNeighbour);
					} else if (f >= info.g[currentNeighbour.Data.x,currentNeighbour.Data.y] ) {
						continue;
					}
					
					info.SetParent(currentNeighbour.Data.x,currentNeighbour.Data.y, currentNeighbour, current);
				}
			}
			
			yield break;			
		}
	}

	[Serializable]
	public class Vector2Node : BaseNodeMetadata
	{
		public UnityEngine.Vector2 Point;

		public Vector2Node()
		{
		}

		/// <summary>
		/// Straight-line distance: (0,0) to (3,4) gives 5. Any other type throws
		/// NotImplementedException.
		/// </summary>
		public override float EstimateCost (BaseNodeMetadata other, BaseSearchInfo info)
		{
			Vector2Node v = other as Vector2Node;
			if( v == null )
				throw new NotImplementedException("This class type comparasion is not implemented!" );
			
			float x = this.Point.x - v.Point.x;
			float y = this.Point.y - v.Point.y;
			return UnityEngine.Mathf.Sqrt( x*x + y*y );
		}
		
		public override float AdjacentCost (BaseNodeMetadata other, BaseSearchInfo info)
		{
			return EstimateCost( other, info );
		}
	}
	
	[Serializable]
	public class Vector3Node :BaseNodeMetadata
	{
		public UnityEngine.Vector3 Point;

		public Vector3Node()
		{
		}

		/// <summary>
		/// Straight-line distance in three dimensions; other must be a Vector3Node.
		/// </summary>
		public override float EstimateCost (BaseNodeMetadata other, BaseSearchInfo info)
		{
			Vector3Node v = other as Vector3Node;
			if( v == null )
				throw new NotImplementedException("This class type comparasion is not implemented!" );
			
			float x = this.Point.x - v.Point.x;
			float y = this.Point.y - v.Point.y;
			float z = this.Point.z - v.Point.z;
			// Uses the square root of the squared distance; for a distance of 2 it gives 2.
			return UnityEngine.Mathf.Sqrt( x*x + y*y + z*z );
		}
		
		public override float AdjacentCost (BaseNodeMetadata other, BaseSearchInfo info)
		{
			return EstimateCost( other, info );
		}
	}
}
