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
        transform.LookAt(Camera.main.transform.position);            
    }
}
