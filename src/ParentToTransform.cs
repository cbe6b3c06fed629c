using UnityEngine;
/// <summary>
/// Sets the transform of the attached gameobject to be its parent 
/// </summary>
public class ParentToTransform : MonoBehaviour {

    public Transform targetTransform;
	// Use this for initialization
	void Start () {
        gameObject.transform.SetParent(targetTransform);
	}
}
