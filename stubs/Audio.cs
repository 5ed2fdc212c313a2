// Stand-in for Unity's AudioClip and AudioSource: no sound, only timing. A clip has a length in
// seconds; a source plays it for that long in Time.time, and a pause keeps its place.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples, channels, frequency;

		/// <summary>Length in seconds: samples / frequency.</summary>
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		/// <summary>A blank clip of lengthSamples samples at frequency samples a second.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		// Playing state, not copied by Instantiate: seconds played before the last (re)start, and its Time.time.
		[System.NonSerialized] bool playing, paused;
		[System.NonSerialized] float playedBefore, resumedAt;

		float position { get { return playedBefore + (Time.time - resumedAt); } }

		/// <summary>True from Play until the clip's length has passed; false while paused.</summary>
		public bool isPlaying { get { return playing && clip != null && position < clip.length; } }

		/// <summary>Plays the clip from the start, or after Pause goes on from where it stopped.</summary>
		public void Play()
		{
			if (!paused) playedBefore = 0f;
			resumedAt = Time.time;
			paused = false;
			playing = true;
		}

		public void Pause()
		{
			if (!isPlaying) return;
			playedBefore = position;
			paused = true;
			playing = false;
		}
	}
}
