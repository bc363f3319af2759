/*
 * Fires missiles, flares and lasers from the main drone's camera position, either on a mouse click
 * over the video screen or on gamepad buttons aimed by the gamepad cursor. Each path checks the
 * game state, spends ammunition for missiles and flares, plays the shot sound and calls Shoot.
 * Shoot spawns the projectile, applies the weapon's settings, hands it any locked target and
 * broadcasts the shot to the room. The raycast helpers keep m_target, the highlighted object a
 * fired missile homes on, and Shoot clears it after one launch.
 */
using MissileBehaviours.Controller;
using MissileBehaviours.Misc;
using MissileBehaviours.Triggers;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;

public class ShootTargets : MonoBehaviour
{
    //prefab of bullet to instantiate
    [SerializeField]
    GameObject bulletPrefab;
    [SerializeField]
    GameObject lazer;
    [SerializeField]
    GameObject flarePrefab;
    [SerializeField]
    Transform emptyTarget;
    [SerializeField]
    GameObject debug;
    /// <summary>
    /// Locked target set by the raycast helpers; only one is highlighted at a time.
    /// </summary>
    ARObject m_target;
    float timer;
    Transform cameraTransform;
    Transform playerTransform;
    bool mouseDown;
    // Use this for initialization
    void Start()
    {
        // Shots originate at the main drone's transform, not at this object.
        cameraTransform = GameStateManager.instace.mainDrone;
        RalveLixInputManager.ButtonEightPressed += ShootMissile;
        RalveLixInputManager.ButtonNinePressed += ShootFlare;
        RalveLixInputManager.ButtonTenPressed += ShootLazer;

        // The object is disabled only after the button handlers are subscribed.
        if (!GameStateManager.enabbleStaticObjects)
        {
            this.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        RalveLixInputManager.ButtonEightPressed -= ShootMissile;
        RalveLixInputManager.ButtonNinePressed -= ShootFlare;
        RalveLixInputManager.ButtonTenPressed -= ShootLazer;
    }

    // Update is called once per frame
    void Update()
    {
        // Mouse firing needs take-off, an unfinished mission, game mode "0" and enableUnility off.
        if (!SmartfoxManager.instance.isTakeOff || GameStateManager.instace.isMissionCompleted || GameStateManager.gameMode != "0" || GameManager.enableUnility)
        {
            return;
        }


        if (Input.GetMouseButtonDown(0))
        {
            // Set on the press frame and cleared at the end of the same Update, so each click
            // yields at most one shot.
            mouseDown = true;
        }

        if (mouseDown)
        {
            Vector3 pos = Vector3.zero;

            RectTransform rect = VideoScreenRect.Instance.videoScreen;
            // The mouse position is moved into the video screen's local space, so it can be tested
            // against the screen's rect and used as a point for the virtual camera's ray.
            Vector2 localPoint = (Vector2)rect.InverseTransformPoint(Input.mousePosition);

            Vector3 tempVect = (Vector3)localPoint;
            
            bool isVideoScreenHit = VideoScreenRect.Instance.isVideoScreenHit;

            if (isVideoScreenHit)
            {
                // pos stays Vector3.zero when the click falls outside the rect.
                if (rect.rect.Contains(localPoint))
                {
                    GameObject cameracontoller = GameStateManager.instace.virtualCamera;
                    // Only the ray's direction is kept; the shot still starts at the drone camera.
                    pos = cameracontoller.GetComponent<Camera>().ScreenPointToRay(tempVect).direction;
                }
            }
            Debug.DrawLine(cameraTransform.position, pos);
            if (isVideoScreenHit)
            {
                ClientARObjectManager.instance.GetWeaponSettings(WeaponSelection.instance.weaponSelected);

                if (WeaponSelection.instance.weaponSelected == WeaponType.Missile)
                {
                    // A false result from UseMissile stops the shot before any sound plays.
                    if (!WeaponSelection.instance.UseMissile())
                        return;
                    SoundManager.instance.PlayShot(ClientARObjectManager.instance.missileClip);

                    Shoot(WeaponType.Missile, bulletPrefab, pos );
                }
                else if (WeaponSelection.instance.weaponSelected == WeaponType.Flare)
                {
                    if (!WeaponSelection.instance.UseFlare())
                        return;
                    SoundManager.instance.PlayShot(ClientARObjectManager.instance.flareClip);
                    Shoot(WeaponType.Flare, flarePrefab, pos );
                }
                else
                {
                    // The laser path spends no ammunition.
                    SoundManager.instance.PlayShot(ClientARObjectManager.instance.laserClip);
                    Shoot(WeaponType.Lazer, lazer, pos);

                }

            }

        }
        mouseDown = false;
        timer += Time.deltaTime;
        if (timer < 0.1f)
            return;
        timer = 0;
    }

    Vector3 FirePos(Vector3 screenposition)
    {
        RectTransform videoScreen = CockpitController.instance.videoScreen;
        Vector2 localPoint = (Vector2)videoScreen.InverseTransformPoint(screenposition);
        // With left stick movement enabled, the cursor is ignored and the shot goes along the
        // camera's forward.
        if (RalveLixInputManager.leftStickMovementEnable)
        {
            return cameraTransform.forward;
        }

        GameObject cameraContoller = GameStateManager.instace.virtualCamera;

        Vector3 tempVect = (Vector3)localPoint;

        // The local point serves as a screen point for the virtual camera, as in the mouse path.
        tempVect = cameraContoller.GetComponent<Camera>().ScreenPointToRay(tempVect).direction;

        return tempVect;
    }

    //Shoot With Left Shoulder Button
    void ShootMissile()
    {
        Debug.Log("missile shoot");
        // Button firing is blocked in simulator play and in game mode "3", while the mouse path
        // requires mode "0".
        if ( !SmartfoxManager.instance.isTakeOff || GameStateManager.instace.isMissionCompleted || GameManager.playFromSimulator || GameStateManager.gameMode == "3" || GameManager.enableUnility)
        {
            return;
        }

        // Ammunition is checked before the selection changes, so a refused shot leaves the
        // selected weapon as it was.
        if (!WeaponSelection.instance.UseMissile())
            return;

        Vector3 direction = FirePos(GamePadCursor.CursorPosition);

        WeaponSelection.instance.weaponSelected = WeaponType.Missile;
        // The selection switches to the fired weapon and is announced; Shoot later sends this
        // selection as the weapon type.
        WeaponSelection.instance.NotifyWeaponSelection();
        SoundManager.instance.PlayShot(ClientARObjectManager.instance.missileClip);

        Shoot(WeaponType.Missile, bulletPrefab, direction);
    }

    //Shoot With Someother button from controller
    void ShootFlare()
    {
        if ( !SmartfoxManager.instance.isTakeOff || GameStateManager.instace.isMissionCompleted || GameManager.playFromSimulator || GameStateManager.gameMode == "3" || GameManager.enableUnility)
        {
            return;
        }

        if (!WeaponSelection.instance.UseFlare())
            return;

        Vector3 direction = FirePos(GamePadCursor.CursorPosition);

        SoundManager.instance.PlayShot(ClientARObjectManager.instance.flareClip);
        WeaponSelection.instance.weaponSelected = WeaponType.Flare;
        WeaponSelection.instance.NotifyWeaponSelection();
        Shoot(WeaponType.Flare, flarePrefab, direction);
    }

    //Shoot With RB
    void ShootLazer()
    {
        if (  !SmartfoxManager.instance.isTakeOff || GameStateManager.instace.isMissionCompleted || GameManager.playFromSimulator || GameStateManager.gameMode == "3" || GameManager.enableUnility)
        {
            return;
        }

        // The laser is fired without an ammunition check.
        Vector3 direction = FirePos(GamePadCursor.CursorPosition);


        WeaponSelection.instance.weaponSelected = WeaponType.Lazer;
        SoundManager.instance.PlayShot(ClientARObjectManager.instance.laserClip);

        WeaponSelection.instance.NotifyWeaponSelection();
        Shoot(WeaponType.Lazer, lazer, direction);
    }

    void Shoot(WeaponType weaponType, GameObject _bulletPrefab, Vector3 direction)
    {
        var _weaponSettings = ClientARObjectManager.instance.GetWeaponSettings(weaponType);

        // Spawned 2.165 units below the camera, facing along direction.
        GameObject go = (GameObject)Instantiate(_bulletPrefab, cameraTransform.position - new Vector3(0, 2.165f, 0), Quaternion.LookRotation(direction));
        // Scale follows GameManager.drawMultiplier.
        go.transform.localScale = Vector3.one * GameManager.drawMultiplier;
        MissileController missileController = go.GetComponent<MissileController>();
        missileController.Speed = _weaponSettings.launchForce;
        DestroyAfterTime destroyController = go.GetComponent<DestroyAfterTime>();
        destroyController.time = _weaponSettings.lifeTimeSeconds;
        Rigidbody rigidBody = go.GetComponent<Rigidbody>();
        rigidBody.mass = _weaponSettings.objectMass;
        rigidBody.drag = _weaponSettings.dragForce;
        // Gravity is only ever switched on; any value other than 1 keeps the prefab's own setting.
        if (_weaponSettings.gravityOnOFF == 1)
        {
            rigidBody.useGravity = true;
        }

        // A locked target makes the projectile home on it; the lock and highlight are then
        // released, so the next shot needs a new lock.
        if (m_target != null)
        {
            ((MissileController)go.GetComponent<MissileController>()).Target = m_target.transform;
            m_target.hightlightObject.SetActive(false);
            m_target = null;
        }

        //this message is sent to all users in the room
        if (SmartfoxManager.instance.myRoom != null)
        {
            // The message carries the camera position rather than the lowered spawn point, the
            // direction, -1 as the target id and the currently selected weapon type.
            ISFSObject sendObject = new SFSObject();
            sendObject.PutFloat("px", cameraTransform.position.x);
            sendObject.PutFloat("py", cameraTransform.position.y);
            sendObject.PutFloat("pz", cameraTransform.position.z);
            sendObject.PutFloat("vx", direction.x);
            sendObject.PutFloat("vy", direction.y);
            sendObject.PutFloat("vz", direction.z);
            sendObject.PutInt("targetobjectId", -1);
            sendObject.PutInt("weaponType", (int)WeaponSelection.instance.weaponSelected);
            // Sent to the room as a public message named "shoot".
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("shoot", sendObject));
        }
    }

