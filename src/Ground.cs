using UnityEngine;

public class Ground : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Stretches to the board's cell count on x and z, assuming a unit-sized mesh.
        transform.localScale = new Vector3(Board.singleton.xSize, 1, Board.singleton.ySize);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
