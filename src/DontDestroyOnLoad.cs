/*
 * Keeps this object alive across scene loads instead of destroying it.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour {
	void Awake(){
		DontDestroyOnLoad(this);
	}
}
