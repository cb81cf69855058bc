/*
 * Holds one board cell's state: whether it is infected, scouted and vaccinated, plus timers that
 * stock vaccines, treatments and a cure. GameManager calls TurnOver once per enemy turn to advance
 * the timers and add score for healthy tiles. The ambulance calls OnVisit to take the stock, and
 * VirusManager reads and changes the infection fields. Update creates effect objects from
 * EffectsBank when first needed and shows or hides them to match the state.
 */
using UnityEngine;

public class Tile : MonoBehaviour
{
    [Header("Build-time Variables")]
    public int xPosition;
    public int yPosition;

    public int score;

    [Header("Resource Generation")]
    public int VaccineGeneration = 0;
    /// <summary>
    /// Each counter holds the turns left until the next unit, and each storage field holds the
    /// units waiting to be collected.
    /// </summary>
    int VaccineCounter = 0;
    int VaccineStorage = 0;


    public int TreatmentGeneration = 0;
    int TreatmentCounter = 0;
    int TreatmentStorage = 0;

    public int CureGeneration = 0;
    int CureCounter = 0;
    int CureStorage = 0;

    //Display
    public Transform infectedVisual;
    public Transform scoutedVisual;
    public StorageIcon vaccinatedVisual;
    public StorageIcon vaccineCounterVisual;
    public StorageIcon treatmentCounterVisual;

    [Header("Run-time Variables")]
    public bool infected = false; // actual metric of if tile is infected.
    public bool scouted = false; // actual metric of if tile is scouted.
    /// <summary>
    /// This is the number of infection hits the tile can still absorb. VirusManager uses up one per
    /// hit.
    /// </summary>
    public int vaccinated = 0; // actual metric of if tile is vaccinated.

    /// <summary>
    /// A neighbour is infected with chance spreadRate times the neighbour's infectRate. callRate is
    /// the chance per turn that an unscouted infected tile becomes scouted.
    /// </summary>
    public float spreadRate = 0.5f;
    public float infectRate = 1.0f;
    public float callRate = 0.1f;


    public int MaxVaccineStorage = 3;
    public int maxTreatmentStorage = 3;

    public void OnVisit()
    {
        Ambulance.singleton.Vaccinations += VaccineStorage;
        VaccineStorage = 0;

        // HasCure is overwritten rather than combined, so visiting a tile with no cure stock sets
        // it to false.
        Ambulance.singleton.HasCure = CureStorage > 0;
        CureStorage = 0;

        Ambulance.singleton.Treatments += TreatmentStorage;
        TreatmentStorage = 0;
    }
    /// <summary>
    /// For example, with VaccineGeneration 2 the counter starts at 2. The first turn brings it to 1
    /// and adds nothing. The second brings it to 0, adds one vaccine up to MaxVaccineStorage, and
    /// resets it to 2. Cure storage has no cap.
    /// </summary>
    public void TurnOver()
    {
        VaccineCounter--;
        TreatmentCounter--;
        CureCounter--;

        
        if(VaccineGeneration > 0 && VaccineCounter <= 0)
        {
            VaccineStorage += 1;
            VaccineStorage = Mathf.Min(VaccineStorage, MaxVaccineStorage);
            VaccineCounter = VaccineGeneration;
        }
        if (TreatmentGeneration > 0 && TreatmentCounter <= 0)
        {
            TreatmentStorage += 1;
            TreatmentStorage = Mathf.Min(TreatmentStorage, maxTreatmentStorage);
            TreatmentCounter = TreatmentGeneration;
        }
        if (CureGeneration > 0 && CureCounter <= 0)
        {
            CureStorage += 1;
            CureCounter = CureGeneration;
        }

        // Every uninfected tile adds its score once per turn.
        if (!infected)
        {
            GameManager.singleton.score += score;
        }
    }

    public void ShowStorage()
    {

    }

    /// <summary>
    /// Each visual is created once, the first time it is missing, and parented to this tile.
    /// </summary>
    public void ShowState()
    {
        if (!infectedVisual)
        {
            infectedVisual = Instantiate(EffectsBank.singleton.InfectedEffect);
            infectedVisual.transform.parent = transform;
            infectedVisual.transform.position = transform.position;
        }
        if (!scoutedVisual)
        {
            scoutedVisual = Instantiate(EffectsBank.singleton.ScoutedEffect);
            scoutedVisual.transform.parent = transform;
            scoutedVisual.transform.position = transform.position;
        }

        if (!vaccinatedVisual)
        {
            vaccinatedVisual = Instantiate(EffectsBank.singleton.VaccinatedEffect);
            vaccinatedVisual.transform.parent = transform;
            vaccinatedVisual.transform.position = transform.position;
        }
        // The vaccination marker hides while the tile is infected.
        vaccinatedVisual.gameObject.SetActive(vaccinated > 0 && !infected);
        vaccinatedVisual.value = vaccinated;

        // An infected tile shows its marker only once scouted. The scouted marker gives way to
        // both the infected and the vaccinated markers.
        scoutedVisual.gameObject.SetActive(scouted && !infected && vaccinated <= 0);
        infectedVisual.gameObject.SetActive(infected && scouted);

        // Counter visuals exist only on tiles that produce that resource.
        if (VaccineGeneration > 0 && !vaccineCounterVisual)
        {
            vaccineCounterVisual = Instantiate(EffectsBank.singleton.VaccineCounterEffect);
            vaccineCounterVisual.transform.parent = transform;
            vaccineCounterVisual.transform.position = transform.position;
        }

        if (vaccineCounterVisual)
        {
            vaccineCounterVisual.gameObject.SetActive(VaccineStorage > 0);
            vaccineCounterVisual.value = VaccineStorage;
        }

        if (TreatmentGeneration > 0 && !treatmentCounterVisual)
        {
            treatmentCounterVisual = Instantiate(EffectsBank.singleton.TreatmentCounterEffect);
            treatmentCounterVisual.transform.parent = transform;
            treatmentCounterVisual.transform.position = transform.position;
        }

        if (treatmentCounterVisual)
        {
            treatmentCounterVisual.gameObject.SetActive(TreatmentStorage > 0);
            treatmentCounterVisual.value = TreatmentStorage;
        }
    }

    private void Update()
    {
        ShowState();
        ShowStorage();
    }

    void Start()
    {
        // Timers start full, so the first unit arrives after that many turns.
        TreatmentCounter = TreatmentGeneration;
        VaccineCounter = VaccineGeneration;
        CureCounter = CureGeneration;
    }

    

}
