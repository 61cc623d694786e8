/*
 * Reacts to a caught kid: after a 0.1-second wait it fires the Animator's bounce trigger and, if
 * any door clips are set, plays a random one through the truck mixer group.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class IceTruck : MonoBehaviour {
	public  List<AudioClip> bruitsPorte;

	Animator animator;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
	}
	
	public void KidCatched() {
		StartCoroutine(CoroutineKidCatched());
	}

	IEnumerator CoroutineKidCatched() {
		yield return new WaitForSeconds(0.1f);
		animator.SetTrigger("bounce");
        if (bruitsPorte.Count > 0)
        {
            GameAudio.GetGameAudio().PlayTruck(bruitsPorte[Random.Range(0, bruitsPorte.Count)]);
        }
	}
}
