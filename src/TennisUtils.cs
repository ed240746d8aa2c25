using System.Collections.Generic;
using PigeonCoopToolkit.Effects.Trails;
using UnityEngine;

/// <summary>
/// Static utility functions for placing items on the selection UI
/// </summary>
public class TennisUtils
{
    /// <summary>
    /// Create and place a character on the selection UI (ie from setting selected character)
    /// </summary>
    public static GameObject AddCharacterToUI(GameData.CharacterData characterData, GameData.HatData hatData, GameObject uiContainer)
    {
        var instance = GameObject.Instantiate(characterData.prefab);
        instance.transform.SetParent(uiContainer.transform, false);

        if (hatData != null)
        {
            var hatTransformName = hatData.isHeadband ? "Headband_Transform" : "Hat_Transform";
            var hatTransform = UnityUtil.FindChild(instance.transform, hatTransformName);

            if (hatTransform != null)
            {
                var hatInstance = GameObject.Instantiate(hatData.prefab);
                hatInstance.transform.SetParent(hatTransform.transform, false);
            }
        }

        UnityUtil.SetLayerRecursive(instance, uiContainer);

        return instance;
    }

    /// <summary>
    /// Create and place a racket "UI mode" on the selection UI (ie from setting selected racket)
    /// </summary>
    public static GameObject AddRacketToUI(GameData.RacketData racketData, GameObject uiContainer, bool removeEffects = true)
    {
        var instance = GameObject.Instantiate(racketData.prefab);
        instance.transform.SetParent(uiContainer.transform, false);
        UnityUtil.SetLayerRecursive(instance, uiContainer);

        if (removeEffects)
        {
            var trails = instance.GetComponentsInChildren<PigeonCoopToolkit.Effects.Trails.TrailRenderer_Base>(true);

            foreach (var trail in trails)
            {
                trail.enabled = false;
            }
        }


        return instance;
    }

    /// <summary>
    /// Create and place a hat on the selection UI (ie from setting selected hat)
    /// </summary>
    public static GameObject AddHatToUI(GameData.HatData hatData, GameObject uiContainer, bool removeEffects = true)
    {
        return AddHatToUI(hatData.prefab, uiContainer, removeEffects);
    }

    /// <summary>
    /// Create and place a hat on the selection UI (ie from setting selected hat)
    /// </summary>
    public static GameObject AddHatToUI(GameObject prefab, GameObject uiContainer, bool removeEffects = true)
    {
        var instance = GameObject.Instantiate(prefab);

        //we need this locator to move the hat to be appropriate on the character in the UI, we were placing sometimes incorrectly
        var locator = UnityUtil.FindChild(instance.transform, "Hat_Locator");

        if (locator != null)
        {
            var position = locator.transform.position;
            var rotation = locator.transform.rotation;
            var scale = locator.transform.localScale;
            
            instance.transform.SetParent(uiContainer.transform, false);
            instance.transform.localPosition = -position;
            instance.transform.localRotation = rotation;
            instance.transform.localScale = scale;
        }
        else
        {
            instance.transform.SetParent(uiContainer.transform, false);
        }

        UnityUtil.SetLayerRecursive(instance, uiContainer);

        if (removeEffects)
        {
            var trails = instance.GetComponentsInChildren<PigeonCoopToolkit.Effects.Trails.TrailRenderer_Base>(true);

            foreach (var trail in trails)
            {
                trail.enabled = false;
            }

            //find any particle effects and disable them.
            var particles = instance.GetComponentsInChildren<ParticleSystem>(true);
            foreach (var particle in particles)
            {
                particle.gameObject.SetActive(false);
            }
        }


        return instance;
    }

    /// <summary>
    /// Cache m/skin materials
    /// </summary>
    public static void CacheMaterials(GameObject instance, ref Dictionary<MeshRenderer, Material[]> materials, ref Dictionary<SkinnedMeshRenderer, Material[]> skinnedMaterials)
    {
        materials = new Dictionary<MeshRenderer, Material[]>();
        skinnedMaterials = new Dictionary<SkinnedMeshRenderer, Material[]>();

        var meshes = instance.GetComponentsInChildren<MeshRenderer>(true);
        foreach (var mesh in meshes)
        {
            materials[mesh] = mesh.materials;
        }

        var skins = instance.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        foreach (var skin in skins)
        {
            skinnedMaterials[skin] = skin.materials;
        }
    }

    /// <summary>
    /// Set all objects in the dictionary to use locked materials or original materials
    /// </summary>
    public static void SetLockedMaterials(bool locked, Dictionary<MeshRenderer, Material[]> materials, Dictionary<SkinnedMeshRenderer, Material[]> skinnedMaterials, Material lockedMaterial, Shader lockedShader_Texture)
    {
        if (materials == null || skinnedMaterials == null)
        {
            return;
        }

        if (locked)
        {
            foreach (var mesh in materials)
            {
                mesh.Key.materials = GenerateLockedMaterialList(mesh.Key.materials, lockedMaterial, lockedShader_Texture);
            }
            foreach (var mesh in skinnedMaterials)
            {
                mesh.Key.materials = GenerateLockedMaterialList(mesh.Key.materials, lockedMaterial, lockedShader_Texture);
            }
        }
        else
        {
            foreach (var mesh in materials)
            {
                mesh.Key.materials = mesh.Value;
            }
            foreach (var mesh in skinnedMaterials)
            {
                mesh.Key.materials = mesh.Value;
            }
        }

    }

    private static Material[] GenerateLockedMaterialList(Material[] src, Material lockedMaterial, Shader lockedShader_Texture)
    {
        var dest = new Material[src.Length];

        for (var i = 0; i < src.Length; i++)
        {
            if (src[i].HasProperty("_Diffuse") && src[i].GetTexture("_Diffuse") != null)
            {
                dest[i] = new Material(src[i]);
                dest[i].shader = lockedShader_Texture;
            }
            else
            {
                dest[i] = lockedMaterial;
            }
        }

        return dest;
    }
}
