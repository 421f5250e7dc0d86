using UnityEngine;

/// <summary>
/// Login's screens, followed by the account's save and its class; enables GameManager once a
/// character can be played.
/// </summary>
[System.Serializable]
public class AccountManager : Login
{
	// 0 draws Login, 1 is playing; MainMenu sets a negative value to log out, which also closes it.
	public int			isLoggedIn;

	private User		loadedUser;

	public override void OnGUI()
	{
		if(isLoggedIn < 0)
		{
			state			=	0;
			currentUser		=	null;
			isLoggedIn		=	0;
			GetComponent<MainMenu>().enabled	=	false;
			// As before the first login: nothing plays, so losing focus opens no menu.
			GameManager.isFreezed	=	true;
		}

		if(isLoggedIn != 0)
			return;

		base.OnGUI();

		if(state != 1)
			return;

		// The save is read once for each login.
		if(loadedUser != currentUser)
		{
			loadedUser				=	currentUser;
			GameManager._GlobalSave	=	Prefs.Load("save-" + currentUser.username, new GlobalSave());
		}

		if(GameManager._GlobalSave.Class == -1)
		{
			if(GUI.Button(new Rect(0, 60, 100, 30), "Mage"))
				GameManager._GlobalSave.Class	=	0;
			if(GUI.Button(new Rect(100, 60, 100, 30), "Archer"))
				GameManager._GlobalSave.Class	=	1;
			return;
		}

		isLoggedIn						=	1;
		GetComponent<GameManager>().enabled	=	true;
	}

	/// <summary>
	/// Records where the playing character stands and writes the save under the account's key.
	/// </summary>
	public virtual void Save()
	{
		if(GameManager._GlobalSave.Class == 0)
			GameManager._GlobalSave.Position	=	GameManager._Instance.Mage.transform.position;
		else if(GameManager._GlobalSave.Class == 1)
			GameManager._GlobalSave.Position	=	GameManager._Instance.Archer.transform.position;

		Prefs.Save("save-" + currentUser.username, GameManager._GlobalSave);
	}
}
