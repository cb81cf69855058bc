using UnityEngine;

public class Spinner : MonoBehaviour
{
    public float spinSpeed = 0;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // spinSpeed is degrees per second about the y axis.
        transform.Rotate(0, spinSpeed * Time.deltaTime, 0);
    }
}
