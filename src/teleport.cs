/*
 * Trigger pad that sends the avatar to its linked pad. It disarms the destination so the arrival
 * does not teleport back, and the destination is rearmed when something leaves it.
 */
using UnityEngine;

public class teleport : MonoBehaviour {
	
	public bool check;
	private click myclick;
	
	void Start(){
		check = true;
		myclick = GameObject.Find("MainObject").GetComponent<click>();
	}
	
	void OnTriggerEnter(Collider smash){
		if(smash.name == "avatar" & check){
			GameObject tp = myclick.GiveMeLinkedTeleport(gameObject);
			tp.GetComponent<teleport>().check = false;
			StartCoroutine(myclick.TeleportMe(tp.transform.position, tp.transform.eulerAngles.y));
		}
	}
	
	void OnTriggerExit(Collider smash){
		check = true;
	}
}
