/*
 * Plays a three-part nitro sound from playAudio: when it turns on the start clip plays once, after
 * start ends the sustain clip is restarted whenever it stops, and when it turns off start and
 * sustain stop and the end clip plays.
 */
using UnityEngine;

public class NitroSound : MonoBehaviour
{
    public AudioSource start;
    public AudioSource sustain;
    public AudioSource end;
    public bool playAudio;
    private bool playing;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(!playing && playAudio)
        {
            start.Play();
            playing = true;
        }
        else if(playing && playAudio && start.isPlaying)
        {
            
        }
        else if(playing && !playAudio)
        {
            playing = false;
            start.Stop();
            sustain.Stop();
            end.Play();
        }
        else if(playAudio)
        {
            if(!sustain.isPlaying)
                sustain.Play();
        }
    }
}
