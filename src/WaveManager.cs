/*
 * Holds the wave layout, spawns a wave's enemies one per frame through PoolManager, and advances
 * the saved wave once the wave is cleared. State lives in statics: _isSpawning marks a running
 * SpawnWave, _EnemyCount is reset to -1 when a wave ends or is despawned, and _Failed stops
 * UpdateCount from advancing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
[Serializable]public class WaveManager : MonoBehaviour {
	[Serializable]
	public class Wave {
		public Spawn[] Spawns;
	}
	[Serializable]
	public class Spawn {
		public Transform Point;
		public Enemy[] Enemies;
	}
	[Serializable]
	public class Enemy {
		public Transform Prefab;
		public int Count;
		public Enemy() {
			Count = 10;
		}
	}
	public Wave[] Waves;
	[NonSerialized]
	public static WaveManager _Instance;
	[NonSerialized]
	public static int _EnemyCount = -1;
	[NonSerialized]
	public static bool _isSpawning;
	Transform globalParent;
	[NonSerialized]
	public static bool _Failed;
	public virtual void Awake(){
		_Instance = this;
		globalParent = GameObject.Find("DynamicParent").transform;
	}
	public virtual IEnumerator SpawnWave(int w) {
		_Failed = false;
		GameManager._Instance.accountManager.Save();
		_isSpawning = true;
		_EnemyCount = 0;
		// Indices past the list reuse the last wave and add a round for each Waves.Length step
		// down: with 3 waves and w = 7, q runs 7, 4, 1, spawning Waves[2] twice then Waves[1].
		for (int q = w; q >= 0 ; q-=Waves.Length) {
			foreach (Spawn s in Waves[q < Waves.Length?q:Waves.Length - 1].Spawns) {
				Vector3 pos = s.Point.position;
				foreach (Enemy e in s.Enemies) {
					for (int i = 0; i < e.Count; i++) {
						PoolManager.Spawn(e.Prefab,pos,s.Point.rotation);
						yield return null;
					}
				}
			}
		}
		_isSpawning = false;
	}
	public virtual void DespawnAll() {
		while (globalParent.childCount > 0) PoolManager.Despawn(globalParent.GetChild(0));
		_EnemyCount = -1;
	}
	public static void UpdateCount() {_Instance.StartCoroutine(_Instance.UpdateCountFix());}
	public virtual IEnumerator UpdateCountFix() {
		if (_Failed) yield break;
		while (_isSpawning) yield return null;
		if (_EnemyCount == 0 || globalParent.childCount == 0) {
			_EnemyCount = -1;
			GameManager._GlobalSave.Wave = GameManager.CurrentWave + 1;
			GameManager.CurrentWave++;
			GameManager._Instance.accountManager.Save();
		}
	}
}
