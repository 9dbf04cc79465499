using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On each character model: where the camera looks from, and the renderers its skin goes on.
/// </summary>
public class CharacterInfo : MonoBehaviour
{
    public Transform cameraTransform;
    public Renderer bodyRenderer;
    public Renderer beardRenderer;

    public void SetSkin(int model, int mat)
    {
        SetSkin(model, mat, -1);
    }

    /// <summary>
    /// Body and beard from CharacterManager.characterObject[model].materials; a beard below 0
    /// takes the skin's own beard.
    /// </summary>
    public void SetSkin(int model, int skin, int beard)
    {
        List<CharacterObject.CharacterMat> mats = Manager<CharacterManager>.GetInstance().characterObject[model].materials;
        bodyRenderer.material = mats[skin].bodyMat;
        if (beardRenderer != null)
        {
            beardRenderer.material = mats[beard >= 0 ? beard : skin].beardMat;
        }
    }

    public void Enable(bool enable)
    {
        gameObject.SetActive(enable);
    }
}
