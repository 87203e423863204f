/*
 * A grid node that carries a tile type, with type 0 marked as omitted. Costs are straight
 * Euclidean distances in grid units, and omitted neighbours cost float.MaxValue. GetWorldPosition
 * maps grid coordinates to isometric positions.
 */
using UnityEngine;
using DalriLix;

public class TileNode : GridNodeMetadata
{
    public const int TileWidth = 40;
    public const int TileHeight = 22;

    public int TileType;
    
    public override float AdjacentCost(BaseNodeMetadata other, BaseSearchInfo info)
    {
        TileNode otherTile = (TileNode)other;
        
        if (otherTile.Omit(info))
           return float.MaxValue;
		
		int dx = otherTile.x - x;
        int dy = otherTile.y - y;
        
        // A straight step costs 1 and a diagonal step about 1.414.
        float dist = Mathf.Sqrt(dx * dx + dy * dy);
        return dist;
    }
    
    public override float EstimateCost(BaseNodeMetadata other, BaseSearchInfo info)
    {
        TileNode otherTile = (TileNode)other;
        
        int dx = otherTile.x - x;
        int dy = otherTile.y - y;
        
        float dist = new Vector2(dx, dy).magnitude;
        return dist;
    }
    
    public void SetPosition(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public void SetTileType(int tileType)
    {
        TileType = tileType;
        omit = (TileType == 0);
    }
    
    public Vector2 GetWorldPosition()
    {
        return GetWorldPosition(x, y);
    }
    
    public static Vector2 GetWorldPosition(int x, int y)
    {
        // The halves are integer divisions, 20 and 11; tile (3,1) gives offsets 40 and 44, so the
        // position is (114, 556).
        float offsetX = (x - y) * (TileWidth / 2);
        float offsetY = (x + y) * (TileHeight / 2);
        
        return new Vector2(74.0f + offsetX, 600.0f - offsetY);
    }
}
