using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class MaterialVariation : MonoBehaviour
{
    public MeshRenderer[] mrs;
    public Material[] materials;
    // Start is called before the first frame update
    void Start()
    {
        // One random material shared by all listed renderers; sharedMaterial changes the asset for
        // every user of it.
        Material randomMaterial = materials[Random.Range(0, materials.Length)];
        foreach (var item in mrs)
        {
            item.sharedMaterial = randomMaterial;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
