/*
 * Checks ASyncGridSearch on small tile maps built from strings: a path from the bottom-left corner
 * must reach its goal by single steps without entering a wall, and a goal cut off by a wall column
 * must have no path.
 */
using System.Collections.Generic;
using DalriLix;
using Xunit;

// The fish store's customers and workers walk the tile map through DalriLix's grid search.
public class PathfindingTests
{
    /// <summary>
    /// Every row must be as long as the first, since the first row's length sets the width.
    /// </summary>
    private static TileNode[,] Map(params string[] rows)
    {
        // '#' is a wall (tile type 0), '.' a floor tile; rows are y, columns x, as Pathfinding lays them.
        TileNode[,] tiles = new TileNode[rows.Length, rows[0].Length];
        for (int y = 0; y < rows.Length; y++)
            for (int x = 0; x < rows[0].Length; x++)
            {
                tiles[y, x] = new TileNode();
                tiles[y, x].SetPosition(x, y);
                tiles[y, x].SetTileType(rows[y][x] == '#' ? 0 : 1);
            }
        return tiles;
    }

    [Fact]
    public void PathGoesRoundAWallAndNeverThroughIt()
    {
        TileNode[,] tiles = Map(
            ".....",
            ".###.",
            ".#...",
            ".#.#.",
            "...#.");
        ASyncGridSearch<TileNode> search = new ASyncGridSearch<TileNode>(tiles, 96);
        List<Node<TileNode>> path = new List<Node<TileNode>>();

        // FindNodes maps a tile to its search nodes and the first is taken for each end; as tiles
        // are indexed [y, x], tiles[4, 0] is the bottom-left corner and tiles[2, 2] the middle.
        Assert.True(search.InstantSearch(search.FindNodes(tiles[4, 0])[0], search.FindNodes(tiles[2, 2])[0], ref path));

        Assert.Equal(tiles[4, 0], path[0].Data);
        Assert.Equal(tiles[2, 2], path[path.Count - 1].Data);
        for (int i = 0; i < path.Count; i++)
        {
            Assert.NotEqual(0, path[i].Data.TileType);
            if (i > 0)
            {
                // Each step moves at most one tile on each axis, so diagonal steps pass but jumps
                // fail.
                Assert.True(System.Math.Abs(path[i].Data.x - path[i - 1].Data.x) <= 1);
                Assert.True(System.Math.Abs(path[i].Data.y - path[i - 1].Data.y) <= 1);
            }
        }
    }

    [Fact]
    public void WalledOffTileHasNoPath()
    {
        TileNode[,] tiles = Map(
            "..#..",
            "..#..",
            "..#..");
        ASyncGridSearch<TileNode> search = new ASyncGridSearch<TileNode>(tiles, 96);
        List<Node<TileNode>> path = new List<Node<TileNode>>();

        // Column x = 2 is wall on every row, so (0, 0) and (4, 2) lie in separate regions and
        // InstantSearch returns false.
        Assert.False(search.InstantSearch(search.FindNodes(tiles[0, 0])[0], search.FindNodes(tiles[2, 4])[0], ref path));
    }
}
