using UnityEngine;

public class MsBullet : MonoBehaviour {

    // Use this for initialization
    void Start () {
        // Lives at most half a second, about 50 units at the speed below.
        Destroy(gameObject,0.5f);
    }

    // Update is called once per frame
    void Update ()
    {
        transform.Translate(Vector3.forward * 100 * Time.deltaTime);
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("bulletMask"))
        {
            Destroy(gameObject);
        }
    }

}
