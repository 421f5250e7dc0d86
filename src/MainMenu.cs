/*
 * Runs the pause menu as an immediate-mode GUI whose screen is picked by the numeric state, where
 * each extra digit is one submenu deeper: 2 main, 21 options, 211 game, 212 graphics, 214
 * controls. Enabling the component freezes the game and disabling it unfreezes, so RESUME just
 * turns the component off. Graphics choices are edited in currentSettings and reach
 * QualitySettings and Screen only through ApplySettings, which runs in Awake and on Apply & Save.
 */
using UnityEngine;
using System;
[Serializable]
public class MainMenu : MonoBehaviour {
	/// <summary>
	/// Holds every graphics option as plain fields so the whole object goes through Prefs.Save and
	/// Prefs.Load; isFullscreen is 1 for fullscreen and currentResolution is an index into
	/// Screen.resolutions.
	/// </summary>
	[Serializable]
	public class setting {
		public int vSyncCount;
		public AnisotropicFiltering anisotropicFiltering;
		public int antiAliasing;
		public int pixelLightCount;
		public int masterTextureLimit;
		public int shadowCascades;
		public int shadowDistance;
		public int shadowQuality;
		public int particleRaycastBudget;
		public int currentResolution;
		public int isFullscreen;
		/// <summary>
		/// Fields not set here start at zero: vSync off, no anisotropic filtering or anti-aliasing,
		/// quality level 0, windowed, first resolution.
		/// </summary>
		public setting() {
			pixelLightCount = 1;
			masterTextureLimit = 3;
			shadowDistance = 15;
			particleRaycastBudget = 4;
		}
	}
	public GUISkin Skin;
	public Texture2D ControlsUI;
	float state;
	Vector2 center;
	/// <summary>
	/// Text of the last hovered control; it stays until another control is hovered or Back clears
	/// it.
	/// </summary>
	string tooltip;
	float width;
	float height;
	Vector2 mousePos;
	setting currentSettings;
	public MainMenu() {
		state = 2;
		tooltip=string.Empty;
		width = 960;
		height = 480;
	}
	public virtual void Awake() {
		// Applying right after loading puts the saved options into effect before the menu is first
		// drawn.
		currentSettings = Prefs.Load("Settings", new setting());
		ApplySettings();
	}
	public virtual void OnEnable() {
		GameManager.isFreezed = true;
		// Game time is slowed to 0.0001 of normal rather than set to 0; OnDisable restores 1.
		Time.timeScale = 0.0001F;
		state = 2;
		// On the first opening the tutorial flag is set and the controls screen shows instead of
		// the main one; Back from there drops a digit and lands on 21, the options menu.
		if (PlayerPrefs.GetInt("tutorial", 0) == 0)
		{
			PlayerPrefs.SetInt("tutorial", 1);
			state = 214;
		}
	}
	public virtual void OnDisable() {
		Time.timeScale = 1;
		GameManager.isFreezed = false;
	}
	public virtual void ApplySettings() {
		// SetQualityLevel loads the whole preset for that level, so it must run first or it would
		// overwrite the individual options set after it; shadowQuality doubles as the level index.
		QualitySettings.SetQualityLevel(currentSettings.shadowQuality, true);
		QualitySettings.vSyncCount = currentSettings.vSyncCount;
		QualitySettings.anisotropicFiltering = currentSettings.anisotropicFiltering;
		QualitySettings.antiAliasing = currentSettings.antiAliasing;
		QualitySettings.pixelLightCount = currentSettings.pixelLightCount;
		QualitySettings.masterTextureLimit = currentSettings.masterTextureLimit;
		QualitySettings.shadowCascades = currentSettings.shadowCascades;
		QualitySettings.shadowDistance = currentSettings.shadowDistance;
		QualitySettings.particleRaycastBudget = currentSettings.particleRaycastBudget;
		// currentResolution indexes Screen.resolutions; an index saved on a display with more
		// modes than the current one falls back to the first mode.
		if (currentSettings.currentResolution >= Screen.resolutions.Length) currentSettings.currentResolution = 0;
		// Skipped when no resolutions are reported; isFullscreen becomes a bool by comparing with
		// 1.
		if (Screen.resolutions.Length > 0) Screen.SetResolution(Screen.resolutions[currentSettings.currentResolution].width, Screen.resolutions[currentSettings.currentResolution].height, currentSettings.isFullscreen == 1);
	}
	public virtual void OnGUI() {
		GUI.skin = Skin;
		width = Screen.width;
		height = Screen.height;
		// Input.mousePosition counts y up from the bottom while GUI rects count down from the top,
		// hence height minus y.
		mousePos = new Vector2(Input.mousePosition.x, height - Input.mousePosition.y);
		// Rows start at 20% of the width and are 80% wide, so they run to the right edge.
		center = new Vector2(width * 0.2F, height * 0.5F);
		if (state == 2)  DrawMainMenu();
		else if (state == 21)  DrawOptionsMenu();
		else if (state == 211)  DrawGameOptionsMenu();
		else if (state == 212)  DrawGraphicsOptionsMenu();
		else if (state == 214)  DrawControlsOptionsMenu();
	}
	public virtual void DrawMainMenu() {
		// Disabling this component makes OnDisable restore time and unfreeze the game.
		if (TooltipButton(new Rect(center.x,center.y + 0,width * 0.8F,30),"RESUME","Get back into battle!")) {
			WaveManager._Failed = false;enabled = false;
		}
		if (TooltipButton(new Rect(center.x,center.y + 30,width * 0.8F,30),"OPTIONS","Adjust the options")) state = 21;
		// The account is saved before isLoggedIn and Class are overwritten with -10 and -1 (the =-
		// spelling assigns a negative), then GameManager is stopped and its Load is called.
		if (TooltipButton(new Rect(center.x,center.y + 60,width * 0.8F,30),"LOGOUT","Logout of your account")) {
			WaveManager._Failed = true;
			WaveManager._Instance.DespawnAll();
			GameManager._Instance.accountManager.Save();
			GameManager._Instance.accountManager.isLoggedIn = - 10;
			GameManager._Instance.enabled = false;
			GameManager._GlobalSave.Class =- 1;
			GameManager._Instance.Load();
		}
		DrawBottomText();
	}
	public virtual void DrawOptionsMenu() {
		if (TooltipButton(new Rect(center.x,center.y + 0,width * 0.8F,30),"GAME OPTIONS","ADJUST USER SETTINGS")) state=211;
		if (TooltipButton(new Rect(center.x,center.y + 30,width * 0.8F,30),"GRAPHICS OPTIONS","ADJUST GRAPHICS AND RESOLUTION SETTINGS")) state = 212;
		if (TooltipButton(new Rect(center.x,center.y + 60,width * 0.8F,30),"CONTROLS","SEE CONTROLS")) state=214;
		DrawBottomText();
	}
	public virtual void DrawGameOptionsMenu() {
		if (TooltipButton(new Rect(center.x,center.y + 0,width * 0.8F,30),"Delete save","Delete save file?")) {
			// The global save is replaced first, so every following step, the same ones LOGOUT
			// runs, works on the fresh GlobalSave.
			GameManager._GlobalSave = new GlobalSave();
			WaveManager._Failed = true;
			WaveManager._Instance.DespawnAll();
			GameManager._Instance.accountManager.Save();
			GameManager._Instance.accountManager.isLoggedIn =- 10;
			GameManager._Instance.enabled = false;
			GameManager._GlobalSave.Class =- 1;
			GameManager._Instance.Load();
		}
		DrawBottomText();
	}
	public virtual void DrawControlsOptionsMenu() {
		// Controls picture scaled to fit without cropping, under a copy of the hint bar that has
		// no tooltip box.
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),ControlsUI,ScaleMode.ScaleToFit);
		Vector2 a = GUI.skin.label.CalcSize(new GUIContent("Esc"));
		// b is the running x offset of the hint bar, grown by each measured label width.
		int b = 0;
		LabelColor(new Rect(center.x + b + 0,height - 50,a.x,a.y),"Esc",ColorRGB(62,189,237));
		b = (int)(b + GUI.skin.label.CalcSize(new GUIContent("Esc")).x);
		LabelColor(new Rect(center.x + b + 5,height - 50,GUI.skin.label.CalcSize(new GUIContent("Back")).x,a.y),"Back",ColorRGB(255,255,255));
		b = (int)(b + GUI.skin.label.CalcSize(new GUIContent("Back")).x + 5);
		if (GUI.Button(new Rect(center.x,height - 50,b,a.y),string.Empty,"Invisible") || GetEventKey(KeyCode.Escape)) {
			if (state == 2)  return;
			string stateToString = state.ToString();
			if (stateToString.Length == 1) state-=1;
			else if (stateToString.Length >= 2 ){ stateToString = stateToString.Substring(0,stateToString.Length - 1);state=Convert.ToInt32(stateToString);}
			tooltip=string.Empty;
		}
		b+=20;
		LabelColor(new Rect(center.x + b + 0,height - 50,b,a.y),"Enter",ColorRGB(62,189,237));
		b = (int)(b + GUI.skin.label.CalcSize(new GUIContent("Enter")).x);
		LabelColor(new Rect(center.x + b + 5,height - 50,100,a.y),"Select",ColorRGB(255,255,255));
		b = (int)(b + GUI.skin.label.CalcSize(new GUIContent("Select")).x + 25);
	}
	public virtual void DrawGraphicsOptionsMenu() {
		// Each row sits 30 pixels below the last, starting 180 above the vertical center.
		int y = -180;
		int[] resolutionOptions = new int[Screen.resolutions.Length];
		for (int i = 0; i < Screen.resolutions.Length; i++) resolutionOptions[i] = i;
		// Indexes Screen.resolutions directly, relying on ApplySettings having reset a too-large
		// saved index to 0.
		currentSettings.currentResolution = DrawSetting(y,"Resolution",Screen.resolutions[currentSettings.currentResolution].width + "x" + Screen.resolutions[currentSettings.currentResolution].height,currentSettings.currentResolution,resolutionOptions,"Set the game's window resolution.");y+=30;
		currentSettings.isFullscreen = DrawSetting(y,"Window Mode",(currentSettings.isFullscreen != 0)?"Fullscreen":"Windowed",currentSettings.isFullscreen,new int[]{0, 1},"Mode of the window.");y+=30;
		currentSettings.vSyncCount = DrawSetting(y,"VSync",(currentSettings.vSyncCount != 0)?"On":"Off",currentSettings.vSyncCount,new int[]{0, 1},"Turn vertical synchronisation on or off.");y+=30;
		// Shows Off for 0, Low for Enable and High otherwise, which among options 0 to 2 means
		// ForceEnable.
		currentSettings.anisotropicFiltering = (AnisotropicFiltering)DrawSetting(y,"Texture Filtering",(currentSettings.anisotropicFiltering != 0)?(currentSettings.anisotropicFiltering != AnisotropicFiltering.Enable)?"High":"Low":"Off",(int)currentSettings.anisotropicFiltering,new int[]{0, 1, 2},"Adjust the texture filtering.");y+=30;
		currentSettings.antiAliasing = DrawSetting(y,"Anti Aliasing",(currentSettings.antiAliasing != 0)?currentSettings.antiAliasing + "x AA":"None",currentSettings.antiAliasing,new int[]{0, 2, 4, 8},"Change the anti-aliasing amount ingame.");y+=30;
		currentSettings.pixelLightCount = DrawSetting(y,"Dynamic Light Count",currentSettings.pixelLightCount.ToString(),currentSettings.pixelLightCount,new int[]{0, 2, 3, 4, 5, 10, 20},"Change the maximum amount of dynamic lights ingame.");y+=30;
		// Options run from 3 down to 0, so the right arrow lowers the mipmap limit toward
		// full-size textures.
		currentSettings.masterTextureLimit = DrawSetting(y,"Texture Limit",currentSettings.masterTextureLimit.ToString(),currentSettings.masterTextureLimit,new int[]{3, 2, 1, 0},"Limit the mipmap quality of textures.");y+=30;
		currentSettings.shadowQuality = DrawSetting(y,"Shadow Quality",currentSettings.shadowQuality.ToString(),currentSettings.shadowQuality,new int[]{0, 2, 4},"Change the amount of light cascades.");y+=30;
		currentSettings.shadowCascades = DrawSetting(y,"Shadow Cascades",currentSettings.shadowCascades.ToString(),currentSettings.shadowCascades,new int[]{0, 1, 2, 3, 4},"Change the amount of light cascades.");y+=30;
		// A value missing from its list, such as the default shadowDistance of 15, has index -1:
		// no left arrow is drawn and the right arrow jumps to the first option, 70; the default
		// pixelLightCount of 1 likewise jumps to 0.
		currentSettings.shadowDistance = DrawSetting(y,"Shadow Distance",currentSettings.shadowDistance.ToString(),currentSettings.shadowDistance,new int[]{70, 40, 20, 10},"Change the maximum distance of shadows.");y+=30;
		currentSettings.particleRaycastBudget = DrawSetting(y,"Physics Budget",currentSettings.particleRaycastBudget.ToString(),currentSettings.particleRaycastBudget,new int[]{1, 4, 16, 32, 64, 256, 1024, 4096},"Number of allowed physics operations per frame.");
	    // The hint bar returns its end offset so the RCtrl hint is placed after Enter/Select.
	    int b = DrawBottomText();
		Vector2 a = GUI.skin.label.CalcSize(new GUIContent("RCtrl"));
		LabelColor(new Rect(center.x + b + 0,height - 50,a.x,a.y),"RCtrl",ColorRGB(62,189,237));
		b = (int)(b + GUI.skin.label.CalcSize(new GUIContent("RCtrl")).x);
		LabelColor(new Rect(center.x + b + 5,height - 50,GUI.skin.label.CalcSize(new GUIContent("Apply & Save")).x,a.y),"Apply & Save",ColorRGB(255,255,255));
		b = (int)(b + GUI.skin.label.CalcSize(new GUIContent("Apply & Save")).x + 5);
		// Edits live only in currentSettings until this saves and applies them; leaving with Esc
		// keeps them in memory but unapplied.
		if (GUI.Button(new Rect(center.x,height - 50,b,a.y),string.Empty,"Invisible") || GetEventKey(KeyCode.RightControl)) {Prefs.Save("Settings",currentSettings);ApplySettings();}
	}
	/// <summary>
	/// Draws one option row and returns its value after any step: the neighbour of c in o is
	/// returned on a left or right key press or arrow click, but only while the mouse is over the
	/// row, so arrow keys change just the hovered row; otherwise c comes back unchanged.
	/// </summary>
	public virtual int DrawSetting(int y,string s,string ss,int c,int[] o,string t) {
		Rect r = new Rect(center.x,center.y + y,width * 0.8F,30);
		bool b = r.Contains(mousePos);
		TooltipLabel(r,s,!b?Skin.button:Skin.GetStyle("ButtonHovered"),t);
		if (Array.IndexOf(o,c) > 0 ) {
			Rect g = new Rect(center.x + width * 0.1F * 3 - 20,center.y + y,30,30);
			if (GetEventKey(KeyCode.LeftArrow) || ButtonColor(g,"◄",Skin.GetStyle("Invisible"),!b?Skin.button.normal.textColor:Color.black)) if (b) return o[Array.IndexOf(o, c) - 1];
		}
		if (Array.IndexOf(o,c) < o.Length - 1 ) {
			Rect h = new Rect(center.x + width * 0.1F * 4 - 30 + 20,center.y + y,30,30);
			if (GetEventKey(KeyCode.RightArrow) || ButtonColor(h,"►",Skin.GetStyle("Invisible"),!b?Skin.button.normal.textColor:Color.black)) if (b) return o[Array.IndexOf(o, c) + 1];
		}
		TextAnchor alignment = Skin.button.alignment;
		// The centring is undone right after, since Skin.button also styles the menu buttons.
		Skin.button.alignment = TextAnchor.MiddleCenter;
		LabelColor(new Rect(center.x + width * 0.1F * 3 + 10,center.y + y,width * 0.1F - 20,30),ss,GUI.skin.button,!b?Color.white:Color.black);
		Skin.button.alignment = alignment;
		return c;
	}
	/// <summary>
	/// Draws the tooltip box and the Esc/Back and Enter/Select hints along the bottom, handles
	/// Back, and returns the x offset past the hints so callers can append more.
	/// </summary>
	public virtual int DrawBottomText() {
		DrawTooltip(new Rect(center.x,height - 150,width * 0.8F,100));
		Vector2 a = GUI.skin.label.CalcSize(new GUIContent("Esc"));
		int b = 0;
		LabelColor(new Rect(center.x + b + 0,height - 50,a.x,a.y),"Esc",ColorRGB(62,189,237));
		b = (int)(b + GUI.skin.label.CalcSize(new GUIContent("Esc")).x);
		LabelColor(new Rect(center.x + b + 5,height - 50,GUI.skin.label.CalcSize(new GUIContent("Back")).x,a.y),"Back",ColorRGB(255,255,255));
		b = (int)(b + GUI.skin.label.CalcSize(new GUIContent("Back")).x + 5);
		// Back drops the last digit of state, so 212 becomes 21 and 21 becomes 2; a one-digit
		// state other than 2 is decreased by 1. At 2 nothing changes, and the early return of 0
		// also skips the Enter hint.
		if (GUI.Button(new Rect(center.x,height - 50,b,a.y),string.Empty,"Invisible") || GetEventKey(KeyCode.Escape)) {
			if (state == 2) return 0;
			string stateToString = state.ToString();
			if (stateToString.Length == 1) state-=1;
			else if (stateToString.Length >= 2 ){stateToString =stateToString.Substring(0,stateToString.Length - 1 );state=Convert.ToInt32(stateToString);}
			// Clearing keeps the previous screen's help text off the new one.
			tooltip=string.Empty;
		}
		b+=20;
		LabelColor(new Rect(center.x + b + 0,height - 50,b,a.y),"Enter",ColorRGB(62,189,237));
		b = (int)(b + GUI.skin.label.CalcSize(new GUIContent("Enter")).x);
		LabelColor(new Rect(center.x + b + 5,height - 50,100,a.y),"Select",ColorRGB(255,255,255));
		b = (int)(b + GUI.skin.label.CalcSize(new GUIContent("Select")).x + 25);
		return b;
	}
	/// <summary>
	/// Hovering sets the tooltip, and Return pressed while hovering counts as a click.
	/// </summary>
	public virtual bool TooltipButton(Rect r,string s,string t) {
		if (r.Contains(new Vector2(Input.mousePosition.x,height - Input.mousePosition.y))) {
			tooltip = t;if (GetEventKey(KeyCode.Return)) return true;
		}
		return GUI.Button(r,s);
	}
	public virtual void TooltipLabel(Rect r,string s, string t) {TooltipLabel(r,s,GUI.skin.label, t);}
	public virtual void TooltipLabel(Rect r,string s, GUIStyle g,string t) {if (r.Contains(new Vector2(Input.mousePosition.x,height - Input.mousePosition.y))) {tooltip = t;} GUI.Label(r,s,g);}
	/// <summary>
	/// Reads the current IMGUI event, so a press is seen once, on its KeyDown event, not on every
	/// OnGUI pass.
	/// </summary>
	public virtual bool GetEventKey(KeyCode k) {return Event.current.type == EventType.KeyDown && Event.current.keyCode == k;}
	public virtual void DrawTooltip(Rect r) {GUI.Box(r,tooltip);}
	public virtual void LabelColor(Rect r,string s,Color c) {LabelColor(r,s,GUI.skin.label, c);}
	public virtual void LabelColor(Rect r,string s,GUIStyle g,Color c) {
		// GUI.color is restored so the tint does not carry over to later controls.
		Color oldColor = GUI.color;
		GUI.color = c;
		GUI.Label(r,s,g);
		GUI.color = oldColor;
	}
	public virtual bool ButtonColor(Rect r,string s,Color c) {return ButtonColor(r,s,GUI.skin.label, c);}
	public virtual bool ButtonColor(Rect r,string s,GUIStyle g,Color c) {
		Color oldColor = GUI.color;
		GUI.color = c;
		bool b = GUI.Button(r,s,g);
		GUI.color = oldColor;
		return b;
	}
	/// <summary>
	/// Maps 0–255 channels to Unity's 0–1 range: 62, 189, 237 gives about 0.24, 0.74, 0.93.
	/// </summary>
	public virtual Color ColorRGB(float r,float g,float b) {return new Color(r / 255,g / 255,b / 255);}
}
