/*
 * Turns server power-up messages into on-screen effects. OnPowerUp takes each message from
 * SmartfoxManager and unwraps a BATCH array into single entries. ProssesPowerUp then picks a
 * prefab by key, spawns it under emojiparent and hands it the curve it flies along. It also builds
 * a name card, first downloading the sender's avatar unless the sender is a public observer. When
 * a PowerUp's flight ends, it calls OnPowerUpAcheved, which forwards the type to the race
 * controller and the GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using BansheeGz.BGSpline.Components;
using Sfs2X.Entities.Data;

public class EffectManager : MonoBehaviour
{
    public Transform emojiparent;

    [SerializeField] GameObject iconSheildFront, iconSheildBack, iconSheildLeft, iconSheildRight, iconScan, iconAmmo, iconPower, iconHealth;
    [SerializeField] GameObject iconSmile, iconLike, iconHand;

    [SerializeField] Transform twitchItemParent;
    [SerializeField] Transform twitchItemParentLeft;
    [SerializeField] GameObject twitchItemPrefab;

    [SerializeField] Vector3 ammoPosition;

    [SerializeField] Sprite[] iconSprites;

    float uut;
    [SerializeField]
    BGCcMath math;
    [SerializeField]
    BGCcMath scocialMath;

    GameObject uuu;

    void Start()
    {
        if (!GameStateManager.IsTourism)
        {

            // Tourism mode neither subscribes here nor unsubscribes in OnDestroy, so the two
            // checks must stay matched.
            SmartfoxManager.instance.onTwitchPowerUp += OnPowerUp;
        }
        PerformenceTest.effectManger = gameObject;
    }

    void OnDestroy()
    {
        if (!GameStateManager.IsTourism)
        {
            SmartfoxManager.instance.onTwitchPowerUp -= OnPowerUp;
        }
    }

    public void OnPowerUp(ISFSObject promoObj)
    {
        // Once the mission is completed, incoming power-ups are dropped entirely, whether batched
        // or single.
        if (GameStateManager.instace.isMissionCompleted)
            return;
        Debug.Log("OnPowerUp " + promoObj.ToJson());

        ISFSArray sFSArray = promoObj.GetSFSArray("BATCH");
        if (sFSArray != null)
        {
            for (int i = 0; i < sFSArray.Size(); i++)
            {
                ProssesPowerUp(sFSArray.GetSFSObject(i));
            }
        }
        else
        {
            ProssesPowerUp(promoObj);
        }
        
    }

    void ProssesPowerUp(ISFSObject obj)
    {
        Debug.Log("Create Power Up");

        int iconIndex = 0;
        GameObject gameObject = null;
        BGCcMath tempMath = math;
        bool scocial = false;
        // Keys are tested in order and the first match wins, so an object with both sf and po
        // counts as a front shield. Shields use icon indexes 0 to 3, and the power, ammo and
        // repair cases reuse 0 to 2.
        if (obj.ContainsKey("sf"))//sheild front
        {
            gameObject = iconSheildFront;
            iconIndex = 0;
        }
        else if (obj.ContainsKey("sb"))//sheild back
        {
            gameObject = iconSheildBack;
            iconIndex = 1;
        }
        else if (obj.ContainsKey("sl"))//sheild left
        {
            gameObject = iconSheildLeft;
            iconIndex = 2;
        }
        else if (obj.ContainsKey("sr"))//sheild right
        {
            gameObject = iconSheildRight;
            iconIndex = 3;
        }
        else if(!obj.ContainsKey("sc"))
        {
            

            if (obj.ContainsKey("po"))//power up
            {
                gameObject = iconPower;
                iconIndex = 0;
            }
            else if (obj.ContainsKey("am"))//ammo
            {
                gameObject = iconAmmo;
                iconIndex = 1;
            }
            else if (obj.ContainsKey("re"))//repair damege
            {
                gameObject = iconHealth;
                iconIndex = 2;
            }
            else if (obj.ContainsKey("th"))//thums up
            {
                gameObject = iconLike;
                tempMath = scocialMath;
                iconIndex = 5;
                scocial = true;
            }
            else if (obj.ContainsKey("ha"))//Smile
            {
                gameObject = iconSmile;
                tempMath = scocialMath;
                iconIndex = 4;
                scocial = true;
            }
            else if (obj.ContainsKey("hr"))//hand
            {
                // hr switches to the social curve but leaves scocial false, so its name card goes
                // under twitchItemParent. Its index 6 means iconSprites needs at least seven
                // sprites.
                gameObject = iconHand;
                tempMath = scocialMath;
                iconIndex = 6;
            }
        }

        if (gameObject != null)
        {
            // Only the latest spawned icon stays referenced in uuu. The position set next is
            // replaced by PowerUp.Update on its first frame. That method moves the icon along
            // tempMath over three seconds and reports back after 2.9 seconds.
            uuu = Instantiate(gameObject, emojiparent, false);
            uuu.transform.position = new Vector3(0, 2000, 0);
            PowerUp powerUp = uuu.GetComponent<PowerUp>();
            powerUp.math = tempMath;
            powerUp.effectManager = this;

            // A public observer sender gets no avatar download, so the card keeps the prefab's
            // texture.
            if (obj.GetUtfString("av") == "PublicObserver")
                OnPowerUpImage(null, obj.GetUtfString("nn"), iconIndex, scocial);
            else
                StartCoroutine(PowerUpImageLoad(obj.GetUtfString("av"), obj.GetUtfString("nn"), iconIndex, scocial));
        }
    }

    IEnumerator PowerUpImageLoad(string url, string name, int iconIndex, bool scocial)
    {
        Debug.Log("twitch" + url);

        WWW texture2D = new WWW(url);
        yield return texture2D;

        // On a download error no card is made, although the flying icon was already spawned.
        if (string.IsNullOrEmpty(texture2D.error))
        {
            OnPowerUpImage(texture2D.texture, name, iconIndex, scocial);
        }

    }

    void OnPowerUpImage(Texture2D skin, string name, int iconIndex, bool side)
    {
        GameObject gameObject = Instantiate(twitchItemPrefab);
        TwitchItem twitchItem = gameObject.GetComponent<TwitchItem>();
        twitchItem.nameText.text = name;
        if (skin != null)
            twitchItem.image.texture = skin;
        twitchItem.iconImage.sprite = iconSprites[iconIndex];
        if (side && twitchItemParentLeft != null)
            gameObject.transform.SetParent(twitchItemParentLeft, false);
        else
            gameObject.transform.SetParent(twitchItemParent, false);

        // Random.Range with ints excludes the maximum, so a cockpit card lands at x from -150 to
        // 149 and y from -10 to 9.
        if (GameStateManager.instace.IsCockpit())
            gameObject.transform.localPosition = new Vector3(Random.Range(-150, 150), Random.Range(-10, 10), 0);
        else
            gameObject.transform.localPosition = new Vector3(Random.Range(-500, 500), Random.Range(-40, 40), 0);
    }

    void PowerUpTest(string type)
    {
        ISFSObject promo = new SFSObject();
        // ProssesPowerUp only checks that the key is present, so the value 2 is never read.
        promo.PutInt(type, 2);

        promo.PutText("nn", "test_viewer");
        promo.PutText("av", "https://static-cdn.jtvnw.net/user-default-pictures/bb97f7e6-f11a-4194-9708-52bf5a5125e8-profile_image-300x300.jpg");

        ProssesPowerUp(promo);
    }
    
    /// <summary>
    /// Called by PowerUp when its flight ends. A shield goes to the RacingController, when there
    /// is one; the scene's GameManager flashes the glow and fills the power, health or ammo bar.
    /// </summary>
    public void OnPowerUpAcheved(HudIndicator powerUpType)
    {
        // Every type, social ones included, reaches AddPowerUps when a RacingController exists.
        if (RacingController.instance != null)
        {
            RacingController.instance.AddPowerUps(powerUpType);
        }
        // The GameManager is looked up on each call rather than cached.
        FindObjectOfType<GameManager>().OnPowerUpAcheved(powerUpType);
    }

}
