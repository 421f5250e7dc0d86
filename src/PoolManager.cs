using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

[Serializable]
public partial class PoolManager : MonoBehaviour
{

	[NonSerialized] //--Used as a temporary reference: do not serialize.
	public static PoolManager _Instance;

	public Transform GlobalParent;
	[SerializeField] private Prefab[] prefabs;
	private Dictionary<string, List<Transform>> pool;

	[NonSerialized]
	public static int despawnCount;

	public virtual void Start()
	{
		gameObject.name = "PoolManager";

		// Get this objects current instance.
		GetInstance();

		// Build the pools for every prefab that should be preloaded.
		CreateAllPools();
	}

	/// <summary>
	/// Returns null for a null prefab. Pools are keyed by prefab name, so two prefabs sharing a
	/// name share one pool.
	/// </summary>
	public static Transform Spawn(Transform t, Vector3 p, Quaternion r)
	{
		if (t == null) {
			return null;
		}

		var instance = GetInstance();
		var p_dict = instance.pool;

		// Strip the clone suffix to determine which list to look through.
		var name = PoolManager.GetPrefabName(t);
	
		// Check to see if this object has been pooled any time before, if it hasn't, create a new entry for it in the "pool" dictionary.
		if (!p_dict.ContainsKey(name))
			p_dict[name] = new List<Transform>();

		Transform obj;

		if (p_dict[name].Count > 0) {
			// The oldest pooled entry is taken first; a destroyed or still-active entry is not
			// reused, a fresh instance is made instead and the stale entry is dropped from the
			// list.
			obj = p_dict[name][0];
			p_dict[name].RemoveAt(0);

			// Sometimes we despawn an enemy and we need to respawn it before it has time to actually despawn so we need to create another gameObject
			// trying to reactivate it can cause some bugs in some situations
			if (!obj || obj.gameObject.activeSelf) obj = Instantiate (t, p, r) as Transform;
		} else {
			// Otherwise, we create a new object by calling Instantiate and cast it to a Transform.
			obj = Instantiate (t, p, r) as Transform;
		}

		// Move this object into the globalParent, set its location and rotation to be what we passed in above, then SetActive to confirm it at that location.
		obj.parent = PoolManager._Instance.GlobalParent; // bind to global parent
		obj.position = p;
		obj.rotation = r;
		obj.gameObject.SetActive(true);

		return obj;
	}

	/* --Despawns the object after the given time. Use this for things such as particles that should always despawn after an exact time. */
	public static void Despawn(Transform t, float delay) {
		PoolManager.GetInstance().StartCoroutine(_Instance.DespawnTimer(t, delay));
	}

	/// <summary>
	/// Polls every frame instead of waiting once, so an object that was destroyed or despawned
	/// early is never despawned twice or re-added to the pool.
	/// </summary>
	public virtual IEnumerator DespawnTimer(Transform t, float delay) {
		var endTime = Time.time+delay;

		while (Time.time < endTime) {
			// If the object for this script is gone OR no longer active, we promptly break this call as it is no longer available to return to the pool.
			if (!t || !t.gameObject.activeSelf) {
				yield break;
			}

			yield return null;
		}

		Despawn(t);
	}

	/// <summary>
	/// Nothing stops the same transform from being added twice if it is despawned twice in a row.
	/// </summary>
	public static void Despawn(Transform t) {
		var p_dict = PoolManager.GetInstance().pool;

		// Deactivated first so a pending DespawnTimer on the same object sees it inactive and
		// stops.
		t.gameObject.SetActive(false);

		// Move the object back into the manager.  We don't really care that much about position for this one, but will be setting the position as we want in the spawn object.
		t.parent = _Instance.transform;

		var name = PoolManager.GetPrefabName(t);
	
		// Check that the pool for this object exists, if not, we create a new one.
		if (!p_dict.ContainsKey(name)) {
			p_dict [name] = new List< Transform >();
		}

		// Add the deactivated object to its pool so it can be reused.
		p_dict [name].Add(t);
	}

