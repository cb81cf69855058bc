using UnityEngine;

/// <summary>
/// Holds the effect prefabs that tiles instantiate for their state icons.
/// </summary>
public class EffectsBank : MonoBehaviour
{
    public static EffectsBank singleton;

    public Transform InfectedEffect;
    public Transform ScoutedEffect;
    
    public StorageIcon VaccinatedEffect;
    public StorageIcon VaccineCounterEffect;
    public StorageIcon TreatmentCounterEffect;

    // Start is called before the first frame update
    void Start()
    {
        singleton = this;
    }
}
