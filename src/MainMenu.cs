using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Sits on the root of the menu prefab that GameManager makes for the chosen language. Its
/// children TitleScreen, UI/Buttons, UI/WorldSelect and StoreScreen are found by name by the
/// helpers that show them. It fades menu parts in and out and fades the menu's music.
/// </summary>
public class MainMenu : MonoBehaviour
{
	public AudioSource[] music;
	public bool fadeInMusic, fadeOutMusic;

	void Start()
	{
		// The store's tracks are the first children of the scene's "Music"; the menu's start at the eleventh, as StoreManager finds them.
		for(int i = 0; i < music.Length; i++)
		{
			music[i] = GameObject.Find("Music").transform.GetChild(10 + i).GetComponent<AudioSource>();
		}
		// A menu made after the intro (for a new language) comes up as the zoom's end brings up the first.
		if(GameManager.Master.didIntro)
		{
			FadeIn(transform.Find("UI/Buttons").GetComponent<Animator>());
			FadeIn(transform.Find("UI/WorldSelect").GetComponent<Animator>());
		}
	}

	void Update()
	{
		if(fadeInMusic)
			fadeInMusic = FadeMusic(1f);

		if(fadeOutMusic)
			fadeOutMusic = FadeMusic(0f);
	}

	/// <summary>
	/// Moves every track's volume toward target by half the full range a second, as the store's
	/// fades do; false once the tracks are there.
	/// </summary>
	bool FadeMusic(float target)
	{
		for(int i = 0; i < music.Length; i++)
		{
			music[i].volume = Mathf.MoveTowards(music[i].volume, target, 0.5f * Time.deltaTime);
		}
		return music.Length > 0 && music[0].volume != target;
	}

	/// <summary>
	/// Needs a CanvasGroup beside the animator: input is on before the "In" animation plays.
	/// </summary>
	public void FadeIn(Animator a)
	{
		a.GetComponent<CanvasGroup>().interactable = true;
		a.GetComponent<CanvasGroup>().blocksRaycasts = true;
		a.SetTrigger("In");
	}

	/// <summary>
	/// Input is off before the "Out" animation plays.
	/// </summary>
	public void FadeOut(Animator a)
	{
		a.GetComponent<CanvasGroup>().interactable = false;
		a.GetComponent<CanvasGroup>().blocksRaycasts = false;
		a.SetTrigger("Out");
	}

	/// <summary>
	/// Called by Settings once the settings menu has faded out: the menu's buttons come back.
	/// </summary>
	public void OnCloseSettingsMenu()
	{
		FadeIn(transform.Find("UI/Buttons").GetComponent<Animator>());
	}

	/// <summary>
	/// A world tab of the world select: the world whose levels are started.
	/// </summary>
	public void OnSelectWorld(int world)
	{
		GameManager.Master.currentWorld = world;
	}

	/// <summary>
	/// A level button of the world select: an unlocked level of the current world loads through the
	/// loading scene, as GlobalInterface's next level does; a locked one does nothing.
	/// </summary>
	public void OnSelectLevel(int level)
	{
		GameManager gm = GameManager.Master;
		if((gm.currentWorld == 0 ? gm.w1LevelLockState : gm.w2LevelLockState)[level] != 1)
			return;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		gm.currentLevel = level;
		gm.currentPath = gm.worldInfo[gm.currentWorld].levelInfo[level].pathIndex;
		gm.masterLoader.loadSceneName = gm.worldInfo[gm.currentWorld].levelInfo[level].levelName;
		SceneManager.LoadScene("LoadingScene");
	}
}