	/// <summary>
	/// Destroys only what is parented to the manager, which is idle pooled objects; active spawned
	/// objects sit under GlobalParent and survive. The pool lists keep their now-destroyed entries,
	/// which Spawn later skips.
	/// </summary>
	public static void DestroyAllPools() {
		// Go through each object in the manager.
		// Destroy it.
		foreach (Transform child in PoolManager.GetInstance().transform) {
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Destroys the objects but leaves the list in the dictionary, so Spawn will discard those dead
	/// entries one call at a time.
	/// </summary>
	public static void DestroyPool(string s) {
		var p_dict = PoolManager.GetInstance().pool;

		if (p_dict != null && p_dict.ContainsKey(s)) {
			foreach (Transform t in p_dict[s]) {
				if (t) {
					UnityEngine.Object.Destroy(t.gameObject);
				}
			}
		}
	}

	// This is called from start, so we go through the items entered in the Inspector and call CreatePool() for each of them.
	public static void CreateAllPools() {
		// Keeps a dictionary made by an earlier call, so objects pooled before stay in it and a
		// second call only tops the pools up.
		var p_dict = PoolManager.GetInstance().pool ?? (_Instance.pool = new Dictionary<string, List<Transform>>());
	
		// If the array is null, then there are no prefabs to create.
		// First cycle through each prefab to go through and begin creating their pools.
		if (_Instance.prefabs != null) {
			for (int i = 0; i < _Instance.prefabs.Length; i++) {
				if (_Instance.prefabs[i].preloadAmount > 0)
					CreatePool(_Instance.prefabs[i].prefab, _Instance.prefabs[i].preloadAmount);
			}
		}
	}

	public static void CreatePool(Transform t, int amount) {
		var name = PoolManager.GetPrefabName(t);

		// If the dictionary doesn't already have the item being created, do so.
		if (!GetInstance().pool.ContainsKey(name))
			_Instance.pool[name] = new List<Transform>();

		// Instantiate objects until the pool holds the requested amount, parent them to the manager and set them inactive so we never see them in the world.
		var list = _Instance.pool[name];
		var count = list.Count;
		// Tops the pool up to the requested amount: a pool holding 3 asked for 5 gets 2 more, one
		// holding 7 asked for 5 gets none.
		for (; count < (amount > list.Count ? amount : list.Count); count++) {
			Transform g = (Transform)Instantiate(t);
			g.parent = _Instance.transform; // Parent it to the manager
			g.gameObject.SetActive(false);
			list.Add(g);
		}
	}

	public static string GetPrefabName(Transform t) {
		// "Bullet(Clone)" becomes "Bullet", so clones land in the same pool as their prefab name.
		return t == null ? string.Empty : t.gameObject.name.Replace("(Clone)", string.Empty);
	}


	/// <summary>
	/// Lazily finds or builds the singleton. Start is called by hand so the pool dictionary exists
	/// before the caller uses it; Unity will call Start again later, which keeps the dictionary.
	/// </summary>
	public static PoolManager GetInstance() {
		// Finds the PoolManager in the scene, or creates one if none exists.
		// This is only executed if the instance is null, to avoid unnecessary executions.
		if (_Instance == null) {
			GameObject go = GameObject.Find("PoolManager");

			if (go)
				_Instance = go.GetComponent<PoolManager>();
			else {
				go = new GameObject("PoolManager");
				_Instance = go.AddComponent(typeof(PoolManager)) as PoolManager;
			}
		
			DontDestroyOnLoad(_Instance.gameObject); // Maintain this object throughout the game.
			_Instance.Start(); // Start the manager.
		}

		// Return our object.
		return _Instance;
	}


	// So we can tell in the editor that each of the objects in this array are PrefabSpawns
	[Serializable]
	private class Prefab
	{
		// The actual prefab itself
		public Transform prefab;

		// How many we preload
		public int preloadAmount = 0;
	}

}
