using UnityEngine;

/// <summary>
/// Removes its object two seconds after its first Update.
/// </summary>
public class MsDestoryObject : MonoBehaviour
{

    // Use this for initialization
    void Start ()
    {
    
    }
	
	// Update is called once per frame
	void Update ()
    {
        Destroy(gameObject, 2f);
    }
}
