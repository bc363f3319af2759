using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Persistent singleton that owns every audio source; other scripts reach it through
/// SoundManager.instance.
/// </summary>
public class SoundManager : MonoBehaviour
{
    [SerializeField] AudioMixer masterMixer, engineSoundMixer;

    public AudioSource efxSource; //for to play sound fx exp button click
    public AudioSource musicSource; //play background music for main menu
    public AudioSource bgmusicSource; //to play music with changes fade in fade out effect
    public AudioSource efxShootSource;
    public AudioSource[] efxExplosionSource;
    public AudioSource efx2Source;
    public static SoundManager instance = null;
 
    /// <summary>
    /// Round-robin index into efxExplosionSource; it always wraps back to 0 at the array length.
    /// </summary>
    int efxExproIndexCounter = 0;

    public float lowPitchRange = .95f; //minimum pitch range in which sound is played
    public float highPitchRange = 1.05f; //maximum pitch range in which sound is played

    public AudioClip buttonClickClip;
    public AudioClip buttonActivateClip;
    public AudioClip buttonDeActivateClip;
    public AudioClip swipeClip;

    public AudioClip missionClip;

    

    public AudioClip cockpitClip;

  
    float time_counter;
    float v_counter;
  

    /// <summary>
    /// Until a fade or transition sets it, the idle branch of Update eases the bg volume from 0 to
    /// this over the first 5 s.
    /// </summary>
    float targetVolume = 0.001f;
    bool isTransition;
    int bgMusicTransition;
    AudioClip newClip;

    [SerializeField] AudioSource _effectsSource;
    static bool explosionEffect;

    private void Awake()
    {
      
        //Check if instance already exists
        if (instance == null)

            //if not, set instance to this
            instance = this;

        //If instance already exists and it's not this:
        else if (instance != this)

            //Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a SoundManager.
            Destroy(gameObject);

        //Sets this to not be destroyed when reloading scene
        DontDestroyOnLoad(gameObject);

    }
   
    /// <summary>
    /// value is scaled to decibels by -40 + 0.4 * value: 100 gives 0 dB, 50 gives -20 dB and 0
    /// gives -40 dB.
    /// </summary>
    public void SetMasterVolume(float value)
    { //-40 to 20
        int range = -40;
        float volume = range + ((-range / 5) * value / 20);
        masterMixer.SetFloat("MasterVolume", volume);
        // The engine mixer always sits 20 dB below the master, so 100 gives -20 dB there.
        engineSoundMixer.SetFloat("MasterVolume", volume - 20);
    }

    public void MuteAll()
    {
        efxSource.mute = true;
        musicSource.mute = true;
        bgmusicSource.mute = true;
        efxShootSource.mute = true;        
        efx2Source.mute = true;
        _effectsSource.mute = true;
        foreach(AudioSource source in efxExplosionSource)
        {
            source.mute = true;
        }
    }

    /// <summary>
    /// Stops every source that MuteAll mutes, and the looping effect, without muting them, so
    /// later sounds still play (called when the drone lands or the mission ends).
    /// </summary>
    public void StopAll()
    {
        efxSource.Stop();
        musicSource.Stop();
        bgmusicSource.Stop();
        efxShootSource.Stop();
        efx2Source.Stop();
        foreach(AudioSource source in efxExplosionSource)
        {
            source.Stop();
        }
        StopLoopingEffect();
    }

    //button click sound
    public void PlayButtonClick()
    {
        efxSource.clip = buttonClickClip;
        efxSource.Play();
    }

    //button activate sound
    public void PlayButtonActivate()
    {
        efxSource.clip = buttonActivateClip; 
        efxSource.Play();
        // Activate and deactivate also vibrate; a plain click and a swipe play sound only.
        HapticsManager.Instance.Vibrate(sharpness: 128, duration: 300, amplitude: 128);
    }

    //button De activate sound
    public void PlayButtonDeactivate()
    {
        efxSource.clip = buttonDeActivateClip; 
        efxSource.Play();
        
        HapticsManager.Instance.Vibrate(sharpness: 128, duration: 300, amplitude: 128);
    }

    //swipe sound
    public void PlaySwipe()
    {
        efxSource.clip = swipeClip ;
        efxSource.Play();
    }
    

    //play background  music
    public void PlayMusic(AudioClip clip)
    {  
        // A call made while music is playing is ignored, and the current clip is not replaced.
        if (!musicSource.isPlaying)
        {
            
            musicSource.clip = clip;
            musicSource.Play();
        }        
    }

    //stop background  music
    public void StopMusic()
    {
        if (musicSource.isPlaying)
        {
            
            musicSource.Stop();            
        }
    }

    //play weapon sound
    public void PlayShot(AudioClip clip)
    {
        efxShootSource.clip = clip;
        efxShootSource.Play();
       
    }

