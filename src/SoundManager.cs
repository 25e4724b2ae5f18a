/*
 * Plays music, sound effects and crowd ambience through three AudioSources, with volumes stored in
 * PlayerPrefs under music_volume and fx_volume. Music either plays one clip or picks random clips
 * from a playlist, and Update starts a new random pick whenever a playlist track ends. Effects are
 * one-shots chosen at random from the clip array that matches a delivery Result. Ambient sound is
 * a one-shot that is repeated from the DEFAULT or HAPPY array while it is enabled.
 */
using UnityEngine;

public enum AmbientState {
    DEFAULT, HAPPY
}

public class SoundManager : MonoBehaviour {
    public static SoundManager Instance;
    public AudioSource MusicSource;
    public AudioSource EffectsSource;
    public AudioSource AmbientSource;
    public AudioClip[] MusicClips;
    /// <summary>
    /// The current playlist, or null when a single clip was requested. Update only advances the
    /// music while this is set.
    /// </summary>
    public AudioClip[] MusicClipsPlaying;
    public AudioClip[] ResultNoBall1;
    public AudioClip[] ResultNoBall2;
    public AudioClip[] ResultWide1;
    public AudioClip[] ResultWide2;
    public AudioClip[] ResultBye1;
    public AudioClip[] ResultBye2;
    public AudioClip[] ResultLegBye1;
    public AudioClip[] ResultLegBye2;
    public AudioClip[] ResultOutBatterBowled;
    public AudioClip[] ResultOutBatterCaught;
    public AudioClip[] ResultOutBatterStumped;
    public AudioClip[] ResultOutBatterLBW;
    public AudioClip[] ResultOutBatterCaughtAndBowled;
    public AudioClip[] ResultRuns0;
    public AudioClip[] ResultRuns1;
    public AudioClip[] ResultRuns1MissedCatch;
    public AudioClip[] ResultRuns1NonStrikerRunOut;
    public AudioClip[] ResultRuns1BatterRunOut;
    public AudioClip[] ResultRuns2;
    public AudioClip[] ResultRuns2MissedCatch;
    public AudioClip[] ResultRuns3;
    public AudioClip[] ResultRuns4;
    public AudioClip[] ResultRuns6;
    public AudioClip[] PowerupButton;
    public AudioClip[] Powerup;
    public AudioClip[] AmbientDefault;
    public AudioClip[] AmbientHappy;
    public AudioClip[] Bowling;

    public AudioClip ButtonDefault;

    /// <summary>
    /// Selects which ambient array Update draws from. A change takes effect when the current
    /// ambient clip ends.
    /// </summary>
    private AmbientState ambientState;
    private bool ambientOn;

    /// <summary>
    /// Loads saved volumes, defaulting to 0.5; effects and ambient share the fx_volume setting.
    /// </summary>
    private void Awake() {
        MusicSource.volume=PlayerPrefs.GetFloat("music_volume", 0.5f);
        AmbientSource.volume=EffectsSource.volume=PlayerPrefs.GetFloat("fx_volume", 0.5f);
        Instance=this;
    }

    public void Initialize() {
    }

    public bool FXIsPlaying() {
        return EffectsSource.isPlaying;
    }

    public bool MusicIsPlaying() {
        return MusicSource.isPlaying;
    }

    /// <summary>
    /// Sets the effect and ambient volumes together and saves them under the one key that Awake
    /// reads for both.
    /// </summary>
    public void FXSetVolume(float volume) {
        EffectsSource.volume=volume;
        AmbientSource.volume=volume;
        PlayerPrefs.SetFloat("fx_volume", volume);
    }

    public void MusicSetVolume(float volume) {
        MusicSource.volume=volume;
        PlayerPrefs.SetFloat("music_volume", volume);
    }

    public float FXGetVolume() {
        return EffectsSource.volume;
    }

    public float MusicGetVolume() {
        return MusicSource.volume;
    }

    public void FXPlay(AudioClip clip) {
        // PlayOneShot lets effects overlap instead of cutting off the previous one.
        EffectsSource.PlayOneShot(clip);
    }
    
    public void AmbientPlay(AudioClip clip) {
        AmbientSource.PlayOneShot(clip);
    }

    // Used for title music
    public void MusicPlay(AudioClip clip) {
        Debug.Log("MusicPlay("+clip.name+")");
        MusicPlayClip(clip, false);
        MusicClipsPlaying=null;
    }

    /// <summary>
    /// Setting MusicClipsPlaying to null afterwards keeps Update from replacing this clip with a
    /// playlist pick when it ends.
    /// </summary>
    public void MusicPlay(AudioClip clip, bool loop) {
        Debug.Log("MusicPlay("+clip.name+","+loop+")");
        MusicPlayClip(clip, loop);
        MusicClipsPlaying=null;
    }

    /// <summary>
    /// Does nothing when a clip with the same name is already loaded, so repeated calls do not
    /// restart the track, and the loop flag is left as it was. Clips are compared by name, so two
    /// different clips with the same name count as one.
    /// </summary>
    private void MusicPlayClip(AudioClip clip, bool loop) {
        if (MusicSource.clip==null) {
            MusicSource.loop=loop;
            MusicSource.clip=clip;
            MusicSource.Play();
        } else if (MusicSource.clip.name!=clip.name) {
            MusicStop();
            MusicSource.loop=loop;
            MusicSource.clip=clip;
            MusicSource.Play();
        }
    }

