/*
 * Swaps an intact object for a pre-built set of fragments when it is hit hard enough. Start
 * parents the fragment prefab to this object and caches its rigidbodies and renderers, including
 * inactive ones. A collision faster than maxImpactForce calls Explode, which detaches the
 * fragments, launches them at the impact velocity and destroys this object.
 */
using UnityEngine;
using System;
[Serializable]
public class ExplodeMesh : MonoBehaviour {
	public Transform explodedPrefab;
	public float maxImpactForce;
	Rigidbody[] smallParts;
	Renderer[] renderers;
	public ExplodeMesh() {
		maxImpactForce = 5;
	}
	public virtual void Start() {
		if (explodedPrefab != null) {
			explodedPrefab.parent = this.transform;
			explodedPrefab.localScale *= this.transform.localScale.x;
			smallParts = explodedPrefab.gameObject.GetComponentsInChildren<Rigidbody>(true);
			renderers = explodedPrefab.gameObject.GetComponentsInChildren<Renderer>(true);
		}
	}
	public virtual void OnCollisionEnter(Collision c) {
		if (c.relativeVelocity.magnitude > maxImpactForce) Explode(c.relativeVelocity);
	}
	public virtual void Explode(Vector3 r) {
		if (explodedPrefab != null) {
			explodedPrefab.parent = this.transform.parent;

			for (int i = 0; i < smallParts.Length; i++) {
				smallParts[i].isKinematic = false;
				smallParts[i].velocity = r;
				// Fragment i is paired with renderer i by index, so both arrays must list the
				// parts in the same order.
				renderers[i].enabled = true;
				Destroy(smallParts[i].gameObject, UnityEngine.Random.Range(0F, 5F));
			}
		}
		Destroy(this.transform.parent.gameObject,10);
		Destroy(this.gameObject);
	}
}
