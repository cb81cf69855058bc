/*
 * Builds the play grid at Start. It takes a list of tile prefabs from TileBag, places them in
 * random order into an xSize by ySize array, and centres the grid on the origin at one world unit
 * per cell. Other scripts index grid[x, y] with x from 0 to xSize-1 and y from 0 to ySize-1.
 */
using System.Collections.Generic;
using UnityEngine;

public class Board : MonoBehaviour
{
    public static Board singleton;
    public int xSize;
    public int ySize;
    public Tile[,] grid;

    public TileBag tileBag;
    
    // Start is called before the first frame update
    void Start()
    {
        // The singleton must be assigned before GenerateGrid, because TileBag reads
        // Board.singleton's sizes.
        singleton = this;
        GenerateGrid();     
    }

    void GenerateGrid()
    {
        List<Tile> tiles = tileBag.generateTiles();
        grid = new Tile[xSize, ySize];

        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < ySize; j++)
            {
                // Picking and then removing the pick draws without replacement, so each generated
                // tile is used at most once.
                int k = Random.Range(0, tiles.Count);
                Tile t = Instantiate(tiles[k]);
                tiles.RemoveAt(k);
                t.transform.parent = transform;
                // This centres the grid. For example, with xSize 5 the offset is 2, so columns sit
                // at x = -2 to 2.
                float offsetx = (xSize - 1) /2f;
                float offsety = (ySize - 1) /2f;
                t.transform.position = new Vector3(i - offsetx, 0, j - offsety);
                t.xPosition = i;
                t.yPosition = j;
                grid[i, j] = t;
            }
        }
    }


    // Update is called once per frame
    void Update()
    {
        
    }
}
