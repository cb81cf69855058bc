/*
 * Hands out a new instance of a randomly chosen detail prefab. Detail objects call it from their
 * Start, so the singleton is set in Awake.
 */
using UnityEngine;

public class DetailManager : MonoBehaviour
{
    public static DetailManager singleton;

    public Transform[] detailObjects;

    private void Awake()
    {
        singleton = this;
    }

    public Transform GetRandomDetail()
    {
        return Instantiate(detailObjects[Random.Range(0, detailObjects.Length)]);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
