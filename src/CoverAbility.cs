using UnityEngine;

/// <summary>
/// Every hook is empty and AbilityCheck returns false, so activating this ability changes nothing
/// each frame.
/// </summary>
public class CoverAbility : Ability {

    /// <summary>
    /// called when this ability is initialized
    /// </summary>
    protected override void Init()
    {
    }

    /// <summary>
    /// called once a frame to check if ability can be used
    /// </summary>
    protected override void AbilityChecker()
    {
    }

    /// <summary>
    /// called at fixed intervals
    /// </summary>
    protected override void FixedUpdateAbility()
    {
    }

    /// <summary>
    /// called once a frame
    /// </summary>
    protected override void UpdateAbility()
    {
    }

    /// <summary>
    /// called every frame after all other updates
    /// </summary>
    protected override void LateUpdateAbility()
    {
    }
    
    /// <summary>
    /// called when this ability is enabled
    /// </summary>
    protected override void AbilityEnabled()
    {
    }

    /// <summary>
    /// called when this ability is disabled
    /// </summary>
    protected override void AbilityDisabled()
    {
       
    }
}