    // Used for normal music playing
    public void MusicPlay() {
        MusicPlay(MusicClips);
    }

    // Used for normal music playing
    public void MusicPlay(AudioClip[] clips) {
        // With int arguments Random.Range excludes the upper bound, so 3 clips give an index of 0,
        // 1 or 2.
        int i=Random.Range(0, clips.Length);
        Debug.Log("MusicPlay("+i+"/"+clips.Length+")");
        MusicPlayClip(clips[i], false);
        // Stored so Update can pick the next track from the same list when this one ends.
        MusicClipsPlaying=clips;
    }

    public void MusicStop() {
        // Clearing the clip and loop flag returns MusicSource to the state that MusicPlayClip
        // treats as empty.
        MusicSource.Stop();
        MusicSource.clip=null;
        MusicSource.loop=false;
    }

    /// <summary>
    /// Does nothing for an empty array; otherwise plays one element chosen at random.
    /// </summary>
    public void FXPlayRandom(AudioClip[] clips) {
        int len=clips.Length;
        Debug.Log("FXPlayRandom("+clips+") - "+len);
        if (len>0) FXPlay(clips[Random.Range(0, len)]);
    }

    public void ButtonClick() {
        FXPlay(ButtonDefault);
    }

    public void AmbientPlayRandom(AudioClip[] clips) {
        AmbientPlay(clips[Random.Range(0, clips.Length)]);
    }

    /// <summary>
    /// Maps each delivery Result to its clip array. A Result without a case here plays no sound.
    /// </summary>
    public void FXPlayResultWheel(Result result) {
        Debug.Log("FXPlayResultWheel("+result+")");
        switch (result) {
            case Result.NOBALL_1:
                FXPlayRandom(ResultNoBall1);
                break;

            case Result.NOBALL_2:
                FXPlayRandom(ResultNoBall2);
                break;
            
            case Result.BYE_1:
                FXPlayRandom(ResultBye1);
                break;
            
            case Result.BYE_2:
                FXPlayRandom(ResultBye2);
                break;
            
            case Result.LEGBYE_1:
                FXPlayRandom(ResultLegBye1);
                break;
            
            case Result.LEGBYE_2:
                FXPlayRandom(ResultLegBye2);
                break;
            
            case Result.WIDE_1:
                FXPlayRandom(ResultWide1);
                break;
            
            case Result.WIDE_2:
                FXPlayRandom(ResultWide2);
                break;
        
            case Result.OUT_BATTER_B:
                FXPlayRandom(ResultOutBatterBowled);
                break;

            case Result.OUT_BATTER_C:
                FXPlayRandom(ResultOutBatterCaught);
                break;

            case Result.OUT_BATTER_ST:
                FXPlayRandom(ResultOutBatterStumped);
                break;

            case Result.OUT_BATTER_LBW:
                FXPlayRandom(ResultOutBatterLBW);
                break;

            case Result.OUT_BATTER_C_B:
                FXPlayRandom(ResultOutBatterCaughtAndBowled);
                break;

            case Result.RUNS_0:
                FXPlayRandom(ResultRuns0);
                break;

            case Result.RUNS_1:
                FXPlayRandom(ResultRuns1);
                break;

            case Result.RUNS_1_MISSED_CATCH:
                FXPlayRandom(ResultRuns1MissedCatch);
                break;

            case Result.RUNS_1_OUT_NON_STRIKER_RO:
                FXPlayRandom(ResultRuns1NonStrikerRunOut);
                break;

            case Result.RUNS_1_OUT_BATTER_RO:
                FXPlayRandom(ResultRuns1BatterRunOut);
                break;

            case Result.RUNS_2:
                FXPlayRandom(ResultRuns2);
                break;

            case Result.RUNS_2_MISSED_CATCH:
                FXPlayRandom(ResultRuns2MissedCatch);
                break;

            case Result.RUNS_3:
                FXPlayRandom(ResultRuns3);
                break;

            case Result.RUNS_4:
                FXPlayRandom(ResultRuns4);
                break;

            case Result.RUNS_6:
                FXPlayRandom(ResultRuns6);
                break;
        }
    }

    public void AmbientSetState(AmbientState state) {
        ambientState=state;
    }

    public void AmbientEnable(bool on) {
        // Turning ambience off does not stop a clip already playing; Update just starts no new
        // one.
        ambientOn=on;
    }

    /// <summary>
    /// Polled each frame. When a playlist track has finished, a new random pick is made from the
    /// same list, which may repeat the track. While ambience is on, a finished ambient clip is
    /// replaced from the current state's array.
    /// </summary>
    public void Update() {
        // Loop to next in play-list, otherwise loops same track
        if (MusicClipsPlaying!=null) {
            if (!MusicSource.isPlaying) {
                // Stopping first clears the clip, so a pick of the same track starts it again.
                if (MusicClipsPlaying.Length>0) {
                    MusicStop();
                    MusicPlay(MusicClipsPlaying);
                }
            }
        }

        // Example: with ambientOn true and state HAPPY, each time the ambient clip ends, a random
        // AmbientHappy clip starts on the next frame.
        if (ambientOn) {
            if (!AmbientSource.isPlaying) {
                switch (ambientState) {
                    case AmbientState.DEFAULT:
                        AmbientPlayRandom(AmbientDefault);
                        break;

                    case AmbientState.HAPPY:
                        AmbientPlayRandom(AmbientHappy);
                        break;
                }
            }
        }
    }
}
