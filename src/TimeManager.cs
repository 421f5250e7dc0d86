/*
 * Keeps per-frame timing for the game: the unscaled real delta, a game delta that is zero while
 * paused, and a time scale eased toward Time.timeScale. The static getters find or create the
 * single persistent instance on first use through CreateThis, and SetTimeScale writes Unity's time
 * scale and fixed step together.
 */
using UnityEngine;

[System.Serializable]
public class TimeManager : MonoBehaviour
{
	public static TimeManager	_Instance;

	private float	realDeltaTime;
	private float	lastRealDeltaTime;

	private float	deltaTime;
	private float	lastDeltaTime;

	private float	timeScale				=	1;
	public float	smoothTimeScale			=	1;

	public virtual void Awake()
	{
		// The first real delta is measured from when this manager appears, not from startup.
		lastRealDeltaTime	=	Time.realtimeSinceStartup;
	}

	public virtual void Update()
	{
		realDeltaTime	=	Time.realtimeSinceStartup	-	lastRealDeltaTime;
		lastRealDeltaTime	=	Time.realtimeSinceStartup;

		// The private timeScale changes only through SetTimeScale, which stores a requested 0 as
		// 0.0001f, the paused value.
		deltaTime		=	timeScale == 0.0001f	?	0	:	Time.deltaTime;

		smoothTimeScale		=	Mathf.Lerp(smoothTimeScale, Time.timeScale, realDeltaTime*2);
	}

	public static float		GetDeltaTime()
	{
		// Until an instance exists, CreateThis sets one up and this call returns Unity's
		// Time.deltaTime instead.
		return	_Instance	!=	null	?	_Instance.deltaTime			:	CreateThis();
	}

	public static float		GetRealDeltaTime()
	{
		return	_Instance	!=	null	?	_Instance.realDeltaTime		:	CreateThis();
	}

	public static void		SetTimeScale(float t)
	{
		if(_Instance == null)
			CreateThis();

		// Scales the physics step with time: t 1 gives 0.02 s and t 0.5 gives 0.01 s.
		Time.fixedDeltaTime	=	t*0.02f;
		if(t == 0)
			t				=	0.0001f;

		Time.timeScale		=	t;
		_Instance.timeScale=	Time.timeScale;
	}

	public static float		GetTimeScale()
	{
		if(_Instance == null)
			CreateThis();

		return	_Instance.timeScale;
	}

	public static float		GetSmoothTimeScale()
	{
		if(_Instance == null)
			CreateThis();

		return	_Instance.smoothTimeScale;
	}

	public static float		CreateThis()
	{
		GameObject go	=	GameObject.Find("Time Manager");

		if(_Instance == null || ( _Instance == null && go))
		{
			if(go)
				_Instance	=	go.GetComponent<TimeManager>();

			else
				_Instance	=	new GameObject("Time Manager").AddComponent(typeof(TimeManager)) as TimeManager;

			DontDestroyOnLoad(_Instance.gameObject);
		}

		return Time.deltaTime;
	}
}
