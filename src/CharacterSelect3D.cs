using UnityEngine;
using System.Collections.Generic;

public class CharacterSelect3D : MonoBehaviour
{
    public Material lockedCharacterMaterial;
    public Shader lockedCharacterShader_Texture;

    public GameObject characterHolder;                      // Holder for the character that gets displayed on the edit screen
    public GameObject racketHolder;                         // Transform the racket gets parented under to display on the edit screen
    public GameData.CharacterData currentCharacter = null;  // Current character data
    public GameData.RacketData currentRacket = null;        // Current racket data
    public GameData.HatData currentHat = null;              // Current hat data

    /// <summary>
    /// Data wrangler class for character, racket & hat mesh data
    /// </summary>
    class MeshData
    {
        public GameObject mesh;

        private Dictionary<MeshRenderer, Material[]> originalMaterials;
        private Dictionary<SkinnedMeshRenderer, Material[]> originalMaterialsSkinned;

        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="target">Target mesh game object</param>
        /// <param name="holder">Holder the target will be located under</param>
        public MeshData(GameObject target, GameObject holder)
        {
            mesh = target;

            // Set holder
            mesh.transform.SetParent(holder.transform, false);

            // Cache material data
            TennisUtils.CacheMaterials(mesh, ref originalMaterials, ref originalMaterialsSkinned);

            // Set the mesh to the layer associated with the holder
            UnityUtil.SetLayerRecursive(mesh, holder);
        }

        /// <summary>
        /// Set the locked state of the mesh
        /// </summary>
        /// <param name="locked">Locked state</param>
        /// <param name="mat">Locked material</param>
        /// <param name="shader">Locked shader</param>
        public void SetLockedState(bool locked, Material mat, Shader shader)
        {
            TennisUtils.SetLockedMaterials(locked, originalMaterials, originalMaterialsSkinned, mat, shader);
        }
    }

    // Cached mesh data for objects
    private Dictionary<GameData.CharacterData, MeshData> characterMeshes;
    private Dictionary<GameData.RacketData, MeshData> racketMeshes;
    private Dictionary<GameData.HatData, MeshData> hatMeshes;
    private GameObject itemContainer = null;
    private bool hasLoaded = false;

    // Use this for initialization
    public void Awake ()
    {
        itemContainer = new GameObject("item_container");
        itemContainer.SetActive(false);
        itemContainer.layer = characterHolder.layer;

        characterMeshes = new Dictionary<GameData.CharacterData, MeshData>();
        racketMeshes = new Dictionary<GameData.RacketData, MeshData>();
        hatMeshes = new Dictionary<GameData.HatData, MeshData>();
    }

    /// <summary>
    /// Performs a one-time initialisation of character data. This is to speed up loading times of the character select screen
    /// but limits us from changing the actual character model during the current session (unless we say otherwise).
    /// </summary>
    public void PerformOneTimeInitialisation()
    {
        if (hasLoaded)
        {
            return;
        }

        // Character Data
        foreach (GameData.CharacterData d in GameData.instance.orderedCharacters)
        {
            characterMeshes.Add(d, new MeshData((GameObject)GameObject.Instantiate(d.prefab), itemContainer));
        }

        // Racket Data
        foreach (GameData.RacketData d in GameData.instance.orderedRackets)
        {
            racketMeshes.Add(d, new MeshData((GameObject)GameObject.Instantiate(d.prefab), itemContainer));
        }

        // Hat Data
        foreach (GameData.HatData d in GameData.instance.orderedHats)
        {
            hatMeshes.Add(d, new MeshData((GameObject)GameObject.Instantiate(d.prefab), itemContainer));
        }

        // Set the currently selected character & racket meshes
        SetCharacter(GameData.SelectedCharacter(), false);
        SetRacket(GameData.SelectedRacket(), false);
        SetHat(GameData.SelectedHat(), false);

        hasLoaded = true;
    }

    /// <summary>
    /// Sets the current character based on the passet data
    /// </summary>
    /// <param name="character">New character data</param>
    /// <param name="force">Force even if already set</param>
    public void SetCharacter(GameData.CharacterData character, bool force = false)
    {
        if (currentCharacter != character || force)
        {
            // Move previous character back into the item container
            if (currentCharacter != null)
            {
                characterMeshes[currentCharacter].mesh.transform.SetParent(itemContainer.transform, false);
            }

            // Set the new character holder transform and initialise
            characterMeshes[character].mesh.transform.SetParent(characterHolder.transform, false);
            characterMeshes[character].SetLockedState(!GameData.IsCharacterUnlocked(character.identifier), lockedCharacterMaterial, lockedCharacterShader_Texture);
            currentCharacter = character;

            // If there's a hat on, attach it to the new mesh
            if (currentHat != null)
            {
                AddHat(currentCharacter, currentHat);
            }
        }
    }

    /// <summary>
    /// Sets the currently selected racket based on the passed data
    /// </summary>
    /// <param name="racket">New racket data</param>
    /// <param name="force">Force even if already set</param>
    public void SetRacket(GameData.RacketData racket, bool force = false)
    {
        if (currentRacket != racket || force)
        {
            // Move previous character back into the item container
            if (currentRacket != null)
            {
                racketMeshes[currentRacket].mesh.transform.SetParent(itemContainer.transform, false);
            }

            // Set the new character holder transform and initialise
            racketMeshes[racket].mesh.transform.SetParent(racketHolder.transform, false);
            racketMeshes[racket].SetLockedState(!GameData.IsRacketUnlocked(racket.identifier), lockedCharacterMaterial, lockedCharacterShader_Texture);
            currentRacket = racket;
        }
    }

    /// <summary>
    /// Sets the currently selected character hat based on the passed data
    /// </summary>
    /// <param name="hat">New hat data</param>
    /// <param name="force">Force even if already set</param>
    public void SetHat(GameData.HatData hat, bool force = false)
    {
        if ((currentHat == hat) && !force)
        {
            return;
        }
        
        // Remove old hat
        if (currentHat != null)
        {
            hatMeshes[currentHat].mesh.transform.SetParent(itemContainer.transform, false);      
        }
        
        // Set the new hat holder transform and initialise
        if (hat != null)
        {
            AddHat(currentCharacter, hat);
        }

        currentHat = hat;        
    }

    private void AddHat(GameData.CharacterData character, GameData.HatData hat)
    {
        // Find hat transform on the specified character
        string holderTransform = hat.isHeadband ? "Headband_Transform" : "Hat_Transform";
        GameObject hatHolder = UnityUtil.FindChild(characterMeshes[character].mesh.transform, holderTransform);

        if (hatHolder != null)
        {
            hatMeshes[hat].mesh.transform.SetParent(hatHolder.transform, false);
            hatMeshes[hat].SetLockedState(!GameData.IsHatUnlocked(hat.identifier), lockedCharacterMaterial, lockedCharacterShader_Texture);
        }
    }

    /// <summary>
    /// Returns the combined rating for a character's combination of (character + racket + hat)
    /// </summary>
    /// <returns>Rating</returns>
    public int CalcCurrentRating()
    {
        PlayerStats tempStats = new PlayerStats(currentCharacter, currentRacket, currentHat, GameData.GetExpLevel(currentCharacter), false);
        return tempStats.rating;
    }

}
