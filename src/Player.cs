using UnityEngine;

/// <summary>
/// Holds no state and defines no behaviour.
/// </summary>
public class Player : MonoBehaviour {
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
