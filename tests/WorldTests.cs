/*
 * Checks pool lifecycles, time scaling, the camera and the level's scenery in scene 1. Enemies and
 * bolts come from the game's own prefabs, are spawned through PoolManager at height 1 with no
 * rotation, and time passes only through the frames and wait commands before each assert.
 * Destroyed Unity objects test false, which several asserts use to tell a destroyed object from
 * one that is only inactive.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Pooling, time, the camera and the scenery.</summary>
public class WorldTests : Play
{
	static GameObject Mage => GameManager._Instance.Mage;
	static Transform Enemy => GameManager._Instance.GetComponent<WaveManager>().Waves[0].Spawns[0].Enemies[0].Prefab;
	static Transform Bolt => Mage.GetComponent<CharacterShooting>().MainProjectile.Prefab;
	static Transform Spawn(Transform prefab, float x, float z) => PoolManager.Spawn(prefab, new Vector3(x, 1, z), Quaternion.identity);

	[Fact]
	public void PoolsArePreloadedAndDestroyed()
	{
		StartPlaying();
		// After StartPlaying, preloaded enemy copies sit as inactive children of the pool manager.
		var idle = PoolManager._Instance.transform.Cast<Transform>().Where(t => t.name == "Enemy(Clone)").ToList();
		Assert.All(idle, t => Assert.False(t.gameObject.activeSelf));
		var first = Spawn(Enemy, 0, 10);
		// The first spawn reuses a preloaded copy instead of creating a new one.
		Assert.Contains(first, idle);
		PoolManager.DestroyPool("Enemy");
		Run("frames 1");
		var next = Spawn(Enemy, 0, 12);
		// Once the pool is destroyed, a spawn builds a fresh object that is not in the old idle
		// list.
		Assert.True(next.gameObject.activeSelf && !idle.Contains(next));
		// The pool's three idle objects are gone; the one in play stays.
		Assert.True(first);
		Assert.Equal(3, idle.Count(t => !t));
	}

	[Fact]
	public void DelayedDespawnSkipsAnObjectDespawnedEarly()
	{
		StartPlaying();
		var bolt = Spawn(Bolt, 0, 0);
		// A 0.3 s delayed despawn leaves the bolt active at 0.2 s and inactive by 0.4 s.
		PoolManager.Despawn(bolt, 0.3f);
		Run("wait 0.2");
		Assert.True(bolt.gameObject.activeSelf);
		Run("wait 0.2");
		Assert.False(bolt.gameObject.activeSelf);
		Assert.Same(bolt, Spawn(Bolt, 0, 0));
		// Here the bolt is despawned at once and spawned again before the delay runs out. It is
		// still active after 0.4 s, so the pending despawn does not hit its reuse.
		PoolManager.Despawn(bolt, 0.3f);
		PoolManager.Despawn(bolt);
		Run("frames 1");
		Assert.Same(bolt, Spawn(Bolt, 0, 0));
		Run("wait 0.4");
		Assert.True(bolt.gameObject.activeSelf);
	}

	[Fact]
	public void PauseValueScaledDeltaAndPitch()
	{
		StartPlaying();
		var audio = Camera.main.GetComponent<AudioSource>();
		// Starts the smoothing from full speed.
		TimeManager._Instance.smoothTimeScale = 1;
		Run("frames 1");
		Assert.Equal(1, audio.pitch, 2);
		TimeManager.SetTimeScale(0);
		Run("wait 0.5");
		// A scale of 0 is kept as 0.0001. The fixed step and the scaled delta read 0, while the
		// real delta still moves.
		Assert.Equal((0.0001f, 0f, 0f), (Time.timeScale, Time.fixedDeltaTime, TimeManager.GetDeltaTime()));
		Assert.InRange(TimeManager.GetRealDeltaTime(), 0.001f, 0.05f);
		// Half a second in, the smoothed scale and the audio pitch have fallen only part of the
		// way.
		Assert.InRange(TimeManager.GetSmoothTimeScale(), 0.2f, 0.6f);
		Assert.InRange(audio.pitch, 0.5f, 0.9f);
		TimeManager.SetTimeScale(1);
		Run("frames 1");
		// Back at scale 1, one frame's delta is 1/60, about 0.0167.
		Assert.Equal(1 / 60f, TimeManager.GetDeltaTime(), 4);
	}

	[Fact]
	public void CameraFollowsThePlayerUnlessFrozen()
	{
		StartPlaying();
		Transform camera = Camera.main.transform, follow = Mage.transform.Find("Follow");
		var look = camera.rotation;
		// Aimed right of the hero, it turns to face right and stops; the camera does not turn.
		Run("mouse 700 300", "axis Horizontal 1", "wait 0.3", "axis Horizontal 0", "wait 1");
		var facing = Mage.transform.forward;
		Run("wait 1");
		Assert.True(follow.position.x > 1);
		Assert.True(facing.x > 0.99f && Mage.transform.forward.x > 0.99f);
		// The camera sits exactly on the Follow point and keeps its starting rotation.
		Assert.Equal((follow.position, look), (camera.position, camera.rotation));
		Run("key Escape");
		var held = camera.position;
		Mage.transform.position += Vector3.right * 5;
		Run("frames 2");
		// After Escape the camera holds still even though the hero moved 5 units.
		Assert.Equal(held, camera.position);
	}

	[Fact]
	public void SceneryFlickersSpinsPicksALookAndShatters()
	{
		StartPlaying();
		var torch = GameObject.Find("Torch").GetComponent<Light>();
		var gold = Spawn(Enemy.GetComponent<Enemy>().Gold, -10, -10);
		var looks = Spawn(Enemy, -10, 10).Find("Looks").Cast<Transform>();
		// Exactly one child of Looks is active.
		Assert.Single(looks, t => t.gameObject.activeSelf);
		var seen = new HashSet<float>();
		for (int i = 0; i < 5; i++)
		{
			Run("frames 6");
			seen.Add(torch.intensity);
		}
		// Over 30 frames the torch takes more than two intensities, all between 0 and 1.
		Assert.True(seen.Count > 2 && seen.All(v => v >= 0 && v <= 1));
		Assert.Equal(120, gold.eulerAngles.y, 0);
		// A slow knock leaves the crate; a shot at 20 shatters it.
		var crate = GameObject.Find("Crate");
		var pieces = GameObject.Find("CratePieces").GetComponentsInChildren<Rigidbody>();
		// A bolt moving at 3 leaves the crate standing, while a bolt spawned at its own speed
		// shatters it.
		Spawn(Bolt, 5, 3.5f).rigidbody.velocity = Vector3.forward * 3;
		Run("wait 0.4");
		Assert.True(crate);
		Spawn(Bolt, 5, 3.5f);
		Run("frames 5");
		Assert.False(crate);
		// Some pieces may already be destroyed, so only the live ones must be non-kinematic and
		// visible.
		Assert.All(pieces.Where(p => p), p => Assert.True(!p.isKinematic && p.GetComponent<Renderer>().enabled));
	}

	[Fact]
	public void FencePiecesStandAlongThePointsOnTheGround()
	{
		// Loads the scene alone, without an account or a chosen class.
		Player.Load(1);
		var pieces = GameObject.Find("arrayParent").transform.Cast<Transform>().ToList();
		var posts = pieces.Where(t => t.name == "Post(Clone)").Select(t => t.position).ToList();
		Assert.Equal(4, pieces.Count(t => t.name == "Rail(Clone)"));
		Assert.All(pieces, t => Assert.Equal(0, t.position.y, 3));
		// Five posts every 5 units from -10 to 10, with four rails between them, and every piece
		// at height 0.
		Assert.Equal(new[] { -10f, -5f, 0f, 5f, 10f }, posts.Select(p => Mathf.Round(p.x)).OrderBy(x => x));
	}
}
