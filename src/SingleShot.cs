/*
 * Fire shoots only when the fire delay has passed, no reload is running and rounds remain. It then
 * sets the next fire time. With an empty magazine and reserve ammo left, it starts a reload
 * instead.
 */
using UnityEngine;

public class SingleShot : Gun
{
	public override bool Fire(){
		return PumpShot ();
	}

	void FireBullet(){
		FireOneShot ();
		PlayFireSound ();
		showMuzzleFlash ();
	}

	bool PumpShot(){
		if ( nextFireTime < Time.time && !_isReloading && roundsLeft > 0) {
			
			// With pelletCount 0 the i == 0 clause still fires one pellet, and with 8 it fires
			// eight.
			for (int i = 0; i < gunData.pelletCount || i == 0; i++) {
				FireOneShot ();
			}

			PlayFireSound();
			showMuzzleFlash();
			nextFireTime = Time.time + gunData.fireRate;
			return true;
		}else {
			if (roundsLeft <= 0 && ammoReserve > 0 && !_isReloading) {
				weaponObject.Reload ();
			}
		}

		return false;
	}

	bool Single_Shot(){
		if ( nextFireTime < Time.time && !_isReloading && roundsLeft > 0) {
						
			FireBullet ();

			nextFireTime = Time.time + gunData.fireRate;
			return true;
		}else {
			if ( roundsLeft <= 0 && ammoReserve > 0 && !_isReloading) {
				weaponObject.Reload ();
			}
		}

		return false;
	}
}
