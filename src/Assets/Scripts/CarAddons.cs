/*
 * Shows and saves a car's cosmetic parts: spoilers, bumpers, neons, rims and paint. Each SetX call
 * shows the chosen option. For every type except paint it activates only that child object; for
 * paint it swaps the body material. It writes the choice to PlayerPreferences only if that option
 * is unlocked. This lets a player preview locked parts without saving them. ResetAddons restores
 * the saved choices. The UnlockX methods record the current option as owned and selected, then
 * restore. The price getters report 0 for owned options.
 */
using UnityEngine;

public class CarAddons : MonoBehaviour {
    public GameObject carBody;
    public GameObject[] spoilers;
    public GameObject[] bumpers;
    public CarPaint[] carPaints;
    public GameObject[] neons;
    public GameObject[] rims;

    public int currentRims;
    public int currentSpoiler;
    public int currentBumper;
    public int currentCarpaint;
    public int currentNeon;

    public int carNo;


    void Start() {
		// Shows the parts saved for carNo as soon as the object starts.
		ResetAddons ();
    }

    /// <summary>
    /// When the array is empty, SetRims returns before changing currentRims, so this returns the
    /// old value unchanged.
    /// </summary>
    public int SetRimsIter(bool next) {
        if (next) {
            SetRims(currentRims + 1);
        } else {
            SetRims(currentRims - 1);
        }

        return currentRims;
    }

    public int SetSpoilerIter(bool next) {
        if (next) {
            SetSpoiler(currentSpoiler + 1);
        } else {
            SetSpoiler(currentSpoiler - 1);
        }

        return currentSpoiler;
    }

    /// <summary>
    /// The index n is passed through GnatMisc.mod with the array length, and the result is used
    /// both as the active index and as the saved value.
    /// </summary>
    public int SetRims(int n) {
        if(rims.Length == 0) {
            return 0;
        }

        n = GnatMisc.mod(n, rims.Length);

        int i = 0;
        // Activates exactly one rim object and deactivates the rest. With 4 rims and n = 2, only
        // rims[2] stays visible.
        foreach (GameObject r in rims) {
            if (i != n) {
                r.SetActive(false);
            } else {
                r.SetActive(true);
            }
            ++i;
        }

        // Locked rims stay on screen but are not saved, so a later ResetAddons brings back the
        // last owned choice.
        if (PlayerPreferences.IsAddonUnlocked("rim", carNo, n)) {
            PlayerPreferences.rims[carNo] = n;
            PlayerPreferences.SavePreferences();
        }

        currentRims = n;
        return n;
    }

    public int SetSpoiler(int n) {
        if (spoilers.Length == 0) {
            return 0;
        }

        n = GnatMisc.mod(n, spoilers.Length);

        int i = 0;
        foreach (GameObject r in spoilers) {
            if (i != n) {
                r.SetActive(false);
            } else {
                r.SetActive(true);
            }
            ++i;
        }

        if (PlayerPreferences.IsAddonUnlocked("spo", carNo, n)) {
            PlayerPreferences.spoilers[carNo] = n;
            PlayerPreferences.SavePreferences();
        }

        currentSpoiler = n;

        return n;
    }

    public int SetBumperIter(bool next) {
        if (next) {
            SetBumper(currentBumper + 1);
        } else {
            SetBumper(currentBumper - 1);
        }

        return currentBumper;
    }


    public int SetBumper(int n) {
        if (bumpers.Length == 0) {
            return 0;
        }

        n = GnatMisc.mod(n, bumpers.Length);

        int i = 0;
        foreach (GameObject r in bumpers) {
            if (i != n) {
                r.SetActive(false);
            } else {
                r.SetActive(true);
            }
            ++i;
        }

        if (PlayerPreferences.IsAddonUnlocked("bump", carNo, n)) {
            PlayerPreferences.bumpers[carNo] = n;
            PlayerPreferences.SavePreferences();
        }

        currentBumper = n;

        return n;
    }

    public int SetCarPaintIter(bool next) {
        if (next) {
            SetCarPaint(currentCarpaint + 1);
        } else {
            SetCarPaint(currentCarpaint - 1);
        }
        return currentCarpaint;
    }

    public int SetCarPaint(int n) {
        if (carPaints.Length == 0) {
            return 0;
        }

        n = GnatMisc.mod(n, carPaints.Length);
        CarPaint cp = carPaints[n];

        // Paint has no child objects to toggle; it replaces the body renderer's material with the
        // chosen entry's material.
        carBody.renderer.material = cp.material;

        if (PlayerPreferences.IsAddonUnlocked("cp", carNo, n)) {
            PlayerPreferences.carPaints[carNo] = n;
            PlayerPreferences.SavePreferences();
        }

        currentCarpaint = n;
        return n;
    }


    public int SetNeonIter(bool next) {
        if (next) {
            SetNeon(currentNeon + 1);
        } else {
            SetNeon(currentNeon - 1);
        }

        return currentNeon;
    }

