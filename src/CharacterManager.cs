/*
 * Tracks which characters the player owns and which one is selected. ManagerAwake indexes the
 * Inspector list allCharacters into a dictionary keyed by character id, and both hold the same
 * Character objects, so a change made through either one shows in the other. Selecting or buying a
 * character saves through UserManager with SaveType.CHARDATA, and the JSON from getNewData or
 * getSaveData is what LoadData reads back. A finished rewarded ad can also unlock a character.
 */
using UnityEngine;
using System.Collections.Generic;
using EasyEditor;
using UnityEngine.Advertisements;

public class CharacterManager : Manager<CharacterManager>
{
    [Space(2f)]
    public List<Character> allCharacters;

    [Space(3f)]
    [Header("Models")]
    public List<CharacterObject> characterObject;

    /// <summary>
    /// Character ids must be unique: Dictionary.Add throws ArgumentException on a duplicate key
    /// during ManagerAwake.
    /// </summary>
    Dictionary<string, Character> _allCharacters;

    public int characterCost = 1000;

    public string selectedCharacter = string.Empty;
    /// <summary>
    /// -1 means no character is selected.
    /// </summary>
    public int selectedIndex = -1;

    protected override void ManagerAwake()
    {
        _allCharacters = new Dictionary<string, Character>();
        for(int i = 0; i < allCharacters.Count; i++)
        {
            _allCharacters.Add(allCharacters[i].data.characterID,allCharacters[i]);
        }
    }

    /// <summary>
    /// An unknown id returns false; for a known id this amounts to comparing _id with
    /// selectedCharacter.
    /// </summary>
    public bool isSelected(string _id)
    {
        if (_allCharacters.ContainsKey(_id))
        {
            return _allCharacters[_id].data.characterID == selectedCharacter;
        }
        else
        {
            return false;
        }
    }
    public bool isUnlocked(string _id)
    {
        if (_allCharacters.ContainsKey(_id))
        {
            return _allCharacters[_id].data.unlocked;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// index must be a valid position in allCharacters. A locked character returns false and leaves
    /// the selection unchanged; a successful selection is saved right away.
    /// </summary>
    public bool SelectCharacter(int index)
    {
        if (!allCharacters[index].data.unlocked)
        {
            return false;
        }
        else
        {
            selectedCharacter = allCharacters[index].data.characterID;
            selectedIndex = index;

            Manager<UserManager>.GetInstance().SaveData(SaveType.CHARDATA);
            return true;
        }
    }
    /// <summary>
    /// Returns false if the character is already owned or unaffordable; otherwise it unlocks,
    /// deducts characterCost coins (1000 by default) and saves.
    /// </summary>
    public bool BuyCharacter(int index)
    {
        if(allCharacters[index].data.unlocked)
        {
            return false;
        }
        else
        {
            if (Manager<UserManager>.GetInstance().canBuyWithCoin(characterCost))
            {
                allCharacters[index].data.unlocked = true;
                
                Manager<UserManager>.GetInstance().removeVirtualCurrency(VirtualCurrency.Coin, characterCost);

                Manager<UserManager>.GetInstance().SaveData(SaveType.CHARDATA);
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public int getSelectedIndex()
    {
        return selectedIndex;
    }


    #region Data
    /// <summary>
    /// A null argument leaves the current state untouched. Each saved entry replaces the data
    /// object of the Character with the same id, and saved ids that are not in the dictionary only
    /// log a warning.
    /// </summary>
    public void LoadData(CharacterSaveData charData)
    {
        if (charData == null)
            return;

        List<CharacterData> saveData = charData.allCharacters;

        // selectedIndex is only updated on a match; with the saved selection absent it stays -1.
        selectedCharacter = charData.selectedCharacter;
        selectedIndex = -1;
        for (int i = 0; i < saveData.Count;i++)
        {
            if (_allCharacters.ContainsKey(saveData[i].characterID))
            {
                _allCharacters[saveData[i].characterID].data = saveData[i];
                if(_allCharacters[saveData[i].characterID].data.characterID == selectedCharacter)
                {
                    // selectedIndex takes the position in the saved list; getSaveData writes
                    // entries in allCharacters order, so for data it produced the two positions
                    // agree.
                    selectedIndex = i;
                }
            }
            else
            {
                Debug.LogWarning("ID does not exist, ID: " + saveData[i].characterID);
            }
        }
    }

    /// <summary>
    /// Used for a fresh account: it unlocks and selects one random character and then serializes,
    /// so calling it changes the live state as well.
    /// </summary>
    public string getNewData()
    {
        UnlockRandomCharacter(true);

        CharacterSaveData saveData = new CharacterSaveData();
        saveData.allCharacters = new List<CharacterData>();
        saveData.selectedCharacter = selectedCharacter;
        for(int i  = 0; i < allCharacters.Count;i++)
        {
            saveData.allCharacters.Add(allCharacters[i].data);
        }
        return JsonUtility.ToJson(saveData);
    }

    public string getSaveData()
    {
        CharacterSaveData saveData = new CharacterSaveData();
        saveData.allCharacters = new List<CharacterData>();
        saveData.selectedCharacter = selectedCharacter;
        for (int i = 0; i < allCharacters.Count; i++)
        {
            saveData.allCharacters.Add(allCharacters[i].data);
        }
        return JsonUtility.ToJson(saveData);
    }

    public void LoadGuest()
    {
        UnlockRandomCharacter(true);
    }
    /// <summary>
    /// The int Random.Range excludes its upper bound, so the index runs from 0 to Count - 1; with
    /// 16 characters that is 0 to 15.
    /// </summary>
    private void UnlockRandomCharacter(bool select)
    {
        int index = Random.Range(0,allCharacters.Count);
        allCharacters[index].data.unlocked = true;
        
        if (select)
        {
            selectedCharacter = allCharacters[index].data.characterID;
            selectedIndex = index;
        }
    }

    /// <summary>
    /// Resets unlock flags only; selectedCharacter and selectedIndex keep their values.
    /// </summary>
    public void ClearData()
    {
        for (int i = 0; i < _allCharacters.Count; i++)
        {
            allCharacters[i].data.unlocked = false;
        }
    }

    #endregion

    #region Loading

    /// <summary>
    /// Run from the Inspector through the EasyEditor attribute; it replaces allCharacters with a
    /// new empty list.
    /// </summary>
    [Inspector]
    void Generate()
    {
        allCharacters = new List<Character>();
        allCharacters.Clear();
        for (int i = 0; i < 16; i++)
        {
        }
    }

    #endregion


    #region BETA ONLY
    /// <summary>
    /// True means the rewarded video began showing, not that the character is unlocked; the unlock
    /// happens in HandleShowResult.
    /// </summary>
    public bool Beta_Unlock(int index)
    {
        if (allCharacters[index].data.unlocked)
        {
            return false;
        }
        else
        {
            if(Advertisement.IsReady("rewardedVideo"))
            {
                beta_Index = index;

                ShowOptions options = new ShowOptions();
                options.resultCallback = HandleShowResult;

                Advertisement.Show("rewardedVideo", options);
                return true;
            }
            else
            {
                return false;
            }
           
        }
    }
    /// <summary>
    /// Remembers which character the pending ad is for; a new Beta_Unlock call overwrites it.
    /// </summary>
    int beta_Index = -1;
    /// <summary>
    /// Only a finished ad unlocks the character, and unlike BuyCharacter nothing is saved here.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                allCharacters[beta_Index].data.unlocked = true;
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    #endregion
}
