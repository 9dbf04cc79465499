/*
 * Loadout screen for browsing, buying and selecting primary weapons, secondary weapons and
 * characters. The current tab decides which list is browsed. Weapon tabs instantiate a preview
 * copy under holder and show its stats on sliders, while the character tab toggles pre-placed
 * character models and applies a skin. After each load, the buy, select and selected indicators
 * are set from the unlock and selection state. While the page is open, currency labels follow the
 * user manager's currency event.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadoutPage : Page {


    /// <summary>
    /// Enum order matters: several branches treat any value below Character as a weapon tab.
    /// </summary>
    public TabType currTab;
    [Header("Weapon Section")]
    [Space(5)]
    public GameObject weaponPanel;
    public Text weaponName;
    public GameObject currLoaded;
    public Transform holder;

    [Header("Sliders")]
    public Slider damageSlider;
    public Slider rangeSlider;
    public Slider fireRateSlider;
    public Slider accuracySlider;
    public Text weaponCostText;
    public GameObject buyBtn;
    public GameObject selectBtn;
    public GameObject selectedGO;


    [Header("Character Section")]
    [Space(5)]
    public GameObject characterPanel;
    /// <summary>
    /// Scene models indexed by the model index taken from the character manager, not by the browsed
    /// character index.
    /// </summary>
    public CharacterInfo[] allCharacters;



    
    [Header("Texts")]
    [Space(3)]
    public Text coinText;
    public Text gemText;



    /// <summary>
    /// Index into the character manager's list; LoadNextCharacter wraps it into range.
    /// </summary>
    private int charIndex;

    /// <summary>
    /// Index into the weapon list of the current tab; LoadNext wraps it into range.
    /// </summary>
    private int objIndex;

    public override void Open(int index = 0)
    {
        currTab = TabType.NULL;

        gameObject.SetActive(true);
        currTab = TabType.PrimaryWeapon;

        // Browsing starts on the currently selected primary weapon.
        objIndex = Manager<WeaponManager>.GetInstance().selectedIndex.primarySelection;
        

        LoadNext();

        characterPanel.SetActive(false);
        weaponPanel.SetActive(true);

        QuickCurrencyUpdate();
        // Close removes this handler, so Open and Close need to stay paired or the handler is
        // added more than once.
        UserManager.onUpdateCurrency += UpdateCurrency;

    }
    public override void Close()
    {
        // Destroys the preview copy so the instantiated weapon does not outlive the page.
        if (currLoaded != null) Destroy(currLoaded);
        UserManager.onUpdateCurrency -= UpdateCurrency;
        gameObject.SetActive(false);
    }


    public void Next(int dir)
    {
        // Any positive dir steps forward, and zero or a negative value steps back. Wrap-around
        // happens in the load methods.
        if (currTab < TabType.Character)
        {
            if(currLoaded != null) Destroy(currLoaded);
            objIndex += (dir > 0) ? 1 : -1;
            LoadNext();
        }
        else
        {
            charIndex += (dir > 0) ? 1 : -1;
            LoadNextCharacter();
        }
    }

    public void OpenTab(int tab)
    {
        // Choosing the tab that is already open does nothing and keeps the current browse
        // position.
        if (tab == (int)currTab) return;

        Manager<MainMenu>.GetInstance().Fade();
        currTab = (TabType)tab;
        if (currTab < TabType.Character)
        {
            // Switching tabs jumps to that slot's selected weapon, or to the selected character,
            // instead of keeping the old index.
            objIndex = (currTab == TabType.PrimaryWeapon) ? Manager<WeaponManager>.GetInstance().selectedIndex.primarySelection : Manager<WeaponManager>.GetInstance().selectedIndex.secondarySelection;
            LoadNext();
        }
        else
        {
            charIndex = Manager<CharacterManager>.GetInstance().getSelectedIndex();
            LoadNextCharacter();
        }

        characterPanel.SetActive(currTab == TabType.Character);
        weaponPanel.SetActive(currTab < TabType.Character);
    }


    private void LoadNextCharacter()
    {

        // Wraps the index: past the end goes to 0, and below 0 goes to the last entry. For
        // example, with 5 characters, -1 becomes 4.
        if (charIndex >= Manager<CharacterManager>.GetInstance().allCharacters.Count) charIndex = 0;
        if (charIndex < 0) charIndex = Manager<CharacterManager>.GetInstance().allCharacters.Count - 1;

        int _modelIndex = Manager<CharacterManager>.GetInstance().allCharacters[charIndex].modelIndex;
        int _matIndex = Manager<CharacterManager>.GetInstance().allCharacters[charIndex].matIndex;
        string _charID = Manager<CharacterManager>.GetInstance().allCharacters[charIndex].data.characterID;

        // Only the matching model receives the skin. The loop then shows that model and hides
        // every other one.
        allCharacters[_modelIndex].SetSkin(_modelIndex, _matIndex);
        for (int i = 0; i < allCharacters.Length; i++)
        {
            allCharacters[i].Enable(i == _modelIndex);
        }

        // Exactly one indicator shows: buy when locked, select when unlocked but not selected, and
        // selected when unlocked and selected.
        buyBtn.SetActive(!Manager<CharacterManager>.GetInstance().isUnlocked(_charID));
        selectBtn.SetActive(Manager<CharacterManager>.GetInstance().isUnlocked(_charID) && !Manager<CharacterManager>.GetInstance().isSelected(_charID));
        selectedGO.SetActive(Manager<CharacterManager>.GetInstance().isUnlocked(_charID) && Manager<CharacterManager>.GetInstance().isSelected(_charID));
    }


    private void LoadNext()
    {
        // Destroying the old preview first keeps a single weapon instance under holder.
        if(currLoaded != null) Destroy(currLoaded);

        Vector3 charSize = Vector3.one;

        switch (currTab)
        {
            case TabType.PrimaryWeapon:
                // Same wrap rule as for characters: 0 after the end, and the last entry before 0.
                if (objIndex >= Manager<WeaponManager>.GetInstance().primaryWeapons.Count) objIndex = 0;
                if (objIndex < 0) objIndex = Manager<WeaponManager>.GetInstance().primaryWeapons.Count - 1;


                GameObject _newWep = Manager<WeaponManager>.GetInstance().primaryWeapons[objIndex].weaponGO;
                weaponName.text = Manager<WeaponManager>.GetInstance().primaryWeapons[objIndex].WeaponName;
                string _weaponID = Manager<WeaponManager>.GetInstance().primaryWeapons[objIndex].wepData.weaponID;
                WeaponInfo _weaponInfo = Manager<WeaponManager>.GetInstance().primaryWeapons[objIndex];
                
                // The copy is turned 90 degrees about Y here. Its 25000 scale is applied after
                // parenting, below.
                currLoaded = Instantiate(_newWep);
                charSize = Vector3.one * 25000;
                currLoaded.transform.localEulerAngles = new Vector3(0, 90, 0);

                LoadWeaponInfo(_weaponID, _weaponInfo, true);

                break;
            case TabType.SecondaryWeapon:
                if (objIndex >= Manager<WeaponManager>.GetInstance().secondaryWeapons.Count) objIndex = 0;
                if (objIndex < 0) objIndex = Manager<WeaponManager>.GetInstance().secondaryWeapons.Count - 1;


                GameObject _newSecWep = Manager<WeaponManager>.GetInstance().secondaryWeapons[objIndex].weaponGO;
                weaponName.text = Manager<WeaponManager>.GetInstance().secondaryWeapons[objIndex].WeaponName;
                string _secWeaponID = Manager<WeaponManager>.GetInstance().secondaryWeapons[objIndex].wepData.weaponID;
                WeaponInfo _weaponSecInfo = Manager<WeaponManager>.GetInstance().secondaryWeapons[objIndex];

                currLoaded = Instantiate(_newSecWep);
                charSize = Vector3.one * 25000;
                currLoaded.transform.localEulerAngles = new Vector3(0, 90, 0);

                LoadWeaponInfo(_secWeaponID, _weaponSecInfo, false);

                break;
            case TabType.Character:

                break;
            default:
                break;
        }

        // Local scale and position are set after parenting, so both are relative to holder.
        currLoaded.transform.parent = holder;
        currLoaded.transform.localScale = charSize;
        currLoaded.transform.localPosition = Vector3.zero;
    }
    


    // Slider: Weapon Damage
    //Slider: Range
    //Slider: Fire Rate
    //Slider: Accuracy


    private void LoadSliderValue(gunData _data)
    {
        // Multi-pellet guns show damage times half the pellet count, truncated to an int. For
        // example, damage 10 with 6 pellets gives 30; single-pellet guns show the raw damage.
        damageSlider.value = (_data.pelletCount > 1) ? (int)(_data.weaponDamage * (_data.pelletCount / 2f) ) : _data.weaponDamage;
        rangeSlider.value = _data.range;
        // The accuracy bar is accuracy minus kick plus 0.1. The fire-rate bar is 1 minus fireRate,
        // so a smaller fireRate fills it more.
        accuracySlider.value = (_data.accuracy - _data.kickAmount + 0.1f);
        fireRateSlider.value = (1 - _data.fireRate);
    }

    private void LoadWeaponInfo(string _id, WeaponInfo wepInfo, bool primary)
    {
        // Unlock state comes from the weapon data itself; selection comes from the weapon manager
        // for the given slot.
        buyBtn.SetActive(!wepInfo.wepData.unlocked);
        selectBtn.SetActive(wepInfo.wepData.unlocked && !Manager<WeaponManager>.GetInstance().isSelected(_id, primary));
        LoadSliderValue(wepInfo.GunData);
        selectedGO.SetActive(wepInfo.wepData.unlocked && Manager<WeaponManager>.GetInstance().isSelected(_id, primary));
    }

    /// <summary>
    /// Runs directly for guests, or as the confirm callback of the buy popup. On success it shows
    /// select; otherwise it opens an error popup.
    /// </summary>
    private void InternalBuy()
    {
        if(currTab == TabType.Character)
        {
            if (Manager<CharacterManager>.GetInstance().Beta_Unlock(charIndex))
            {
                buyBtn.SetActive(false);
                selectBtn.SetActive(true);
                selectedGO.SetActive(false);
            }
            else
            {
                Manager<MainMenu>.GetInstance().OpenPopUp("Error!");
            }
        }
        else
        {
            // The second argument tells the manager which weapon list objIndex belongs to.
            if (Manager<WeaponManager>.GetInstance().Beta_Unlock(objIndex, currTab == TabType.PrimaryWeapon))
            {
                buyBtn.SetActive(false);
                selectBtn.SetActive(true);
                selectedGO.SetActive(false);
            }
            else
            {
                Manager<MainMenu>.GetInstance().OpenPopUp("Error!");
            }
        }
    }

    public void BuyCurrent()
    {
        // Guests skip the confirmation popup and unlock immediately.
        if (AuthManager.isGuest)
        {
            InternalBuy();
            return;
        }

        if (currTab == TabType.Character)
        {
            Manager<MainMenu>.GetInstance().OpenPopUp("Buy Character", InternalBuy);
        }
        else
        {
            Manager<MainMenu>.GetInstance().OpenPopUp("Buy Weapon", InternalBuy);
        }
       
    }

    public void SelectCurrent()
    {

        if (currTab == TabType.Character)
        {
            // If selection fails, the indicators stay as they are.
            if (Manager<CharacterManager>.GetInstance().SelectCharacter(charIndex))
            {
                buyBtn.SetActive(false);
                selectBtn.SetActive(false);
                selectedGO.SetActive(true);
                return;
            }
        }
        else
        {
            if(Manager<WeaponManager>.GetInstance().SelectWeapon(objIndex, currTab == TabType.PrimaryWeapon))
            {
                buyBtn.SetActive(false);
                selectBtn.SetActive(false);
                selectedGO.SetActive(true);
                return;
            }
        }

      
    }



    private void UpdateCurrency(string currency, bool increase)
    {
        
        // Only the "GM" and "CO" codes update a label; other codes change nothing.
        if (currency == "GM")
        {
            gemText.text = Manager<UserManager>.GetInstance().Gem.ToString();
        }
        else if (currency == "CO")
        {
            coinText.text = Manager<UserManager>.GetInstance().Coin.ToString();
        }
    }
    private void QuickCurrencyUpdate()
    {
        // Fills both labels on open without waiting for an event.
        UpdateCurrency("GM", false);
        UpdateCurrency("CO", false);
    }

    public enum TabType
    {
        PrimaryWeapon = 0,
        SecondaryWeapon = 1,
        Character = 2,
        /// <summary>
        /// NULL marks that no tab has been chosen yet.
        /// </summary>
        NULL = -1
    }
}