    void checkTargetObject()
    {
        RaycastHit hit;

        // Casts up to 10000 units along the player's forward, against layer 8 only.
        if (Physics.Raycast(playerTransform.position, playerTransform.forward, out hit, 10000f, 1 << 8))
        {
            if (hit.collider.tag == "arobject")
            {
                ARObject currentTarget = hit.collider.GetComponent<ARObject>();
                // Switching targets turns off the old highlight before lighting the new one;
                // hitting the same target again changes nothing.
                if (m_target != currentTarget)
                {
                    if (m_target != null)
                    {
                        m_target.hightlightObject.SetActive(false);
                    }
                    m_target = currentTarget;
                    m_target.hightlightObject.SetActive(true);
                }

            }
            else
            {
                // A hit without the "arobject" tag, or no hit at all, drops the lock.
                if (m_target != null)
                {
                    m_target.hightlightObject.SetActive(false);
                    m_target = null;
                }
            }
        }
        else
        {
            if (m_target != null)
            {
                m_target.hightlightObject.SetActive(false);
                m_target = null;
            }
        }
    }

    void checkTargetObject2()
    {
        RaycastHit hit;

        // The first ray casts up to 10 units on layer 11, looking for the screen surface.
        if (Physics.Raycast(playerTransform.position, playerTransform.forward, out hit, 10.0f, 1 << 11))
        {
            if (hit.collider.tag == "screen")
            {
                Vector3 locPoint = hit.collider.transform.InverseTransformPoint(hit.point);

                // The hit point is shifted by a fixed offset and rotated about y by the camera's
                // yaw, which gives the direction for a second ray from the camera.
                Vector3 point = hit.point - new Vector3(0.354f, 0.165f, -0.197f);

                float deg = (cameraTransform.eulerAngles.y) * Mathf.Deg2Rad;

                float cosb = Mathf.Cos(deg);
                float sinb = Mathf.Sin(deg);

                // Rotation in the x-z plane: at a yaw of 90 degrees, the point (1, 0, 0) becomes
                // (0, 0, -1).
                float xr = point.x * cosb + point.z * sinb;
                float zr = -point.x * sinb + point.z * cosb;

                point.x = xr;
                point.z = zr;

                // The second ray has no distance limit and no layer mask.
                if (Physics.Raycast(cameraTransform.position, point, out hit))
                {
                    if (hit.collider.tag == "arobject")
                    {
                        ARObject currentTarget = hit.collider.GetComponent<ARObject>();
                        if (m_target != currentTarget)
                        {
                            if (m_target != null)
                            {
                                m_target.hightlightObject.SetActive(false);
                            }
                            m_target = currentTarget;
                            m_target.hightlightObject.SetActive(true);
                        }

                    }
                    else
                    {
                        if (m_target != null)
                        {
                            m_target.hightlightObject.SetActive(false);
                            m_target = null;
                        }
                    }

                }
                else
                {
                    if (m_target != null)
                    {
                        m_target.hightlightObject.SetActive(false);
                        m_target = null;
                    }
                }
                Debug.DrawLine(cameraTransform.position, cameraTransform.position + point * 1000);
            }
            else
            {
                // A first-ray hit on anything not tagged "screen" drops the lock, while a miss of
                // the first ray leaves the lock untouched.
                if (m_target != null)
                {
                    m_target.hightlightObject.SetActive(false);
                    m_target = null;
                }
            }
            Debug.DrawLine(playerTransform.position, playerTransform.position + (playerTransform.forward) * 200.0f);

        }
    }
}
