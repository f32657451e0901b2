/*
 * Turns the object one degree per frame about z, so speed depends on frame rate.
 */
using UnityEngine;

public class LoadingAnimation : MonoBehaviour
{
	void Start ()
    {
	}
	
	void Update ()
    {
        transform.Rotate(Vector3.back);
	}
}
