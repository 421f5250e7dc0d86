/*
 * Checks that the pool reuses despawned objects: one bolt is spawned, despawned and spawned again
 * at a new height, and must come back as the same reactivated Transform.
 */
using UnityEngine;
using Xunit;

public class PoolingTests : Play
{
	static Transform Bolt() => GameManager._Instance.Mage.GetComponent<CharacterShooting>().MainProjectile.Prefab;

	[Fact]
	public void SpawnReusesADespawnedObject()
	{
		Player.Load(1);
		var first = PoolManager.Spawn(Bolt(), Vector3.up, Quaternion.identity);
		Assert.True(first.gameObject.activeSelf);
		PoolManager.Despawn(first);
		Assert.False(first.gameObject.activeSelf);
		var second = PoolManager.Spawn(Bolt(), Vector3.up * 2, Quaternion.identity);
		Assert.Same(first, second);
		Assert.Equal(2, second.position.y, 3);
	}
}
