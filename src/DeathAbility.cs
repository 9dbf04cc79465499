/*
 * Plays the death animation. On enable it switches the camera to deathCam, turns hand IK off,
 * clears Aiming and crossfades to the death state on layer 1. On disable it snaps back to the base
 * movement state and turns IK on again if it was on before.
 */
using UnityEngine;

public class DeathAbility : Ability 
{
    public Vector3 deathCam;

    /// <summary>
    /// Records whether IK was on at death so disable only turns on IK that was on before.
    /// </summary>
    private bool hadIk = false;

    protected override void AbilityEnabled()
    {
        cameraRig.SetCameraOffset(deathCam);

        if (motionController.useIk == true)
        {
            hadIk = true;
            motionController.UseHand_IK(false);
        }

        motionController.UseHand_IK(false);

        motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, false);

        motionController.crossFade(Manager<MecanimHashHandler>.GetInstance().DeathAnim(), 0.2f, 1);
    }

    protected override void AbilityDisabled()
    {
        motionController.crossFade(Manager<MecanimHashHandler>.GetInstance().getMovementState(MecanimHashHandler.MoveState.baseState), 0.0f, 1);

        if (hadIk == true)
        {
            motionController.UseHand_IK(true);
            hadIk = false;
        }
    }
}
