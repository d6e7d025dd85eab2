using UnityEngine;

/* ATTENTION: Unused methods might need to be removed if changing this script to anything that is not a monobehavior */
public class Attackable : MonoBehaviour {

	/* enemies, friendlies, only things that can be killed / physically interacted with*/
	
	public virtual void Kill () {
	}
}
