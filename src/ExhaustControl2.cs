/*
 * Each frame maps the engine's on and nitro flags onto two particle groups: with the engine off
 * both groups stop, while it runs the normal exhaust plays, and the nitro exhaust joins it only
 * while nitro is enabled.
 */
using UnityEngine;

public class ExhaustControl2 : MonoBehaviour
{
    public ParticleSystem[] normalExhaust;
    public ParticleSystem[] nitroExhaust;
    public EngineSimulation2 engine;
    // Update is called once per frame
    void Update()
    {
        if(!engine.engineOn)
        {
            Normal(false);
            Nitro(false);
        }
        else if(engine.nitroEnabled)
        {
            Normal(true);
            Nitro(true);
        }else
        {
            Normal(true);
            Nitro(false);
        }
    }

    void Normal(bool state)
    {
        for (int i = 0; i < normalExhaust.Length; i++)
        {
            if(state)
            {
                // Play is called only when the effect is idle, so a running effect is not
                // restarted every frame.
                if(!normalExhaust[i].isPlaying)
                    normalExhaust[i].Play();
            }else
            {
                normalExhaust[i].Stop();
            }
        }
    }

    void Nitro(bool state)
    {
        for (int i = 0; i < nitroExhaust.Length; i++)
        {
            if(state)
            {
                if(!nitroExhaust[i].isPlaying)
                    nitroExhaust[i].Play();
            }else
            {
                nitroExhaust[i].Stop();
            }
        }
    }
}
