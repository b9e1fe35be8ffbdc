// Stand-in for Unity's DepthOfFieldEffect image effect, read and set by DOFGui: only its focus values.
using UnityEngine;

public class DepthOfFieldEffect : MonoBehaviour
{
	public float focalDistance = 5f;
	public float focalRange = 10f;
}
