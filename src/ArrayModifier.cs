/*
 * Lays copies of the StartEnd and Middle templates along the path through Points. CreateArray
 * removes any earlier "arrayParent" child, makes a fresh one and calls Connect for each
 * consecutive pair of points. Connect can drop both ends onto colliders below them, splits the
 * segment into equal steps no longer than StepDistance, and calls Create for each step. Create
 * places, scales and rotates each copy under arrayParent. Both templates are hidden afterwards.
 */
using System;
using UnityEngine;

[Serializable]
public class ArrayModifier : MonoBehaviour
{
	public Transform[] Points;

	public Transform StartEnd;

	public Transform Middle;

	public float StepDistance = 7f;

	public Vector3 RotationOffset;

	public Vector3 ScaleAxis = new Vector3(1f, 1f, 0f);

	public bool FollowTerrain = true;

	private Transform arrayParent;

	public virtual void CreateArray()
	{
		foreach (Transform child in transform)
		{
			if (child.gameObject.name == "arrayParent")
			{
				UnityEngine.Object.DestroyImmediate(child.gameObject);
			}
		}
		arrayParent = new GameObject("arrayParent").transform;
		arrayParent.parent = transform;
		arrayParent.localPosition = transform.position;
		arrayParent.localScale = Vector3.one;
		int index = 1;
		while (index < Points.Length)
		{
			Connect(Points[index - 1].position, Points[index].position);
			index++;
		}
		if (StartEnd != null)
		{
			StartEnd.gameObject.SetActive(false);
		}
		if (Middle != null)
		{
			Middle.gameObject.SetActive(false);
		}
	}

	public virtual void Connect(Vector3 p1, Vector3 p2)
	{
		// Only the final segment gets a closing StartEnd copy at its far end, so shared interior
		// points are not doubled.
		bool isLast = p2 == Points[Points.Length - 1].position;
		if (FollowTerrain)
		{
			RaycastHit raycastHit = default(RaycastHit);
			// The ray starts 1000 above the point and travels 1000, so it reaches no lower than
			// the point's own height; with no hit the point stays unchanged.
			if (Physics.Raycast(p1 + Vector3.up * 1000f, -Vector3.up, out raycastHit, 1000f))
			{
				p1 = raycastHit.point;
			}
			if (Physics.Raycast(p2 + Vector3.up * 1000f, -Vector3.up, out raycastHit, 1000f))
			{
				p2 = raycastHit.point;
			}
		}
		float distance = (p2 - p1).magnitude;
		// Example: distance 17 and StepDistance 7 give 3 steps of about 5.67 each.
		float steps = Mathf.Ceil(distance / StepDistance);
		float stepLength = distance / steps;
		int i;
		for (i = 0; i < steps; i++)
		{
			if (StartEnd != null)
			{
				Create(p1, p2, StartEnd, i, stepLength);
			}
			if (Middle != null)
			{
				Create(p1, p2, Middle, i, stepLength);
			}
		}
		// After the loop i equals steps, so this copy lands on p2.
		if (StartEnd != null && isLast)
		{
			Create(p1, p2, StartEnd, i, stepLength);
		}
	}

	public virtual void Create(Vector3 p1, Vector3 p2, Transform t, float step, float stepDist)
	{
		Transform instance = UnityEngine.Object.Instantiate(t, p1, Quaternion.identity) as Transform;
		instance.localPosition += (p2 - p1).normalized * (step * stepDist);
		instance.parent = arrayParent;
		// Continuing the example, 5.67 / 7 is about 0.81, applied only on axes whose ScaleAxis
		// component is exactly 1.
		float scaleFactor = stepDist / StepDistance;
		instance.localScale = new Vector3(ScaleAxis.x == 1 ? t.localScale.x * scaleFactor : t.localScale.x, ScaleAxis.y == 1 ? t.localScale.y * scaleFactor : t.localScale.y, ScaleAxis.z == 1 ? t.localScale.z * scaleFactor : t.localScale.z);
		instance.localEulerAngles = Quaternion.LookRotation(p2 - p1, Vector3.up).eulerAngles + t.localEulerAngles + RotationOffset;
		instance.gameObject.SetActive(true);
	}
}
