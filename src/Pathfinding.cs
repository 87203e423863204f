/*
 * Builds a grid of tile nodes from the "FishStore" CSV resource and answers path queries over it
 * through an ASyncGridSearch. Init must run before any other call. Callers must keep calling
 * Update so asynchronous searches progress and reach their callbacks, while FindPathInstant fills
 * the path at once. Tiles of type 0 are marked impassable by TileNode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DalriLix;

using CsvParser = CSV.CsvParser;

public class Pathfinding
{
    private ASyncGridSearch<TileNode> m_search = null;
    private TileNode[,] m_tiles = null;
    
    public void Init()
    {
        const string FILE_NAME = "FishStore";
        TextAsset rawData = Resources.Load<TextAsset>(FILE_NAME);
        string[][] csv = CsvParser.ParseString(rawData.text, true, 100);
        
        // The column count comes from the first row, so shorter rows would overrun; int.Parse
        // throws on any non-numeric cell.
        int numCols = csv[0].Length;
        int numRows = csv.Length;
        
        // The array is indexed [row, col], which is [y, x] in tile coordinates.
        m_tiles = new TileNode[numRows, numCols];
        
        for (int row = 0; row < numRows; ++row)
        {
            for (int col = 0; col < numCols; ++col)
            {
                m_tiles[row, col] = new TileNode();
                m_tiles[row, col].SetPosition(col, row);
                m_tiles[row, col].SetTileType(int.Parse(csv[row][col]));
            }
        }
        
        m_search = new ASyncGridSearch<TileNode>(m_tiles, 96);
    }
    
    public void Update()
    {
        m_search.Update();
    }
    
    public TileNode GetTile(int x, int y)
    {
        // Out-of-range coordinates clamp to the nearest edge, e.g. x = -5 reads column 0.
        return m_tiles[Mathf.Clamp(y, 0, m_tiles.GetLength(0) - 1), Mathf.Clamp(x, 0, m_tiles.GetLength(1) - 1)];
    }
    
    public TileNode GetRandomTileOfType(int type)
    {
        List<TileNode> matches = new List<TileNode>();
        
        for (int row = 0; row < m_tiles.GetLength(0); ++row)
        {
            for (int col = 0; col < m_tiles.GetLength(1); ++col)
            {
                if(m_tiles[row, col].TileType == type)
                    matches.Add(m_tiles[row, col]);
            }
        }
        
        return matches.GetRandom();
    }
    
    public List<TileNode> GetTilesOfType(int[] tileTypes)
    {
        List<TileNode> tiles = new List<TileNode>();
		
		for (int row = 0; row < m_tiles.GetLength(0); ++row)
        {
            for (int col = 0; col < m_tiles.GetLength(1); ++col)
            {
                // A tile is kept if its type equals any listed type, so an empty array returns an
                // empty list.
                if (Array.Exists(tileTypes, t => t == m_tiles[row, col].TileType))
                    tiles.Add(m_tiles[row, col]);
            }
        }
        
        return tiles;
    }
    
    public void FindPath(TileNode start, TileNode end, Action<bool, List<Node<TileNode>>> callback)
    {
        m_search.Search(start, end, callback, null);
    }
    
    public void FindPathInstant(TileNode start, TileNode end, ref List<Node<TileNode>> path)
    {
        m_search.InstantSearch(start, end, ref path, null);
    }
}
