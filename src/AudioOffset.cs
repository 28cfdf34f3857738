/*
 * Seeds Unity's random generator, then starts this object's audio after a 0–1.5 second delay.
 */
using UnityEngine;
using System.Collections;

public class AudioOffset : MonoBehaviour {

IEnumerator    Start () {
        Random.seed = System.DateTime.Now.Millisecond + GetInstanceID();
        yield return new WaitForSeconds (Random.Range(0f, 1.5f));
        audio.Play ();
    }
}
