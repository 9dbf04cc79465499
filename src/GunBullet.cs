/*
 * Moves a pooled bullet by rigidbody velocity and raycasts ahead on each physics step to detect
 * hits. A hitbox hit applies damage and may show the crosshair hitmarker, and any other hit spawns
 * an impact effect. The bullet despawns on a hit, when it passes its range, or after despawnTime
 * through a timer scheduled on enable. setupBullet must be called after spawning to set velocity,
 * damage and range.
 */
using UnityEngine;
using UnityEngine.UI;

public class GunBullet : MonoBehaviour {

	public float speed = 300;
	private bool isHit;
	private Vector3 shootPosition;
	private Vector3 velocity;
	private Rigidbody myRigid;
	private float damageAmount;
	private TrailRenderer trail;

	[Header("Destroy")]
	public float despawnTime = 5;

	private bool isMultiplayer;
	private Vector3 startingPosition;
	private float bulletRange;

	void Awake(){
		myRigid = GetComponent<Rigidbody> ();
		trail = GetComponent<TrailRenderer> ();

		isMultiplayer = Manager<GameManager>.Instance.isMultiplayer;
	}

	public void Start(){
		
	}

	void Update(){
	}

	void FixedUpdate(){
		if(!isHit){
			RaycastHit hit;
			// The ray length is speed times the step time: at speed 300 and a 0.02 s fixed step it
			// checks 6 units ahead, which covers the distance the bullet moves before the next
			// step.
			if(Physics.Raycast(transform.position, transform.forward, out hit, (speed * transform.forward).magnitude * Time.deltaTime, Manager<ImpactManager>.Instance.bulletLayerMask)){
				

				isHit = true;
				transform.position = hit.point;

				myRigid.velocity = Vector3.zero;
			
				if(hit.transform.CompareTag("Hitbox")){
					Hitbox hitBox = hit.transform.GetComponent<Hitbox>();

					if(hitBox != null && hitBox.Damage(shootPosition, damageAmount)){
						Manager<GameMenu>.GetInstance().crossHair.ShowHitmarker();
					}

				}else{
					Impact(hit);
				}

				// The pending timed despawn must be cancelled, or it would later despawn this
				// object after the pool reuses it.
				CancelInvoke("DestroyBullet");
				DestroyBullet();
			}
		}

		Debug.DrawRay (transform.position, transform.forward * 4f, Color.green);

		if(Vector3.Distance(transform.position, startingPosition) > bulletRange){
			Debug.Log ("Out of range");
			CancelInvoke ("DestroyBullet");
			DestroyBullet ();
		}

	}

	void OnEnable() {
		isHit = false;
		Invoke ("DestroyBullet", despawnTime);
	}

	public void setupBullet(float _damageAmount, Vector3 position, float range) {
		velocity = speed * transform.forward;
		myRigid.velocity = velocity;
		damageAmount = _damageAmount;
		shootPosition = position;
		bulletRange = range;
		startingPosition = transform.position;

		trail.Clear ();
	}

	void OnDisable(){

	}

	void Impact(RaycastHit hit){
		Vector3 impactPoint = hit.point + hit.normal * .01f;

		ImpactManager.SpawnBulletHitEffect(impactPoint, hit.normal, hit.collider.material.name, hit.transform, isMultiplayer);
	}

	void DestroyBullet(){
		PoolManager.Despawn (gameObject);
	}

}
