/*
 * Destroys myRoot once it is farther than clearDistance from the player and myBody is seen by no
 * camera, then lowers the manager's human or vehicle count.
 */
using UnityEngine;

public class DestroyGameObject : MonoBehaviour {
	
	public GameObject myRoot;
	public Renderer myBody;
	public bool human;
	public bool vehicle;
	public float clearDistance = 150f;

	void Update () {
		if(!AIContoller.manager.player){
			return;
		}
		if(Vector3.Distance(transform.position, AIContoller.manager.player.transform.position) > clearDistance && !myBody.isVisible){
			Destroy(myRoot);
			
			if(human)
			{
				AIContoller.manager.currentHumans--;
			}

			if(vehicle)
			{
				AIContoller.manager.currentVehicles--;
			}
		}
	}
}
