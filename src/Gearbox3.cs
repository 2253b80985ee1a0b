/*
 * Selects the gear index read through GetRatio in FixedUpdate and keeps a clutch flag, which
 * neutral or forceClutch force on and which otherwise follows clutchInput. Manual mode sets gear
 * to selectedGear immediately. Automatic mode holds the last gearRatios entry when selectedGear is
 * 1, and otherwise rates every other entry on PowerCurve at transmissionRPM rescaled from the
 * current ratio, then steps one gear at a time once a timer passes plus or minus one. A set clutch
 * clears that timer on every step.
 */
using UnityEngine;

public class Gearbox3 : MonoBehaviour
{

    public bool automatic;
    public int gear;
    public int selectableGears;
    public int selectedGear;
    public bool clutch;
    public bool clutchInput;
    public bool neutral;
    public bool forceClutch;
    public float[] gearRatios;
    public float transmissionRatio;

    public AnimationCurve PowerCurve;
    public float upshiftAhead;
    
    public float shiftingSpeed;
    public float significanceThreshold;
    

    public float transmissionRPM;
    public float minRPM;
    public float maxRPM;

    public AudioSource upshiftSound;
    public AudioSource downshiftSound;

    private float shiftThershold;
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        // Computed before the mode branches, so clutch is updated in manual mode as well.
        if(neutral || forceClutch)
            clutch = true;
        else
            clutch = clutchInput;

        selectableGears = automatic == true ? 2 : gearRatios.Length;

        selectedGear %= selectableGears;
        selectedGear = selectedGear < 0 ? selectableGears - 1 : selectedGear;

        if(!automatic)
        {
            if(gear == selectedGear)
                return;
            
            if(gear == selectableGears - 1 || selectedGear == selectableGears - 1)
            {
                upshiftSound.Play(); // cool sound
                downshiftSound.Play(); // cool sound
                 
            }else
            {
                if(gear < selectedGear)
                {
                    upshiftSound.Play(); //lame sound
                }else if(gear > selectedGear)
                {
                    downshiftSound.Play(); //lame sound
                }
            }
            gear = selectedGear;
            return;
        }

        if(selectedGear == 1)
        {
            if(gear != gearRatios.Length-1)
            {
                upshiftSound.Play(); // cool sound
                downshiftSound.Play(); // cool sound
            }
            gear = gearRatios.Length-1;
            return;
        }
        // Leaving the last entry in automatic mode goes straight to gear 0 instead of through the
        // timer.
        if(selectedGear == 0 && gear == gearRatios.Length -1)
        {
            upshiftSound.Play(); // cool sound
                downshiftSound.Play(); // cool sound
                gear = 0;
            return;
        }

        float powerTemp = 0;
        int gearTemp = -1;
        for (int i = 0; i < gearRatios.Length;  i++)
        {
            if(i == gearRatios.Length -1) continue;
             
            // Example: transmissionRPM 3000 at current ratio 3 gives 1000 at the input, so
            // candidate ratio 2 is judged at 2000.
            float rpmTemp = transmissionRPM/GetRatio()  * GetRatio(i);
        

            if(rpmTemp > maxRPM - upshiftAhead) continue;
            
            float powerTempTemp = PowerCurve.Evaluate(rpmTemp);
            // A later gear takes over only if it beats the best by the threshold, e.g. above 110
            // when the best is 100 and the threshold is 0.1.
            if(powerTempTemp > powerTemp * (1+ significanceThreshold) )
            {
                powerTemp = powerTempTemp;
                gearTemp = i;
            }
        }

        // Stays in the current gear unless the best candidate beats it by significanceThreshold.
        if(powerTemp < PowerCurve.Evaluate(transmissionRPM/GetRatio() * GetRatio(gear)) * (1 + significanceThreshold))
            gearTemp = gear;

        if(gearTemp == -1)
            gearTemp = gearRatios.Length - 2;

        if(gearTemp > gear)
        {
            shiftThershold += Time.deltaTime * shiftingSpeed;
        }else if(gearTemp < gear)
        {
            shiftThershold -= Time.deltaTime * shiftingSpeed;
        }

        if(shiftThershold < -1 || shiftThershold > 1)
        {
            if(gear < gearTemp)
            {
                upshiftSound.Play();
                gear++;
            }else if(gear > gearTemp)
            {
                downshiftSound.Play();
                gear--;
            }
            shiftThershold = 0;
        }

        if(clutch)
        {
            // Runs after the shift check, so with the clutch set the timer never carries over
            // between steps, and a shift needs a single step's increment to pass 1 on its own.
            shiftThershold = 0;            
        }

        if(gear == gearRatios.Length-1)
        {
            upshiftSound.Play(); // cool sound
            downshiftSound.Play(); // cool sound
            gear = gearTemp;
            shiftThershold = 0;
        }
    }


    public float GetRatio()
    {
        // Normalises gear in place: a negative gear becomes the last index, then modulo wraps
        // values past the end, e.g. 7 with 5 ratios becomes 2.
        gear = gear < 0 ? gearRatios.Length - 1 : gear;
        gear %= gearRatios.Length;

        return gearRatios[gear] * transmissionRatio;
    }

    public float GetRatio(int gearT)
    {
        gear = gear < 0 ? gearRatios.Length - 1 : gear;
        gear %= gearRatios.Length;

        return gearRatios[gearT] * transmissionRatio;
    }
}
