using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the sound effects by id (the numbered sound enums of SoundConstants) and the background
/// music: an intro track followed by its loop, with fades. Sounds obey the Sound switch of
/// GameSetting and music the Music switch.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public static AudioManager inst;

	const float BGM_FADE_TIME = 0.5f;

	public List<CommonSFX> CommonSounds = new List<CommonSFX>();
	public List<AdventureSFX> AdventureSounds = new List<AdventureSFX>();

	private readonly Dictionary<int, AudioClip> clips = new Dictionary<int, AudioClip>();
	private readonly List<KeyValuePair<float, int>> delayedSounds = new List<KeyValuePair<float, int>>();

	private static readonly GAMEPLAY_SOUNDS[] cubeCombineSounds = new GAMEPLAY_SOUNDS[]
	{
		GAMEPLAY_SOUNDS.CubeCombineVar01, GAMEPLAY_SOUNDS.CubeCombineVar02, GAMEPLAY_SOUNDS.CubeCombineVar03, GAMEPLAY_SOUNDS.CubeCombineVar04
	};

	// The music: the track now playing, the loop that follows an intro, and the volume (0 to 1).
	private BGM currentBGM = BGM.NONE;
	private BGM nextLoopBGM = BGM.NONE;
	private BGM pendingIntro = BGM.NONE;
	private float bgmTrackTime;
	private float bgmVolume = 1f;
	private float fadeSpeed;
	private bool bgmPaused;

	public AudioClip LastPlayedSound { get; private set; }
	public BGM CurrentBGM { get { return currentBGM; } }
	public float BGMVolume { get { return bgmVolume; } }
	public bool IsBGMPaused { get { return bgmPaused; } }

	void Awake()
	{
		inst = this;
		foreach (CommonSFX sfx in CommonSounds)
		{
			clips[(int)sfx.SFXEnum] = sfx.Audio;
		}
		foreach (AdventureSFX sfx in AdventureSounds)
		{
			clips[(int)sfx.SFXEnum] = sfx.Audio;
		}
	}

	void Update()
	{
		for (int i = delayedSounds.Count - 1; i >= 0; i--)
		{
			if (delayedSounds[i].Key <= Time.time)
			{
				int id = delayedSounds[i].Value;
				delayedSounds.RemoveAt(i);
				Play(id);
			}
		}
		UpdateBGM(Time.deltaTime);
	}

	public void PlaySound(int id, float delay = 0f)
	{
		if (delay > 0f)
		{
			delayedSounds.Add(new KeyValuePair<float, int>(Time.time + delay, id));
			return;
		}
		Play(id);
	}

	/// <summary>
	/// One of the combine sounds, at random.
	/// </summary>
	public void PlayCubeCombineSound()
	{
		PlaySound((int)cubeCombineSounds[UnityEngine.Random.Range(0, cubeCombineSounds.Length)]);
	}

	/// <summary>
	/// Fades the playing music out, then plays the intro once and its loop after it.
	/// </summary>
	public void FadeOutAndPlayLoopedBGMWithIntro(BGM intro, BGM loop)
	{
		nextLoopBGM = loop;
		bgmPaused = false;
		if (currentBGM == BGM.NONE || bgmVolume <= 0f)
		{
			StartBGM(intro);
			return;
		}
		pendingIntro = intro;
		fadeSpeed = -1f / BGM_FADE_TIME;
	}

	public void StartFadeInBGM()
	{
		bgmPaused = false;
		bgmVolume = 0f;
		fadeSpeed = 1f / BGM_FADE_TIME;
	}

	/// <summary>
	/// Fades the music out and stops it.
	/// </summary>
	public void FadeOutBGM()
	{
		pendingIntro = BGM.NONE;
		nextLoopBGM = BGM.NONE;
		fadeSpeed = -1f / BGM_FADE_TIME;
	}

	public void PauseBGM()
	{
		bgmPaused = true;
	}

	private void Play(int id)
	{
		if (!GameSetting.GetSwtich(GameSettingSwtichType.Sound))
		{
			return;
		}
		LastPlayedSound = GetClip(id);
	}

	private AudioClip GetClip(int id)
	{
		AudioClip clip;
		if (!clips.TryGetValue(id, out clip) || clip == null)
		{
			clip = Resources.Load<AudioClip>("Sounds/" + SoundName(id));
			clips[id] = clip;
		}
		return clip;
	}

	/// <summary>
	/// The name of the sound enum member with that id, or the id itself.
	/// </summary>
	private static string SoundName(int id)
	{
		Type[] soundEnums = new Type[] { typeof(COMMON_SOUNDS), typeof(ADVENTURE_SOUNDS), typeof(GAMEPLAY_SOUNDS), typeof(BOOSTER_SOUNDS), typeof(BOSS_SOUNDS) };
		foreach (Type soundEnum in soundEnums)
		{
			if (Enum.IsDefined(soundEnum, id))
			{
				return Enum.GetName(soundEnum, id);
			}
		}
		return id.ToString();
	}

	private void StartBGM(BGM track)
	{
		currentBGM = track;
		bgmTrackTime = 0f;
		bgmVolume = 1f;
		fadeSpeed = 0f;
	}

	private void UpdateBGM(float deltaTime)
	{
		if (!GameSetting.GetSwtich(GameSettingSwtichType.Music) || bgmPaused)
		{
			return;
		}

		if (fadeSpeed != 0f)
		{
			bgmVolume = Mathf.Clamp01(bgmVolume + fadeSpeed * deltaTime);
			if (fadeSpeed > 0f && bgmVolume >= 1f)
			{
				fadeSpeed = 0f;
			}
			else if (fadeSpeed < 0f && bgmVolume <= 0f)
			{
				fadeSpeed = 0f;
				currentBGM = BGM.NONE;
				if (pendingIntro != BGM.NONE)
				{
					BGM intro = pendingIntro;
					pendingIntro = BGM.NONE;
					StartBGM(intro);
				}
			}
		}

		if (currentBGM == BGM.NONE)
		{
			return;
		}
		bgmTrackTime += deltaTime;
		// The intro plays once; its loop then follows for good.
		if (nextLoopBGM != BGM.NONE && currentBGM != nextLoopBGM)
		{
			AudioClip introClip = Resources.Load<AudioClip>("BGM/" + currentBGM);
			if (introClip == null || bgmTrackTime >= introClip.length)
			{
				currentBGM = nextLoopBGM;
				bgmTrackTime = 0f;
			}
		}
	}
}
