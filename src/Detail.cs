using UnityEngine;

/// <summary>
/// With the given chance, attaches one random decoration at this object's origin with a random spin
/// about the up axis.
/// </summary>
public class Detail : MonoBehaviour
{

    Transform child;
    public float chance = 0.9f;
    // Start is called before the first frame update
    void Start()
    {
        if (Random.value < chance)
        {
            child = DetailManager.singleton.GetRandomDetail();
            child.parent = transform;
            child.localPosition = Vector3.zero;
            child.rotation = Quaternion.identity;
            child.Rotate(Vector3.up, Random.value * 360);
            child.localScale = Vector3.one;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
