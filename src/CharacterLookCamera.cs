using UnityEngine;
using TabTale;


public class CharacterLookCamera : MonoBehaviour
{

	void Start()
	{
	
	}
    // Update is called once per frame
    void Update()
    {
        // LookAt takes a world point, so this only faces the camera when its local position
        // matches its world position.
        transform.LookAt(Camera.main.transform.localPosition);            
    }
}
