/*
 * Spawns a copy of EffectObjectPrefab as a child of this object, at unit scale and at local offset
 * EffectPos; parenting first makes both values relative to this object.
 */
using UnityEngine;

public class GenRealEffect : MonoBehaviour {
	public GameObject EffectObjectPrefab;
	public Vector3 EffectPos = Vector3.zero;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void ShowEffectObject()
	{
		GameObject effectObject = Instantiate(EffectObjectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        effectObject.transform.parent = transform;
        effectObject.transform.localScale = Vector3.one;
		effectObject.transform.localPosition = EffectPos;
	}
}
