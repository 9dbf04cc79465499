/*
 * Serializable data for playable characters: Character pairs saved CharacterData (an id and an
 * unlock flag) with model and material indices, CharacterObject holds a prefab with its material
 * sets, and CharacterSaveData is the JSON shape that CharacterManager writes and reads.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Character
{
    public CharacterData data;

    public int modelIndex;
    public int matIndex;

    public override string ToString()
    {
        return data.characterID;
    }
}

[System.Serializable]
public class CharacterData
{
    public string characterID;
    public bool unlocked;
}

[System.Serializable]
public class CharacterObject
{
    public GameObject playerGO;
    
    public List<CharacterMat> materials;

    [System.Serializable]
    public class CharacterMat
    {
        public Material bodyMat;
        public Material beardMat;
    }
}


[System.Serializable]
public class CharacterSaveData
{
    public List<CharacterData> allCharacters;
    public string selectedCharacter;
}
