/*
 * Scrolls a texture vertically on one of two meshes. Each frame offsetY grows by deltaTime/speed,
 * and every time it passes 1 it wraps and the other mesh takes over.
 */
using UnityEngine;

public class MapHauteUVAnimation : MonoBehaviour
{
	public MeshRenderer MeshFirst;
	public MeshRenderer MeshSecond;

	public float speed = 3;

	private bool isPlayMeshFirst = true;
	private float offsetY = 0;
	void Start ()
	{
		
	}
	void Update ()
	{
		// With speed 3, one pass from 0 to 1 takes about three seconds.
		offsetY += (Time.deltaTime / speed);
		if (offsetY > 1) {
			offsetY = 0;
			isPlayMeshFirst = !isPlayMeshFirst;
		}
		if (offsetY < 0) {
			offsetY = 1;
			isPlayMeshFirst = !isPlayMeshFirst;
		}
		if (isPlayMeshFirst) {
			MeshFirst.material.mainTextureOffset = new Vector2 (0, offsetY);
		} else {
			MeshSecond.material.mainTextureOffset = new Vector2 (0, offsetY);
		}
	}
}
