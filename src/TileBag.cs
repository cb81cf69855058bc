/*
 * Builds the list of tile prefabs for the board, with xSize*ySize entries when the required counts
 * fit. All requiredCount copies go in first. The remainder is drawn without replacement from a
 * pool holding frequency copies of each entry. Board then places the list in random order.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileBag : MonoBehaviour
{
    public List<TileFrequency> frequencies;

    public List<Tile> generateTiles()
    {
        int tileCount = Board.singleton.xSize * Board.singleton.ySize;
        List<Tile> exactTiles = new List<Tile>();
        List<Tile> tileBag = new List<Tile>();


        for(int i = 0; i < frequencies.Count; i++)
        {
            TileFrequency currentTile = frequencies[i];
            for (int j = 0; j < currentTile.requiredCount; j++)
            {
                exactTiles.Add(currentTile.tile);
                // tileCount ends up as the number of cells still to fill. For example, a 4x4 board
                // with one required hospital leaves 15 to draw.
                tileCount--;
            }
            for (int j = 0; j < currentTile.frequency; j++)
            {
                tileBag.Add(currentTile.tile);
            }
        }

        while (tileCount > 0)
        {
            int r = Random.Range(0, tileBag.Count);
            exactTiles.Add(tileBag[r ]);
            tileBag.RemoveAt(r);
            tileCount--;
        }

        return exactTiles;
    }

    /// <summary>
    /// Serializable so the list can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public struct TileFrequency
    {
        public Tile tile;
        public int requiredCount;
        public int frequency;
    }
}
