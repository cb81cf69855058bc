using UnityEngine;

public class HospitalTile : Tile
{
    public static HospitalTile singleton;
    // Start is called before the first frame update
    void Awake()
    {
        // The last hospital tile to wake becomes the singleton.
        singleton = this;
    }
}
