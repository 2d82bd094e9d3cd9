/*
 * Rotates the object around local Z by Angle at Speed, with linear easing, repeating Loops times,
 * and can start on its own in Start.
 */
using DG.Tweening;
using UnityEngine;

public class Rotator : MonoBehaviour 
{ 
	public float Angle; 
	public float Speed;
	public int Loops;
    public bool RotateOnStart;
         
	public Tween Rotate()
	{
		// Duration is |Angle / Speed|; for example, Angle 360 and Speed 90 give 4 seconds per
		// loop, added to the current rotation.
		return transform
			.DOLocalRotate(new Vector3(0, 0, Angle), Mathf.Abs(Angle / Speed), RotateMode.LocalAxisAdd)
			.SetEase(Ease.Linear)
			.SetLoops(Loops);
	}

    private void Start()
    {
        if (RotateOnStart)
        {
            Rotate();
        }
    }
}
