/*
 * Runs the virus each enemy turn. It first collects the tiles already infected, so tiles infected
 * during this pass do not spread until the next turn. Each collected tile may become scouted at
 * its callRate and tries to infect its four orthogonal neighbours. A vaccinated target loses one
 * charge instead of becoming infected. When nothing was infected, or with chance
 * randomInfectionRate, one random tile is also hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class VirusManager : MonoBehaviour
{
    public static VirusManager singleton;

    public float randomInfectionRate = 0.1f;
    // Start is called before the first frame update
    void Start()
    {
        singleton = this;
    }

    /// <summary>
    /// These are the four orthogonal neighbour offsets in grid coordinates.
    /// </summary>
    Vector2Int[] directions = new Vector2Int[]
    {
        new Vector2Int(0, 1),
        new Vector2Int(1, 0),
        new Vector2Int(0, -1),
        new Vector2Int(-1, 0),       
    };

    /// <summary>
    /// Tries up to 20 random cells and stops at the first one that is not already infected. With
    /// initial set, cells with infectRate at or below 0 are also skipped. TakeTurn passes the
    /// default of false.
    /// </summary>
    void InfectRandomBuilding(bool initial = false)
    {
        //Break out after 20 attempts.
        for (int i = 0; i < 20; i++)
        {
            int x = Random.Range(0, Board.singleton.xSize);
            int y = Random.Range(0, Board.singleton.ySize);

            Tile tile = Board.singleton.grid[x, y];
            if (tile.infected)
            {
                continue;
            }
            if (tile.infectRate <= 0 && initial)
            {
                continue;//fail
            }

            // A vaccinated cell absorbs the hit by losing one charge, and that still counts as a
            // success and ends the search.
            if (tile.vaccinated > 0)
            {
                tile.vaccinated--;
            }
            else
            {
                tile.infected = true;
            }


            Debug.Log(x + " " + y + " INFECTED!");
            break;//success

        }

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void TakeTurn()
    {
        List<Tile> infectedTiles = new List<Tile>();
        for (int i = 0; i < Board.singleton.xSize; i++)
        {
            for (int j = 0; j < Board.singleton.ySize; j++)
            {

                Tile t = Board.singleton.grid[i, j];
                if (t.infected)
                {
                    infectedTiles.Add(t);
                }
            }
        }

        foreach(Tile t in infectedTiles)
        {
            if (!t.scouted && Random.value < t.callRate)
            {
                t.scouted = true;
            }

            foreach (Vector2Int direction in directions)
            {
                Vector2Int neighbour = new Vector2Int(direction.x + t.xPosition, direction.y + t.yPosition);
                if(Board.singleton == null || neighbour.x < 0 || neighbour.y < 0 || neighbour.x >= Board.singleton.xSize || neighbour.y >= Board.singleton.ySize)
                {
                    continue;
                }
                Tile adjacent = Board.singleton.grid[neighbour.x, neighbour.y];
                
                // For example, with spreadRate 0.5 and infectRate 1 each neighbour has a 50%
                // chance. An infectRate of 0 gives no chance.
                if(Random.value < t.spreadRate * adjacent.infectRate)
                {
                    if (adjacent.vaccinated > 0)
                    {
                        adjacent.vaccinated--;
                    }
                    else
                    {
                        adjacent.infected = true;
                    }
                }
            }
        }

        // This guarantees a new infection when the board is clean. Otherwise, with
        // randomInfectionRate 0.1, it happens on about one turn in ten.
        if(infectedTiles.Count == 0 || Random.value < randomInfectionRate)
        {
            InfectRandomBuilding();
        }
    }


}