    //play explosion sound
    public void PlayExplosion(AudioClip clip, Vector3 position)
    {
        
        // Sources are reused in turn, so up to Length explosions overlap and the oldest is cut off
        // after that; the array must not be empty.
        efxExplosionSource[efxExproIndexCounter].transform.position =  position; 
        efxExplosionSource[efxExproIndexCounter].clip = clip;
        efxExplosionSource[efxExproIndexCounter].Play();

        efxExproIndexCounter++;

        if(efxExproIndexCounter >= efxExplosionSource.Length)
        {
            efxExproIndexCounter = 0;
        }
        
    }

    public void PlayEfxAt(AudioClip clip, Vector3 position)
    {
       
        efx2Source.transform.position = position;
        efx2Source.clip = clip;
        efx2Source.Play();

       

    }

    //play background  music
    public void PlayBgMusic()
    {
        if (!bgmusicSource.isPlaying)
        {
            bgmusicSource.Play();
        }
    }

    //stop background  music
    public void StopBgMusic()
    {
        bgmusicSource.Stop();
    }

    /// <summary>
    /// Update applies this fade only when no clip transition is running; calling it during one
    /// restarts that phase's timer and replaces its target.
    /// </summary>
    public void FadeBgMusic(float vol)
    {         
        v_counter = bgmusicSource.volume;
        time_counter = 0;
        targetVolume = vol;
    }

    public void PlayCockpitMusic(float vol)
    {
        
        BgMusicTransion(cockpitClip, vol);

    }

    public void PlayMissionMusic(float vol)
    {

        BgMusicTransion(missionClip, vol);

    }

    /// <summary>
    /// Two phases of 5 s each: fade out to silence, swap to the new clip, then fade in to vol,
    /// about 10 s in all.
    /// </summary>
    void BgMusicTransion(AudioClip clip, float vol)
    {

        v_counter = bgmusicSource.volume;
        time_counter = 0;
        bgMusicTransition = 0;
        targetVolume = vol;
        newClip = clip;
        isTransition = true;

    }

    void Update()
    {

        if (isTransition)
        {

            switch (bgMusicTransition)
            {
                case 0:
                    time_counter += Time.deltaTime;//Current Time
                    if (time_counter < 5)
                    {
                        // For example, starting at 0.8, after 2.5 s the volume is 0.4.
                        bgmusicSource.volume = Mathf.Lerp(v_counter, 0.0f, (time_counter / 5));
                    }
                    else
                    {
                        bgMusicTransition = 1;
                        // Zeroed so the fade-in always starts from silence with the new clip.
                        v_counter = 0;
                        time_counter = 0;
                        bgmusicSource.clip = newClip;
                        bgmusicSource.Play();
                    }
                    break;

                case 1: //music trasnsition
                    time_counter += Time.deltaTime;//Current Time
                    if (time_counter < 5)
                    {
                        bgmusicSource.volume = Mathf.Lerp(v_counter, targetVolume, (time_counter / 5));
                    }
                    else
                    {
                        bgMusicTransition = 2;
                        isTransition = false;
                    }
                    break;
              }

        }
        else
        {
            
            // After 5 s the counter keeps running but the volume is no longer written, so changes
            // made elsewhere stay in place.
            time_counter += Time.deltaTime;//Current Time

            if (time_counter < 5)
            {
                bgmusicSource.volume = Mathf.Lerp(v_counter, targetVolume, (time_counter / 5));
               
            }
        }
    }

    //play sound effect Single
    public void PlayEffect(AudioClip clip, bool canOverlap = true)
    {

        // Only this method checks GameManager.soundEnabled; the other Play methods ignore it.
        if (!GameManager.soundEnabled)
        {
            return;
        }

        if (!canOverlap)
        {
            // With canOverlap false, a clip that is still playing is left alone and the new one is
            // dropped.
            if (efxSource.isPlaying) return;
        }
        

        efxSource.clip = clip;
        efxSource.Play();
    }

    //play sound effect Random
    public void PlayRandomEffect(params AudioClip[] clips)
    {

        //Randomise index between 0 and array length
        int randomIndex = Random.Range(0, clips.Length);

        //Choose random pitch to play at.
        float randomPitch = Random.Range(lowPitchRange, highPitchRange);

        //Set the pitch of the audio source to the randomly chosen pitch.
        efxSource.pitch = randomPitch;

        //Set the chosen clip to the audio source.
        efxSource.clip = clips[randomIndex];

        //Play the clip.
        efxSource.Play();
    }

    public void PlayLoopingEffect(AudioClip effectAudio, float pitch = 1f, float volume = 1f)
    {
        _effectsSource.pitch = pitch;
        _effectsSource.volume = volume;
        // The flag is static and shared by all instances; pitch and volume update on every call,
        // but the clip starts only once until StopLoopingEffect.
        if (!explosionEffect)
        {
            explosionEffect = true;
            _effectsSource.loop = true;
            _effectsSource.clip = effectAudio;
            _effectsSource.Play();
        }
    }

    public void StopLoopingEffect()
    {
        _effectsSource.Stop();

        explosionEffect = false;
    }
}
