/*
 * Animation event hook: 0 clears the avatar's isanimating flag, and any other value sets it.
 */
using UnityEngine;

public class listener : MonoBehaviour {
	
	public void Animazioneincorso(int set){
		GameObject.Find("avatar").GetComponent<avatarscript>().isanimating = (set == 0) ? false : true;
	}
	
}
