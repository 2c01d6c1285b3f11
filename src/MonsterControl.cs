/*
 * Plays monster animations from the keyboard: while A, B, C or D is held, it sets the idle flag or
 * the attack, die or hit trigger on every frame.
 */
using UnityEngine;

public class MonsterControl : MonoBehaviour {

    public Animator _anim;
	// Use this for initialization
	void Start () {
        _anim = this.GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKey(KeyCode.A)) 
        {
            _anim.SetBool("Idle", true);
        }
        if (Input.GetKey(KeyCode.B))
        {
            _anim.SetTrigger("Attack");
        }
        if (Input.GetKey(KeyCode.C))
        {
            _anim.SetTrigger("Die");
        }
        if (Input.GetKey(KeyCode.D))
        {
            _anim.SetTrigger("Hit");
        }
	}
}
