using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

// This class uses an audio pool to play 3d and 2d sounds
public class MixerGroupInfo
{
	// the MixerGroup name, has to be there
	public string Name = string.Empty;

	// a reference to the AudioMixerGroup
	public AudioMixerGroup Group = null;

	// a reference to a volume fading coroutine
	public IEnumerator TrackFader = null;
}

/// <summary>
/// One reusable AudioSource. ID changes on every reuse, so a stopper started for an earlier sound
/// can be matched against the current one.
/// </summary>
public class AudioPoolItem
{
	// the AudioSource's GameObject
	public GameObject GameObject = null;

	// the GameObject's Transform
	public Transform Transform = null;

	// the AudioSource
	public AudioSource AudioSource = null;

	// the unimportance value of this sound, higher = less important
	public float Unimportance = float.MaxValue;

	// if this pool item is playing
	public bool Playing = false;

	// a reference to a stopper coroutine
	public IEnumerator Coroutine = null;

	// the id of this AudioPoolItem
	public ulong ID = 0;
}

/// <summary>
/// Keeps a fixed pool of _maxSounds AudioSources and plays 2D or 3D sounds through them. Each play
/// returns an id, and 0 always means nothing was played.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public Transform MenuAudioPool; // 01 Managers -> AudioManager -> MenuAudioPool
	public Transform InGameAudioPool; // 02 GameObjects -> AudioPool

	[SerializeField] private AudioMixer _mixer = null; // the main game AudioMixer
	[SerializeField] private int _maxSounds = 32; // the amount of pool items to spawn
	Dictionary<string, MixerGroupInfo> _groups = new Dictionary<string, MixerGroupInfo>(); // all mixer groups with information
	List<AudioPoolItem> _pool = new List<AudioPoolItem>(); // all pool items
	Dictionary<ulong, AudioPoolItem> _activePool = new Dictionary<ulong, AudioPoolItem>(); // all active pool items, indexed by their id
	ulong _idGiver = 0; // the incremental id giver
	Transform _listenerPos = null; // the AudioListener's position

	// responsible for instancing
	private static AudioManager _instance = null;
	public static AudioManager Get
	{
		get
		{
			// The lookup runs only until an AudioManager is found. It returns null while none
			// exists.
			if (_instance == null) _instance = (AudioManager)FindObjectOfType(typeof(AudioManager));
			return _instance;
		}
	}

	// initialize the mixer groups and the pool
	private void Awake()
	{
		// With no mixer, no groups and no pool items exist. Every play call then fails its group
		// check and returns 0.
		if (!_mixer)
			return;

		// load and initialize all AudioMixerGroups and their associated volume fade Coroutines
		AudioMixerGroup[] mGroups = _mixer.FindMatchingGroups(string.Empty);
		foreach (AudioMixerGroup mGroup in mGroups)
		{
			MixerGroupInfo group = new MixerGroupInfo();
			group.Name = mGroup.name;
			group.Group = mGroup;
			group.TrackFader = null;
			_groups[mGroup.name] = group;
		}

		// initialize pool
		for (int i = 0; i < _maxSounds; i++)
		{
			// create a new GameObject and AudioSource and initialize their values
			GameObject soundObject = new GameObject("Pool Item");
			AudioSource source = soundObject.AddComponent<AudioSource>();
			// Items start under MenuAudioPool. ConfigurePoolObject reparents them by game state
			// when they are played.
			soundObject.transform.parent = MenuAudioPool;

			AudioPoolItem poolItem = new AudioPoolItem();
			poolItem.GameObject = soundObject;
			poolItem.AudioSource = source;
			poolItem.Transform = soundObject.transform;
			poolItem.Playing = false;

			soundObject.SetActive(false);

			// add to pool
			_pool.Add(poolItem);
		}
	}

	void OnEnable()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDisable()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	/// <summary>
	/// The listener transform is refreshed on every scene load. Unimportance is measured from it,
	/// so play calls need a listener to have been found.
	/// </summary>
	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		// find audio listener script
		AudioListener listener = GameObject.FindObjectOfType<AudioListener>();

		if (listener)
			_listenerPos = listener.transform;

		//if game scene, load gameplay audio pool set up
		if (GameManager.Get.gameState == GameManager.GameState.InGame)
		{
			FindGameAudioPoolParent();
		}
		
	}

	public void FindGameAudioPoolParent()
	{
		if (GameManager.Get.gameState == GameManager.GameState.InGame)
		{
			// Requires an active object named InGameAudioPool whenever the state is InGame.
			InGameAudioPool = GameObject.Find("InGameAudioPool").transform;
		}
	}

	// get the volume of a specified track
	public float GetTrackVolume(string mixerGroupName)
	{

		// try to find target mixergroup
		MixerGroupInfo group = null;
		if (_groups.TryGetValue(mixerGroupName, out group))
		{
			// get and return the volume of target MixerGroup
			float vol = 0f;
			// The group name is used as the exposed parameter name. Each group therefore needs an
			// exposed volume parameter with the same name, and the value is in decibels.
			_mixer.GetFloat(mixerGroupName, out vol);

			return vol;
		}

		// float.MinValue marks an unknown group and is distinct from any real level.
		return float.MinValue;
	}

	public AudioMixerGroup GetMixerGroupFromMixerGroupName(string mixerGroupName)
    {
		MixerGroupInfo group = null;
		if (_groups.TryGetValue(mixerGroupName, out group))
		{
			return group.Group;
		}

		return null;
	}

	// set the volume of a specified track
	public void SetTrackVolume(string mixerGroupName, float volume, float fadeTime = 0f)
	{
		if (!_mixer)
			return;

		// try to find target mixergroup
		MixerGroupInfo group = null;
		// A new call stops any fade already running on the group, so two fades never drive the
		// same parameter. A fadeTime of zero or less sets the value at once.
		if (_groups.TryGetValue(mixerGroupName, out group))
		{
			// stop possible volume fading Coroutine
			if (group.TrackFader != null)
				StopCoroutine(group.TrackFader);

			// no fading time specified to just abruptly set the volume
			if (fadeTime <= 0f)
				_mixer.SetFloat(mixerGroupName, volume);

			// fade to the target volume
			else
			{
				// The coroutine is stored so that a later call can stop it.
				group.TrackFader = SetTrackVolumeInternal(mixerGroupName, volume, fadeTime);
				StartCoroutine(group.TrackFader);
			}
		}
	}

	protected IEnumerator SetTrackVolumeInternal(string mixerGroupName, float volume, float fadeTime)
	{
		float startVolume = 0f;
		float timer = 0f;

		// get current volume
		_mixer.GetFloat(mixerGroupName, out startVolume);

		// Interpolates in decibels. Going from -20 to 0 over 2 s gives -10 after 1 s.
		while (timer < fadeTime)
		{
			timer += Time.unscaledDeltaTime; // use unscaled delta time so the fade ignores time scale and pausing
			_mixer.SetFloat(mixerGroupName, Mathf.Lerp(startVolume, volume, timer / fadeTime));

			yield return null;
		}

		_mixer.SetFloat(mixerGroupName, volume);
	}

	/// <summary>
	/// Returns 0 for an out-of-range index. mixerGroupName must be a key in _groups, because the
	/// indexer below throws otherwise.
	/// </summary>
	protected ulong ConfigurePoolObject(int poolIndex, string mixerGroupName, AudioClip clip, Vector3 position, float volume, float pitch, float spatialBlend, float unimportance)
	{
		if (poolIndex < 0 || poolIndex >= _pool.Count)
			return 0;

		// get pool item
		AudioPoolItem poolItem = _pool[poolIndex];

		// generate a new id
		++_idGiver;

		// setup pool item
		AudioSource source = poolItem.AudioSource;

		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.spatialBlend = spatialBlend;
		source.dopplerLevel = 0f; // explicitly turning off the Doppler effect

		// assign the target mixer group to the audio source
		source.outputAudioMixerGroup = _groups[mixerGroupName].Group;

		// if we are in the Menu, set the target transform parent MenuAudioPool
		if (GameManager.Get.gameState == GameManager.GameState.MainMenu || GameManager.Get.gameState == GameManager.GameState.PauseMenu)
        {
			poolItem.GameObject.transform.parent = MenuAudioPool;
		}//if we are in the game, parent to the InGameAudioPool
		else if(GameManager.Get.gameState == GameManager.GameState.InGame)
        {
			poolItem.GameObject.transform.parent = InGameAudioPool;
        }

		// set generator target position
		source.transform.position = position;

		// further pool item setup
		poolItem.Playing = true;
		poolItem.Unimportance = unimportance;
		// forget the replaced sound's id, so its stopper leaves the new sound playing
		_activePool.Remove(poolItem.ID);
		poolItem.ID = _idGiver;

		// playback
		poolItem.GameObject.SetActive(true);
		source.Play();

		// start Coroutine in which the sound will be deactivated after its done playing
		poolItem.Coroutine = StopSoundDelayed(_idGiver, source.clip.length);
		StartCoroutine(poolItem.Coroutine);

		// index item in the active pool dictionary
		_activePool[_idGiver] = poolItem;

		return _idGiver;
	}

	protected IEnumerator StopSoundDelayed(ulong id, float duration)
	{
		yield return new WaitForSeconds(duration);

		// only deactivate if the item hasn't been reactivated with a different sound
		AudioPoolItem activeSound;
		if (_activePool.TryGetValue(id, out activeSound))
		{
			activeSound.AudioSource.Stop();
			activeSound.AudioSource.clip = null;
			activeSound.GameObject.SetActive(false);

			// remove from active pool
			_activePool.Remove(id);

			// reset playing state
			activeSound.Playing = false;
		}
	}

	// play a one shot sound
	public ulong PlayOneShotSound(string mixerGroupName, AudioClip clip, Vector3 position, float volume, float pitch, float spatialBlend, int priority = 128)
	{
		// Returns 0 for an unknown group, a null clip or a volume of exactly zero.
		if (!_groups.ContainsKey(mixerGroupName) || clip == null || volume.Equals(0f))
			return 0;

		// set pre-play unimportance which indicates whether to even play the sound
		float unimportance = (_listenerPos.position - position).sqrMagnitude / Mathf.Max(1, priority);

		// get most important -> high priority, close distance sound
		int leastImportantIndex = -1;
		float leastImportantValue = float.MinValue;

		for (int i = 0; i < _pool.Count; i++)
		{
			// get pool item
			AudioPoolItem p = _pool[i];

			// if it isn't playing anything, just set it up and return
			if (!p.Playing)
				return ConfigurePoolObject(i, mixerGroupName, clip, position, volume, pitch, spatialBlend, unimportance);

			// further determine the most unimportant sound
			if (p.Unimportance > leastImportantValue)
			{
				leastImportantValue = p.Unimportance;
				leastImportantIndex = i;
			}
		}

		// a static sound has been found as the least important, so override it
		// cancel if all sounds are more important
		if (leastImportantValue > unimportance)
			return ConfigurePoolObject(leastImportantIndex, mixerGroupName, clip, position, volume, pitch, spatialBlend, unimportance);

		return 0;
	}

	/// <summary>
	/// Must be started with StartCoroutine. Pitch is fixed at 1, the delay runs on scaled time, and
	/// the id of the sound is discarded.
	/// </summary>
	public IEnumerator PlayOneShotSoundDelayed(string mixerGroupName, AudioClip clip, Vector3 position, float volume, float spatialBlend, float duration, int priority = 128)
    {
		yield return new WaitForSeconds(duration);
		PlayOneShotSound(mixerGroupName, clip, position, volume, 1f, spatialBlend, priority);
    }

	// play a random clip from the provided AudioCue
	//call the original PlayOneShotSound
	public ulong PlayAudioCue(AudioCue audioCue, Vector3 position)
	{
		// Reading audioCue.volume draws a new random value each time. The zero check here and the
		// volume passed on later are separate draws, and so are the pitch reads.
		if (!_groups.ContainsKey(audioCue.mixerGroup) || audioCue.audioClips == null || audioCue.audioClips.Count == 0 || audioCue.volume.Equals(0f))
			return 0;

		// get one of the audioClips randomly
		AudioClip clip = audioCue.audioClips[Random.Range(0, audioCue.audioClips.Count)];

		// set pre-play unimportance which indicates whether to even play the sound
		float unimportance = (_listenerPos.position - position).sqrMagnitude / Mathf.Max(1, audioCue.priority);

		// get most important -> high priority, close distance sound
		int leastImportantIndex = -1;
		float leastImportantValue = float.MinValue;

		for (int i = 0; i < _pool.Count; i++)
		{
			// get pool item
			AudioPoolItem p = _pool[i];

			// if it isn't playing anything, just set it up and return
			if (!p.Playing)
				return ConfigurePoolObject(i, audioCue.mixerGroup, clip, position, audioCue.volume, audioCue.pitch, audioCue.spatialBlend, unimportance);

			// further determine the most unimportant sound
			if (p.Unimportance > leastImportantValue)
			{
				leastImportantValue = p.Unimportance;
				leastImportantIndex = i;
			}
		}

		// a static sound has been found as the least important, so override it
		// cancel if all sounds are more important
		if (leastImportantValue > unimportance)
			return ConfigurePoolObject(leastImportantIndex, audioCue.mixerGroup, clip, position, audioCue.volume, audioCue.pitch, audioCue.spatialBlend, unimportance); //play random clip from list

		return 0;
	}

}
