/*
 * Tracks a gun's clip and reserve ammo and turns each shot into a hit or a pooled bullet.
 * FireOneShot first raycasts just around the muzzle. If nothing is there, it aims from the screen
 * centre with random spray and spawns a bullet. After the shot it spends a round, kicks and shakes
 * the camera, updates the crosshair and ammo UI, and asks weaponObject to reload when the clip
 * runs dry. Reload only works after InitializeWeapon has set the owner and swapped in gunData from
 * WeaponManager. Start fills the clip and reserve from whichever gunData is assigned at that time.
 */
using UnityEngine;
using System.Collections;

public class Gun : MonoBehaviour
{

	[Header ("Weapon Data")]
	public gunData gunData;
	public Vector3 shakeForce;

	[Header ("Sound")]
	[Space (5)]
	public AudioClip fireSound;

	[Header ("Muzzle")]
	[Space (5)]
	public GameObject MuzzleGo;
	[Space (2)]
	public SpriteRenderer muzzleFlash;
	public SpriteRenderer sideMuzzle;
	public SpriteRenderer topMuzzle;
	[Space (3)]
	public Sprite[] randomMuzzleSideSprite;
	public Sprite[] randomMuzzleSprite;

	[Header ("Gameobject")]
	[Space (5)]
	public GameObject bullet;
	protected Transform myTransform;
	protected WeaponObject weaponObject;
	protected PlayerController playerController;
	protected MotionController motionController;

	private Transform shootPoint;
	protected Weapon weapon;
	public int roundsLeft;
	public int ammoReserve;
	public bool isPrimary = true;
	private float checkLength = 2;

	// state
	protected bool initialize;
	protected bool selected;
	protected float nextFireTime;
	protected bool _isReloading;
	protected AudioSource audioSource;
	private bool isMultiplayer;
	private bool isMine;

	/// <summary>
	/// Integer division turns rounds into shots, so pelletCount must be nonzero; for example, 16
	/// rounds with 8 pellets gives 2.
	/// </summary>
	protected virtual int currRoundsLeft {
		get{ return roundsLeft / this.gunData.pelletCount; }
	}

	protected virtual int maxRoundsLeft {
		get{ return ammoReserve / this.gunData.pelletCount; }
	}

	protected void Awake ()
	{
		audioSource = GetComponent<AudioSource> ();
		audioSource.clip = fireSound;
		shootPoint = MuzzleGo.transform;
		isMultiplayer = Manager<GameManager>.Instance.isMultiplayer;
	}

	protected virtual void Start ()
	{
		roundsLeft = this.gunData.roundsPerClip;
		ammoReserve = this.gunData.ammoReserve;
		// With a unit forward vector this is 0.75 + 0.2 = 0.95, so a ray cast from 0.75 behind the
		// muzzle reaches about 0.2 past it.
		checkLength = Mathf.Abs ((shootPoint.position + transform.forward * 0.75f - shootPoint.position).magnitude) + 0.2f;
		MuzzleGo.SetActive (false);
	}

	#region abstract

	public virtual bool Fire ()
	{
		return false;
	}

	#endregion
	void Update ()
	{

	}

	#region Animation

	public void proxyFire ()
	{
		PlayFireSound ();
		showMuzzleFlash ();
	}

	public virtual void syncFire ()
	{
		PlayFireSound ();
		showMuzzleFlash ();
	}

	public void PlayFireSound ()
	{
		SoundManager.PlaySound (audioSource);
	}

	#endregion

	protected virtual void FireOneShot ()
	{
		if (roundsLeft > 0) {
			RaycastHit shotFromShootPointHit, shotFromCameraHit;

			// A hit this close, such as a wall touching the barrel, is handled on the spot and no
			// bullet is spawned.
			if (Physics.Raycast (shootPoint.position - shootPoint.forward * 0.75f, shootPoint.forward, out shotFromShootPointHit,
				    checkLength, Manager<ImpactManager>.Instance.bulletLayerMask)) {
				LocalHit (shotFromShootPointHit);
				Debug.DrawRay (shootPoint.position - shootPoint.forward * 0.75f, shootPoint.forward * checkLength, Color.green, 1);
			} else {
				Debug.DrawRay (shootPoint.position - shootPoint.forward * 0.75f, shootPoint.forward * checkLength, Color.red, 1);
				Vector3 sprayDir = SprayDirection ();
				// The spray is added in pixels to the screen centre, so the aim ray leans off the
				// crosshair.
				Ray ray = Camera.main.ScreenPointToRay (new Vector3 (Screen.width / 2f, Screen.height / 2f, 0f) + sprayDir);
				Transform farAimTarget = null;
				Vector3 bulletDir = Vector3.zero;
				// Within 40 units the bullet flies from the muzzle toward the camera's hit point;
				// otherwise it flies toward the far aim target, offset by spray in that target's
				// local space.
				if (Physics.Raycast (ray, out shotFromCameraHit, 40, Manager<ImpactManager>.Instance.bulletLayerMask)) {
					bulletDir = (shotFromCameraHit.point - shootPoint.position).normalized;
				} else {
					farAimTarget = CameraRig.GetInstance ().getFarAimTarget ();
					Vector3 sprayedPoint = farAimTarget.localPosition + sprayDir;
					bulletDir = (farAimTarget.TransformPoint (sprayedPoint) - shootPoint.position).normalized;
				}

				Quaternion bulletRotation = Quaternion.LookRotation (bulletDir);
				Transform _bullet = PoolManager.Spawn (bullet, shootPoint.position, bulletRotation).transform;

				// bullet
				GunBullet _b = _bullet.GetComponent<GunBullet> ();
				_b.setupBullet (this.gunData.weaponDamage, myTransform.position, this.gunData.range);
			}

			// A round is spent on both paths, including the close-hit path that spawns nothing.
			roundsLeft--;
			CameraRig.GetInstance ().Kick (this.gunData.kickAmount);
			CameraRig.GetInstance ().Shake (shakeForce);

			// update cross hair shoot UI feeback		
			Manager<GameMenu>.GetInstance ().crossHair.Shoot ();
			Manager<SlideSelector>.GetInstance ().UpdateCurrAmmo (currRoundsLeft);

			// reload automatically when the clip is empty
			if (roundsLeft <= 0 && ammoReserve > 0) {
				weaponObject.Reload ();
			}
		}
	}

