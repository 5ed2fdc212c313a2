/*
 * Plays the clips in musicPieces one after another, looping back to the first after the last. Play
 * starts from a random point in the list. Update starts the next clip whenever music is on and the
 * AudioSource is idle. ToggleMusic pauses or resumes, and the musicOn flag stops Update from
 * restarting a paused track.
 */
using UnityEngine;

public class MusicControl : MonoBehaviour
{
    public AudioClip[] musicPieces;
    private int songNumber;
    private AudioSource audioSource;
    private bool musicOn = true;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        // PlayNextSong increments before playing, so the first clip heard is the one after this
        // random index.
        songNumber = Random.Range(0, musicPieces.Length);
    }

    // Update is called once per frame
    void Update()
    {
        // This is true both at startup and when a clip finishes, so the same check starts play and
        // advances the playlist.
        if (musicOn && !audioSource.isPlaying)
        {
            PlayNextSong();
        }
    }

    public void ToggleMusic()
    {
        if (musicOn)
        {
            audioSource.Pause();
        }
        else
        {
            audioSource.Play();
        }
        musicOn = !musicOn;
    }

    public void PlayNextSong()
    {
        songNumber++;
        // Wraps to the first clip. With 3 clips, index 2 becomes 3, which resets to 0.
        if (songNumber == musicPieces.Length) { songNumber = 0; }
        audioSource.clip = musicPieces[songNumber];
        audioSource.Play();
        musicOn = true;
    }
}
