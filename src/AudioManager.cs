/*
 * Plays sound effects and per-world looping background music through copies of the audioSource
 * prefab, parented under this object. PlayAudio spawns a fresh copy for each effect and picks its
 * clip by name, while UpdateBgm keeps one reused looping copy. The stored "music" setting silences
 * effects and mutes the music. The static Instance stays null until Awake has run.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {
	public GameObject audioSource;
	Transform audioParent;
	public AudioClip[] bgm;
	public AudioClip click;
	public AudioClip upgrade;
	public AudioClip passPop;
	public AudioClip slice;
	static AudioManager instance;
	public static AudioManager Instance
	{
		get
		{
			return instance;
		}
	}

    private void Awake()
    {
		instance = this;
	}

    public void PlayAudio(string name)
    {
		// Any stored value other than 1 suppresses effects; a missing key counts as on.
		if (PlayerPrefs.GetInt("music",1) != 1)
		{
			return;
		}
		GameObject obj = GameObject.Instantiate(audioSource, transform);
		AudioSource audio = obj.GetComponent<AudioSource>();

		if (name == "click")
		{
			audio.clip = click;
			audio.volume = 1;
		}
		else if (name == "upgrade")
		{
			audio.clip = upgrade;
			audio.volume = 0.8f;
		}
		else if (name == "passPop")
		{
			audio.clip = passPop;
			audio.volume = 1;
		}
        else if (name == "slice")
        {
            // After a slice plays, further slices are dropped until StartCd clears cd 0.1 s later,
            // so the 0.2 only matters as being above zero.
            if (cd > 0)
            {
				Destroy(obj);
				return;
            }
			cd = 0.2f;
			Invoke("StartCd", 0.1f);
			audio.clip = slice;
			audio.volume = 1;
			audio.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		}
		else
		{
			Destroy(obj);
			return;
		}
		audio.Play();
		// The copy is removed after 5 s, however long its clip is.
		Destroy(obj, 5);
	}
	float cd;
	void StartCd()
    {
		cd = 0;
    }
	AudioSource bgmAudio;

	public void UpdateBgm()
    {
        float[] bgmVolume = {
			1,
			0.7f,
			1,
			0.4f,
			0.7f,
			1
		};

		int worldIndex = PlayerPrefs.GetInt("worldIndex", 1);
		if (bgmAudio == null)
		{
			GameObject obj = GameObject.Instantiate(audioSource, transform);
			bgmAudio = obj.GetComponent<AudioSource>();
			bgmAudio.loop = true;
		}
        // worldIndex is 1-based: world 1 uses bgm[0] at volume 1, and world 4 uses bgm[3] at 0.4.
        // It must lie between 1 and both array lengths.
        if (bgm[worldIndex - 1] != null)
        {
			bgmAudio.volume = bgmVolume[worldIndex-1];
			bgmAudio.clip = bgm[worldIndex-1];
			bgmAudio.Play();
        }
        else
        {
			bgmAudio.Pause();
        }
		
		if (PlayerPrefs.GetInt("music",1) != 1)
        {
			bgmAudio.mute = true;
		}
        else
        {
			bgmAudio.mute = false;
		}
    }

	/// <summary>
	/// bgmAudio exists only after UpdateBgm has run, so that must be called first.
	/// </summary>
	public void HideBgm()
    {
		bgmAudio.mute = true;
	}


}