    public int SetNeon(int n) {
        if (neons.Length == 0) {
            return 0;
        }

        n = GnatMisc.mod(n, neons.Length);

        int i = 0;
        foreach (GameObject r in neons) {
            if (i != n) {
                r.SetActive(false);
            } else {
                r.SetActive(true);
            }
            ++i;
        }

        if (PlayerPreferences.IsAddonUnlocked("neo", carNo, n)) {
            PlayerPreferences.neons[carNo] = n;
            PlayerPreferences.SavePreferences();
        }

        currentNeon = n;

        return n;
    }

    /// <summary>
    /// The index n is used without wrapping, so it must already be a valid index, such as a value
    /// returned by SetNeon. Owned parts cost 0; otherwise the price comes from the part's PartPrice
    /// component.
    /// </summary>
    public int GetNeonPrice(int n) {
        if (PlayerPreferences.IsAddonUnlocked("neo", carNo, n)) {
            return 0;
        }
        return neons[n].GetComponent<PartPrice>().price;
    }

    public int GetBumperPrice(int n) {
        if (PlayerPreferences.IsAddonUnlocked("bump", carNo, n)) {
            return 0;
        }
        return bumpers[n].GetComponent<PartPrice>().price;
    }

    public int GetSpoilerPrice(int n) {
        if (PlayerPreferences.IsAddonUnlocked("spo", carNo, n)) {
            return 0;
        }
        return spoilers[n].GetComponent<PartPrice>().price;
    }

    public int GetCarPaintPrice(int n) {
        if (PlayerPreferences.IsAddonUnlocked("cp", carNo, n)) {
            return 0;
        }
        // Paint prices are stored on the CarPaint entry itself rather than on a component.
        return carPaints[n].price;
    }

    public int GetRimsPrice(int n) {
        if (PlayerPreferences.IsAddonUnlocked("rim", carNo, n)) {
            return 0;
        }
        return rims[n].GetComponent<PartPrice>().price;
    }

    /// <summary>
    /// Marks the shown spoiler as owned and selected, saves, and reapplies all saved parts. It
    /// returns a key built from the prefix, car number and index, such as "spo23" for car 2, option
    /// 3.
    /// </summary>
    public string UnlockSpoiler() {
        PlayerPreferences.UnlockAddon("spo", carNo, currentSpoiler);
        PlayerPreferences.spoilers[carNo] = currentSpoiler;
        PlayerPreferences.SavePreferences();
        ResetAddons();
        return "spo" + carNo.ToString() + currentSpoiler.ToString();
    }

    public string UnlockNeon() {
        PlayerPreferences.UnlockAddon("neo", carNo, currentNeon);
        PlayerPreferences.neons[carNo] = currentNeon;
        PlayerPreferences.SavePreferences();
        ResetAddons();
        return "neo" + carNo.ToString() + currentNeon.ToString();
    }

    public string UnlockBumper () {
        PlayerPreferences.UnlockAddon("bump", carNo, currentBumper);
        PlayerPreferences.bumpers[carNo] = currentBumper;
        PlayerPreferences.SavePreferences();
        ResetAddons();
        return "bump" + carNo.ToString() + currentBumper.ToString();
    }

    public string UnlockCarPaint() {
        PlayerPreferences.UnlockAddon("cp", carNo, currentCarpaint);
        PlayerPreferences.carPaints[carNo] = currentCarpaint;
        PlayerPreferences.SavePreferences();
        ResetAddons();
        return "cp" + carNo.ToString() + currentCarpaint.ToString();
    }

    public string UnlockRims() {
        PlayerPreferences.UnlockAddon("rim", carNo, currentRims);
        PlayerPreferences.rims[carNo] = currentRims;
        PlayerPreferences.SavePreferences();
        ResetAddons();
        return "rim" + carNo.ToString() + currentRims.ToString();

    }

    /// <summary>
    /// Every array is indexed by carNo, so carNo must be a valid index into each PlayerPreferences
    /// array.
    /// </summary>
    public void ResetAddons() {
        SetSpoiler(PlayerPreferences.spoilers[carNo]);
        SetBumper(PlayerPreferences.bumpers[carNo]);
        SetNeon(PlayerPreferences.neons[carNo]);
        SetCarPaint(PlayerPreferences.carPaints[carNo]);
        SetRims(PlayerPreferences.rims[carNo]);
    }

    /// <summary>
    /// Restores every saved part except the type being browsed, so the option currently previewed
    /// for that type stays visible.
    /// </summary>
    public void ResetAddonsForNewSelector(ItemType type) {
        if (type != ItemType.SPOILER) {
            SetSpoiler(PlayerPreferences.spoilers[carNo]);
        }

        if (type != ItemType.BUMPER) {
            SetBumper(PlayerPreferences.bumpers[carNo]);
        }

        if (type != ItemType.NEON) {
            SetNeon(PlayerPreferences.neons[carNo]);
        }

        if (type != ItemType.CARPAINT) {
            SetCarPaint(PlayerPreferences.carPaints[carNo]);
        }

        if (type != ItemType.RIMS) {
            SetRims(PlayerPreferences.rims[carNo]);
        }
    }



    /// <summary>
    /// Serializable so the paint list can be edited in the inspector as material and price pairs.
    /// </summary>
    [System.Serializable]
    public class CarPaint {
        public Material material;
        public int price;

        
    }
}
