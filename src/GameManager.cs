/*
 * Runs the game's top level. On enable it opens the main menu, places the saved class's character
 * from the static _GlobalSave, which must already be set, and freezes time at 0.0001. While the
 * menu is closed and isFreezed is false, Enter starts a wave through WaveManager when its enemy
 * count is -1. Escape toggles the menu, and losing focus opens it.
 */
using UnityEngine;

[System.Serializable]
public class GameManager : MonoBehaviour
{
	public static GameManager _Instance;
	public GameObject	Mage;
	public GameObject	Archer;

	public static int	CurrentWave;
	public static bool	isFreezed = true;

	public static GlobalSave	_GlobalSave;
	
	public GUISkin		Skin;

	private MainMenu	mainMenu;
	private WaveManager	waveManager;
	public AccountManager	accountManager;

	public virtual void Awake()
	{
		_Instance		=	this;
		mainMenu		=	GetComponent<MainMenu>();
		waveManager		=	GetComponent<WaveManager>();
		accountManager	=	GetComponent<AccountManager>();
	}

	public virtual void OnEnable()
	{
		mainMenu.enabled	=	true;
		Load();

		Time.timeScale		=	0.0001f;
	}

	public virtual void Load()
	{
		CurrentWave			=	_GlobalSave.Wave;

		// Class 0 is the mage and 1 the archer; any other value, such as the default -1, leaves
		// both inactive.
		Mage.SetActive(_GlobalSave.Class == 0);
		Archer.SetActive(_GlobalSave.Class == 1);

		if(_GlobalSave.Class == 0)
			Mage.transform.position			=	_GlobalSave.Position;
		else if(_GlobalSave.Class == 1)
			Archer.transform.position		=	_GlobalSave.Position;
	}

	public virtual void LateUpdate()
	{
		if(!mainMenu.enabled && !isFreezed)
		{
			if(Input.GetKeyDown(KeyCode.Return) && WaveManager._EnemyCount == -1)
			{
				// Shift steps back one wave before starting: 3 becomes 2, while 0 stays 0 because
				// of the clamp's floor.
				CurrentWave	=	(Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))	?	Mathf.Clamp(CurrentWave - 1, 0, CurrentWave)	:	CurrentWave;
				StartCoroutine(waveManager.SpawnWave(CurrentWave));
			}
		}

		if(!isFreezed || mainMenu.enabled)
			if(Input.GetKeyDown(KeyCode.Escape))	mainMenu.enabled	=	!mainMenu.enabled;
	}

	public virtual void OnGUI()
	{
		GUI.skin			=	Skin;

		// Shows the wave number plus one, using the same Shift rule as LateUpdate.
		if(!mainMenu.enabled && !isFreezed && WaveManager._EnemyCount == -1)
			GUI.Label(new Rect(0, Screen.height - 50, Screen.width, 30), "Press Enter to start Wave " + (((Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))	?	Mathf.Clamp(CurrentWave - 1, 0, CurrentWave)	:	CurrentWave)+1).ToString());

	}

	public virtual void OnApplicationFocus(bool s)
	{
		if(!s && !isFreezed)
			mainMenu.enabled	=	true;
	}
}
