/*
 * Runs the weapon picker for two sides, left and right, each with its own selection marked by a
 * dot. Awake sets the static instance, hooks pointer-down triggers on the three toggles and
 * subscribes to SmartfoxManager weapon events. A local pick updates the player's own side and
 * broadcasts SelectedWeapon with the side flag. Incoming packets set the side they name, and both
 * paths redraw the toggles and dots. UseMissile and UseFlare spend salvo counts and start a
 * reload, which Update advances until the count is refilled from ClientARObjectManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class WeaponSelection : MonoBehaviour
{
    /// <summary>
    /// The player's own current pick; the left and right fields hold each side's pick for display.
    /// </summary>
    public WeaponType weaponSelected;
    public WeaponType weaponSelectedLeft;
    public WeaponType weaponSelectedRight;

    [SerializeField]
    private Toggle laserSelect;
    [SerializeField]
    private Toggle missileSelect;
    [SerializeField]
    private Toggle flareSelect;

    [SerializeField]
    private Slider missileSalvoSlider;
    [SerializeField]
    private Text missileSalvoText;
    /// <summary>
    /// Shots left in the current missile salvo; UseMissile counts it down and a finished reload
    /// refills it.
    /// </summary>
    public int missileSolvo;
    private bool missileIsLoading = false;

    [SerializeField]
    private Slider flareSalvoSlider;
    [SerializeField]
    private Text flareSalvoText;
    public int flareSolvo;
    private bool flareIsLoading = false;

    /// <summary>
    /// Seconds since the flare reload started; Update adds frame time while flareIsLoading is set.
    /// </summary>
    private float flaretrimer;
    private float missileTimer;
    public RectTransform leftDot;
    public RectTransform rightDot;

    /// <summary>
    /// Awake sets this to the most recently woken picker, and other code reaches the picker through
    /// it.
    /// </summary>
    public static WeaponSelection instance;

    void Awake()
    {
        instance = this;
        // PointerDown triggers fire on press, and each handler forces its own toggle on.
        laserSelect.gameObject.AddComponent<EventTrigger>().triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerDown, OnLaserSelected));
        missileSelect.gameObject.AddComponent<EventTrigger>().triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerDown, OnMissileSelected));
        flareSelect.gameObject.AddComponent<EventTrigger>().triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerDown, OnFlareSelected));
        SmartfoxManager.instance.onSelectedWeapon += OnWeaponSelectedEvent;
    }
    void OnDestroy()
    {
        SmartfoxManager.instance.onSelectedWeapon -= OnWeaponSelectedEvent;
    }

    void Update()
    {
        if (missileIsLoading)
        {
            missileTimer += Time.deltaTime;
            // The slider shows reload progress as a fraction; for example, 1.5 seconds into a 3
            // second reload gives 0.5.
            missileSalvoSlider.value = missileTimer / ClientARObjectManager.instance.missileLoadingTime;
            if (missileTimer >= ClientARObjectManager.instance.missileLoadingTime)
            {
                missileIsLoading = false;
                missileSolvo = ClientARObjectManager.instance.missileSalvo;
                missileSalvoText.text = missileSolvo.ToString();
            }
        }

        if (flareIsLoading)
        {
            flaretrimer += Time.deltaTime;
            flareSalvoSlider.value = flaretrimer / ClientARObjectManager.instance.flareLoadingTime;
            if (flaretrimer >= ClientARObjectManager.instance.flareLoadingTime)
            {
                flareIsLoading = false;
                flareSolvo = ClientARObjectManager.instance.flareSalvo;
                flareSalvoText.text = flareSolvo.ToString();
            }
        }
    }

    public void OnLaserSelected()
    {
        // Observers cannot pick a weapon; they only see picks that arrive through
        // OnWeaponSelectedEvent.
        if (GameManager.isObserver)
        {
            return;
        }
        weaponSelected = WeaponType.Lazer;
        laserSelect.isOn = true;
        NotifyWeaponSelection();
        SoundManager.instance.PlayButtonClick();   
    }

    public void OnMissileSelected()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        weaponSelected = WeaponType.Missile;
        missileSelect.isOn = true;
        NotifyWeaponSelection();
        SoundManager.instance.PlayButtonClick();     
    }

    public void OnFlareSelected()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        weaponSelected = WeaponType.Flare;
        flareSelect.isOn = true;
        NotifyWeaponSelection();
        SoundManager.instance.PlayButtonClick();
    }

    public void NotifyWeaponSelection()
    {
        // Only the player's own slot changes here; the other slot keeps the last value received
        // from the network.
        if (GameManager.iAmLeft)
        {
            weaponSelectedLeft = weaponSelected;
        }
        else
        {
            weaponSelectedRight = weaponSelected;
        }    

        ISFSObject obj = new SFSObject();
        obj.PutInt("Selected", (int)weaponSelected);
        obj.PutBool("isLeft", GameManager.iAmLeft);
       

        // The packet carries the weapon as its integer enum value plus the sender's side, which
        // OnWeaponSelectedEvent reads back.
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("SelectedWeapon", obj));

        UpdateWeaponSelectDisplay();
    }

    public void OnWeaponSelectedEvent(ISFSObject packet)
    {
        if (packet.GetBool("isLeft"))
        {
            weaponSelectedLeft = (WeaponType)packet.GetInt("Selected");
        }
        else
        {
            weaponSelectedRight = (WeaponType)packet.GetInt("Selected");
        }

        UpdateWeaponSelectDisplay();
    }

    void UpdateWeaponSelectDisplay()
    {
        // All toggles are cleared and then set for both sides, so two different picks show two
        // toggles on at once.
        laserSelect.isOn = false;
        missileSelect.isOn = false;
        flareSelect.isOn = false;
        Debug.Log(weaponSelectedLeft.ToString() + "  weapon  " + weaponSelectedRight.ToString() + "   " + GameManager.iAmLeft.ToString());
        SetWeaponSelectDisplay(weaponSelectedLeft, true);

        SetWeaponSelectDisplay(weaponSelectedRight, false);
    }

    void SetWeaponSelectDisplay(WeaponType weapon, bool isleft)
    {
        switch (weapon)
        {
            case WeaponType.Lazer:
                                
                {
                    laserSelect.isOn = true;
                    if (isleft)
                    {
                        // Dots sit 37 units left or right of centre, at a height set per weapon:
                        // 105 for laser, 19 for missile and -67 for flare.
                        leftDot.anchoredPosition = new Vector2(-37, 105);
                    }
                    else
                    {
                        rightDot.anchoredPosition = new Vector2(37, 105);
                    }
                    break;
                }
            case WeaponType.Missile:
                missileSelect.isOn = true;
                {
                    if (isleft)
                    {
                        leftDot.anchoredPosition = new Vector2(-37, 19);
                    }
                    else
                    {
                        rightDot.anchoredPosition = new Vector2(37, 19);
                    }
                }
                break;
            case WeaponType.Flare:
                flareSelect.isOn = true;
                {
                    if (isleft)
                    {
                        leftDot.anchoredPosition = new Vector2(-37, -67);
                    }
                    else
                    {
                        rightDot.anchoredPosition = new Vector2(37, -67);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns true and spends one shot when a missile is available. An empty salvo starts the
    /// reload and returns false, and calls during the reload also return false. For example, a
    /// salvo of 2 allows two true calls, and the third starts reloading.
    /// </summary>
    public bool UseMissile()
    {
        if (missileIsLoading)
        {
            return false;
        }
        if (missileSolvo > 0)
        {

            missileSolvo--;
            missileSalvoText.text = missileSolvo.ToString();
            return true;
        }
        else if (!missileIsLoading)
        {
            missileSalvoSlider.value = 0;
            missileTimer = 0;
            missileIsLoading = true;
        }
        return false;
    }

    /// <summary>
    /// Follows the same salvo and reload rules as UseMissile, for flares.
    /// </summary>
    public bool UseFlare()
    {
        if (flareIsLoading)
        {
            return false;
        }
        if (flareSolvo > 0)
        {

            flareSolvo--;
            flareSalvoText.text = flareSolvo.ToString();
            return true;
        }
        else if (!flareIsLoading)
        {
            flareSalvoSlider.value = 0;
            flaretrimer = 0;
            flareIsLoading = true;
        }
        return false;
    }

    public void ChangeWeaponSelection(int val)
    {
        Debug.Log("Weapon Sel " + val.ToString() + " " + weaponSelected.ToString());

        // Steps through the enum with wrap-around: stepping past Flare wraps to Lazer, and
        // stepping below zero wraps to Flare. A val of 0 only re-sends the current pick.
        if (val > 0)
        {
            weaponSelected+=1;

            if (weaponSelected > WeaponType.Flare)
            {
                weaponSelected = WeaponType.Lazer;
            }
        }
        else if(val < 0)
        {
            weaponSelected-=1;
            if (weaponSelected < 0)
            {
                weaponSelected = WeaponType.Flare;
            }
        }
        switch (weaponSelected)
        {
            case WeaponType.Lazer:
                laserSelect.isOn = true;
                break;
            case WeaponType.Missile:
                missileSelect.isOn = true;
                break;
            case WeaponType.Flare:
                flareSelect.isOn = true;
                break;
            default:
                break;
        }

        NotifyWeaponSelection();
    }

    /// <summary>
    /// Sets both loading flags without resetting their timers. Update then refills each salvo once
    /// its timer reaches the loading time, which can be the very next frame if a timer was left at
    /// or past it.
    /// </summary>
    public void RemoveFlareTimeout()
    {
        flareIsLoading = true;
        missileIsLoading = true;
    }
}
