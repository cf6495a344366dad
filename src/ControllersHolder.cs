/*
 * Keeps its game object alive across scene loads and resets its local position on wake.
 */
using UnityEngine;

public class ControllersHolder : MonoBehaviour {

	void Awake () {
        DontDestroyOnLoad(this.gameObject);
        this.gameObject.transform.localPosition = Vector3.one;      // to prevent weird camera movement from game field when start level.
	}
	
}
