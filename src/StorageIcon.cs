using System.Collections.Generic;
using UnityEngine;

public class StorageIcon : MonoBehaviour
{
    public int value;
    public List<GameObject> icons;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        for(int i = 0; i < icons.Count; i++) 
        {
            // Shows the first value icons; a value above the icon count just shows them all.
            icons[i].SetActive(i < value);
        }
    }
}
