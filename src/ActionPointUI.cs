/*
 * Shows the ambulance's remaining action points each frame as a number and as a fill bar, copies
 * its vaccine, treatment and cure counts into the storage icons, and shows the turn count. It
 * reads Ambulance.singleton and GameManager.singleton every frame, so both must be set before this
 * runs.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ActionPointUI : MonoBehaviour
{
    public TextMeshProUGUI textbox;
    public Image image;
    public Gradient fillGradient;
    public StorageIcon vaccineStorage;
    public StorageIcon treatmentStorage;
    public StorageIcon cureStorage;
    public TextMeshProUGUI turnCounter;

    float currentValue;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        int remainingPoints = Ambulance.singleton.maxActionCost - Ambulance.singleton.currentActionCost;
        // The fraction of points left. For example, with a maximum of 10 and 4 used, remaining is
        // 6 and value is 0.6.
        float value = (float)remainingPoints / Ambulance.singleton.maxActionCost;
        textbox.text = remainingPoints.ToString();
        // The bar eases toward the target by moving Time.deltaTime*10 of the gap each frame, which
        // is about a sixth of it per frame at 60 fps.
        currentValue = Mathf.Lerp(currentValue, value, Time.deltaTime*10);
        image.fillAmount = currentValue;
        // The colour uses the target value rather than the eased one, so it changes at once while
        // the fill catches up.
        image.color = fillGradient.Evaluate(value);

        if (vaccineStorage)
        {
            vaccineStorage.value = Ambulance.singleton.Vaccinations;
        }
        if (treatmentStorage)
        {
            treatmentStorage.value = Ambulance.singleton.Treatments;
        }
        if (cureStorage)
        {
            // The cure is a single flag, so it shows as zero or one icon.
            cureStorage.value = Ambulance.singleton.HasCure ? 1 : 0;
        }
        
        if (turnCounter)
        {
            turnCounter.text = GameManager.singleton.turnCounter.ToString();
        }

    }
}