	/// <summary>
	/// hit based on local player
	/// </summary>
	/// <param name="hit">Hit.</param>
	private void LocalHit (RaycastHit hit)
	{
		// Hits on "Hitbox" colliders produce no impact effect here.
		if (hit.transform.tag == "Hitbox") {
		} else {
			LocalImpact (hit);
		}
	}


	private void LocalImpact (RaycastHit hit)
	{
		// instantiate bullet hit effect prefab
		Vector3 hitPoint = hit.point + hit.normal * 0.01f;
		ImpactManager.SpawnBulletHitEffect (hitPoint, hit.normal, hit.collider.material.name, hit.transform, isMultiplayer);
	}

	public void cancelReload ()
	{
		// Stopping by string name only cancels coroutines that were started by name, which
		// ReloadGun does.
		StopCoroutine ("Reload");
		this._isReloading = false;
	}

	public void ReloadGun ()
	{
		StopCoroutine ("Reload");
		StartCoroutine ("Reload");
	}

	public bool canReload ()
	{
		return !_isReloading && ammoReserve > 0 && roundsLeft < this.gunData.roundsPerClip;
	}

	public bool isReloading ()
	{
		return this._isReloading;
	}

	protected virtual IEnumerator Reload ()
	{
		// When it exits here, weaponObject.Reloaded is not called.
		if (!initialize || _isReloading) {
			yield break;
		}

		if (ammoReserve > 0) {
			this._isReloading = true;
			// Example: clip 30, 12 left, reserve 10 gives a need of 18, which is clamped to 10,
			// leaving 22 in the clip and 0 in reserve.
			int roundsNeeded = this.gunData.roundsPerClip - roundsLeft;
			yield return new WaitForSeconds (this.gunData.reloadTime);
			if (ammoReserve < roundsNeeded) {
				roundsNeeded = ammoReserve;
			}
			roundsLeft += roundsNeeded;
			ammoReserve -= roundsNeeded;
			Manager<SlideSelector>.GetInstance ().UpdateAmmo (currRoundsLeft, maxRoundsLeft);
		}

		// Runs even when there was no reserve, so the owner is told the reload is finished either
		// way.
		weaponObject.Reloaded ();
		this._isReloading = false;
	}

	private Vector3 SprayDirection ()
	{
		// Assigning to a Vector2 drops z. The spray is scaled by 50*(1-accuracy): accuracy 0.8
		// allows up to 10 pixels, and accuracy 1 gives none.
		Vector2 sprayDir = Random.insideUnitSphere;
		Vector3 sprayAmount = new Vector3 (sprayDir.x, sprayDir.y);
		return sprayAmount * (50f - (50f * this.gunData.accuracy));
	}

	protected void showMuzzleFlash ()
	{
		// A coroutine cannot start on an inactive object.
		if (gameObject.activeInHierarchy) {
			StartCoroutine ("MuzzleFlash");
		} else {
			Debug.Log("Object is disabled");
		}
	}

	private IEnumerator MuzzleFlash ()
	{
		muzzleFlash.sprite = randomMuzzleSprite [Random.Range (0, randomMuzzleSprite.Length)];
		sideMuzzle.sprite = randomMuzzleSideSprite [Random.Range (0, randomMuzzleSideSprite.Length)];
		topMuzzle.sprite = randomMuzzleSideSprite [Random.Range (0, randomMuzzleSideSprite.Length)];
		MuzzleGo.SetActive (true);
		// 0.004 seconds is shorter than a frame, so the flash lasts about one frame.
		yield return new WaitForSeconds (0.004f);
		MuzzleGo.SetActive (false);
	}

	public void ResetWeapon ()
	{
		if (_isReloading) {
			cancelReload ();
		}
		// Any reload in progress is cancelled first, so it cannot add rounds after the refill.
		roundsLeft = this.gunData.roundsPerClip;
		ammoReserve = this.gunData.ammoReserve;
	}

	public void Select (bool _select)
	{
		selected = _select;
		// Only the owning player's HUD shows this gun's ammo.
		if (selected && isMine) {
			Manager<SlideSelector>.GetInstance ().UpdateAmmo (currRoundsLeft, maxRoundsLeft);
			Manager<SlideSelector>.GetInstance ().ShowAmmoCount (true);
		}
	}

	public void Deselect ()
	{
		selected = false;
	}

	public void InitializeWeapon (WeaponObject _itemProxy, Transform _myTransform, int wepIndex, bool _isMine)
	{
		weaponObject = _itemProxy;
		myTransform = _myTransform;
		this.isMine = _isMine;
		// wepIndex indexes the primary or secondary list depending on isPrimary, and this replaces
		// any gunData set earlier.
		this.gunData = isPrimary ? Manager<WeaponManager>.GetInstance ().primaryWeapons [wepIndex].GunData : Manager<WeaponManager>.GetInstance ().secondaryWeapons [wepIndex].GunData;
		initialize = true;
	}
}
