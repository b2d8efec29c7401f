/*
 * Routes each reported hit to visual and sound feedback and to the manager that applies damage,
 * choosing first by weapon type and then by the name of the victim's physics layer. hit finds the
 * victim's player ID (from the PhotonView owner, or from VehicleMan for drivers and passengers).
 * It plays an effect locally, repeats it on other clients through an RPC, then hands the hit to
 * PlayerManager.registerHit or ZombieManager.registerHit. pkid and phits track consecutive hits on
 * one player across calls, and past a threshold that differs per weapon, PlayerManager.shieldFrom
 * runs here and on other clients. The class is reached through the lazily found or created
 * singleton instance.
 */
using System;
using UnityEngine;

public class DamageMan : Photon.MonoBehaviour {

    /// <summary>
    /// Each effect is a single shared scene object that every show method moves to the new point
    /// before playing, so an effect exists at only one position at a time.
    /// </summary>
    public ParticleSystem PSbloodSpurt;
    public ParticleSystem PSbloodSpurtZombie;
    public ParticleSystem PSterrainSpurtGrass;
    public ParticleSystem PSterrainSpurtRock;
    public ParticleSystem PSterrainSpurtRoad;
    public ParticleSystem PSbulletDebris;
    public ParticleSystem PSgunshotSmoke;
    public GameObject decalTerrainGrass;
    public GameObject decalBulletHole;
    /// <summary>
    /// Player ID at the head of the local attacker's current hit streak; it starts at 0 and is
    /// replaced whenever a gun, punch or melee hit lands on a different player.
    /// </summary>
    int pkid;
    /// <summary>
    /// Length of the current streak on pkid. Gun, punch and melee all share it, so mixing weapons
    /// on the same victim keeps counting.
    /// </summary>
    int phits;

    /// <summary>
    /// Set together with pkid each time a new streak starts.
    /// </summary>
    int plastkid = -1;

    private static DamageMan s_Instance = null;

    /// <summary>
    /// Returns the cached instance, else the first DamageMan found in the scene, else a new
    /// GameObject carrying a freshly added DamageMan, with a log line in that last case.
    /// </summary>
    public static DamageMan instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(DamageMan)) as DamageMan;
            }
            if (s_Instance == null)
            {
                var obj = new GameObject("DamageMan");
                s_Instance = obj.AddComponent(typeof(DamageMan)) as DamageMan;
                Debug.Log("Could not locate an DamageMan object.  AManager was Generated Automaticly.");
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Most branches return directly. The terrain case and the zombie-weapon-on-player case leave
    /// the switch and end the method. A weapon type or layer name not listed here produces no
    /// effect and no damage.
    /// </summary>
    public void hit(string weaponType, string weaponModel, int weaponPower, Vector3 pos, int ownerID, string ownerType, GameObject victimGO, Vector3 contactPoint, Vector3 hitnormal, float mag)
    {
        dd("DamageMan.hit from " + ownerType + " ID " + ownerID + " hit target " + victimGO.name + " with weaponType=" + weaponType + " with power=" + weaponPower);
        int victimID = 0;
        // The layer name, not the tag or component, decides the branch, so renaming a layer in the
        // project silently drops its hits into the default case.
        string victimLayer = LayerMask.LayerToName(victimGO.layer);
        dd("hit layer=" + victimLayer);
        switch (weaponType)
        {
            case "gun":
                switch (victimLayer)
                {
                    case "player":
                        // A hit on the child named remoteCollider is moved to its parent, the
                        // object whose PhotonView identifies the player.
                        if (victimGO.name == "remoteCollider")
                        {
                            victimGO = victimGO.transform.parent.gameObject;
                        }
                        victimID = victimGO.GetComponent<PhotonView>().ownerId;
                        dd("DamageMan.hit from " + ownerType + " ID " + ownerID + " hit player " + victimID + " with weaponType=" + weaponType + " with power=" + weaponPower);
                        // Damage, the streak and the broadcast effect only run on the client whose
                        // own player fired. Any other client calling hit for the same shot returns
                        // here without effect.
                        if (ownerID == PhotonNetwork.player.ID)
                        {
                            dd("DamageMan.hit - My attack (playerID" + ownerID + " just hit playerID " + victimID);
                            showBloodSpurt(contactPoint);
                            photonView.RPC("rpc_showBloodSpurt", PhotonTargets.Others, contactPoint);
                            // When aa.instance.ppturd is 1 the power is forced to 50 and the
                            // streak is left untouched; otherwise the streak either restarts or
                            // grows.
                            if (aa.instance.ppturd == 1)
                            {
                                weaponPower = 50;
                            }
                            else if (pkid != victimID)
                            {
                                // A different victim than last time restarts the streak at 1.
                                pkid = victimID;
                                plastkid = victimID;
                                phits = 1;
                                print("start>>> hit player id " + pkid + " =" + phits);
                            }
                            else
                            {
                                // Same victim again. Example: five gun hits in a row on player 7
                                // bring phits to 5, which is over 4, so shieldFrom(7) runs locally
                                // and rpc_kiddam repeats it on every other client. Each further
                                // hit on player 7 calls it again.
                                phits++;
                                print("hit player id " + pkid + " =" + phits);
                                if (phits > 4)
                                {
                                    PlayerManager.instance.shieldFrom(victimID);
                                    photonView.RPC("rpc_kiddam", PhotonTargets.Others, victimID);
                                }
                            }
                            // The power passed on is the caller's value, or 50 after the override
                            // above.
                            PlayerManager.instance.registerHit(weaponType, weaponModel, weaponPower, ownerID, ownerType, victimID, "player");
                        }
                        return;
                    case "vehicledriver":
                        // Vehicles are identified by the name of the collider's root object, which
                        // VehicleMan turns into a car number and then into the seated player's ID.
                        string cname = victimGO.transform.root.gameObject.name;
                        dd("hit driver collider=" + victimGO + " carname=" + cname);
                        int carnumber = VehicleMan.instance.getCarNumber(victimGO.transform.root.gameObject.name);
                        dd("carnumber=" + carnumber);
                        int pdiDriver = VehicleMan.instance.getPlayerIDdriver(carnumber);
                        dd("pdiDriuver=" + pdiDriver);
                        victimID = pdiDriver;
                        dd("DamageMan.hit from " + ownerType + " ID " + ownerID + " hit player " + victimID + " with weaponType=" + weaponType + " with power=" + weaponPower);
                        // A seat lookup of -1 means no player is in it, so nothing is shown or
                        // registered. This branch also skips the streak and the power override
                        // used for players on foot.
                        if (ownerID == PhotonNetwork.player.ID && victimID != -1)
                        {
                            dd("DamageMan.hit - My attack (playerID" + ownerID + " just hit playerID " + victimID);
                            showBloodSpurt(contactPoint);
                            photonView.RPC("rpc_showBloodSpurt", PhotonTargets.Others, contactPoint);
                            PlayerManager.instance.registerHit(weaponType, weaponModel, weaponPower, ownerID, ownerType, victimID, "player");
                        }
                        return;
                    case "vehiclepassenger":
                        string passengerCarName = victimGO.transform.root.gameObject.name;
                        dd("hit passenger collider=" + victimGO + " carname=" + passengerCarName);
                        int passengerCarNumber = VehicleMan.instance.getCarNumber(passengerCarName);
                        dd("carnumber=" + passengerCarNumber);
                        // Same path as the driver case, but reading the passenger seat.
                        int pdiPassenger = VehicleMan.instance.getPlayerIDpassenger(passengerCarNumber);
                        dd("pdipassenger=" + pdiPassenger);
                        victimID = pdiPassenger;
                        dd("DamageMan.hit from " + ownerType + " ID " + ownerID + " hit player " + victimID + " with weaponType=" + weaponType + " with power=" + weaponPower);
                        if (ownerID == PhotonNetwork.player.ID && victimID != -1)
                        {
                            dd("DamageMan.hit - My attack (playerID" + ownerID + " just hit playerID " + victimID);
                            showBloodSpurt(contactPoint);
                            photonView.RPC("rpc_showBloodSpurt", PhotonTargets.Others, contactPoint);
                            PlayerManager.instance.registerHit(weaponType, weaponModel, weaponPower, ownerID, ownerType, victimID, "player");
                        }
                        return;
                    case "playercarcollider":
                        // The PhotonView sits on the parent of this collider, so the parent is
                        // taken unconditionally, unlike the player case, which does so only for
                        // remoteCollider.
                        victimGO = victimGO.transform.parent.gameObject;
                        victimID = victimGO.GetComponent<PhotonView>().ownerId;
                        dd("DamageMan.hit from " + ownerType + " ID " + ownerID + " hit player " + victimID + " with weaponType=" + weaponType + " with power=" + weaponPower);
                        if (ownerID == PhotonNetwork.player.ID)
                        {
                            dd("DamageMan.hit - My attack (playerID" + ownerID + " just hit playerID " + victimID);
                            showBloodSpurt(contactPoint);
                            photonView.RPC("rpc_showBloodSpurt", PhotonTargets.Others, contactPoint);
                            PlayerManager.instance.registerHit(weaponType, weaponModel, weaponPower, ownerID, ownerType, victimID, "player");
                        }
                        return;
                    // Only logs: hits on this layer never produce effects or damage, whichever
                    // client handles them.
                    case "xxx":
                        dd("hit ship..");
                        if (PhotonNetwork.isMasterClient)
                        {
                            dd("master hit ship..");
                            if (victimGO.tag == "shipNetwork")
                            {
                                dd("tag=shipnetwork..");
                                return;
                            }
                            dd("tag=" + victimGO.tag);
                            return;
                        }
                        else {
                            return;
                        }
                    // Gun hits on terrain end the method without any effect.
                    case "terrain":
                        break;
                    case "staticobjects":
                        dd("bullet hit object=" + victimGO.name + "=" + victimGO.tag);
                        // Only these tags get debris and a bullet-hole decal, both mirrored to
                        // other clients; any other tag on this layer is ignored.
                        if (victimGO.tag == "prop-wood" ||
                            victimGO.tag == "house-wood" ||
                            victimGO.tag == "prop-metal" ||
                            victimGO.tag == "prop-rock" ||
                            victimGO.tag == "house-brick" ||
                            victimGO.tag == "car" ||
                            victimGO.tag == "road")
                        {
                            showBulletDebris(contactPoint, hitnormal);
                            photonView.RPC("rpc_showBulletDebris", PhotonTargets.Others, contactPoint, hitnormal);
                        }
                        return;
                    // Every hit on this layer gets debris and a decal regardless of tag, and no
                    // damage is registered.
                    case "vehicles":
                        dd("bullet hit object=" + victimGO.name + "=" + victimGO.tag);
                        showBulletDebris(contactPoint, hitnormal);
                        photonView.RPC("rpc_showBulletDebris", PhotonTargets.Others, contactPoint, hitnormal);
                        return;
                    // No ownership check here, so every client that calls hit for a zombie
                    // registers it with ZombieManager.
                    case "zombie":
                        dd("zombie " + victimGO.name + " go hit by playerID" + PhotonNetwork.player.ID);
                        Vector3 splatPoint = victimGO.GetComponent<ZombieProps>().bloodSplatPoint.position;
                        showBloodSpurtZombie(contactPoint);
                        photonView.RPC("rpc_showBloodSpurtZombie", PhotonTargets.Others, contactPoint);
                        // The punch sound is sent only to other clients and is not played locally.
                        photonView.RPC("rpc_playSound", PhotonTargets.Others, "punchLeft", contactPoint);
                        // The incoming power is discarded and rebuilt from the model.
                        // Random.Range(1, 66) on ints yields 1 to 65, so carbine gives 406 to 470,
                        // gunm24 and unknown models 506 to 570, and autosniper 951 to 1015.
                        switch (weaponModel)
                        {
                            case "hand-carbine":
                                weaponPower = 405 + UnityEngine.Random.Range(1, 66);
                                break;
                            case "hand-gunm24":
                                weaponPower = 505 + UnityEngine.Random.Range(1, 66);
                                break;
                            case "hand-gunautosniper":
                                weaponPower = 950 + UnityEngine.Random.Range(1, 66);
                                break;
                            default:
                                weaponPower = 505 + UnityEngine.Random.Range(1, 66);
                                break;
                        }
                        // Overrides the model roll: Range(1, 22) yields 1 to 21, so power becomes
                        // 51 to 71.
                        if (aa.instance.ppturd == 1)
                        {
                            weaponPower = 50 + UnityEngine.Random.Range(1, 22);
                        }
                        ZombieManager.instance.registerHit(weaponType, weaponModel, weaponPower, ownerID, ownerType, victimGO.name, mag);
                        return;
                    // The ragdoll is addressed by its root object's name, and the caller's power
                    // is passed unchanged.
                    case "zombieRD":
                        dd("zombieRD " + victimGO.name + " go hit by playerID" + PhotonNetwork.player.ID);
                        showBloodSpurtZombie(contactPoint);
                        photonView.RPC("rpc_showBloodSpurtZombie", PhotonTargets.Others, contactPoint);
                        photonView.RPC("rpc_playSound", PhotonTargets.Others, "punchLeft", contactPoint);
                        ZombieManager.instance.hitRagDoll(weaponType, weaponModel, weaponPower, contactPoint, victimGO.transform.root.gameObject.name);
                        return;
                    default:
                        return;
                }
                break;
            // A zombie attacking a player has no ownership check. The hit sound plays locally
            // only, at a random pitch from 0.8 to 1.2, while the blood spurt is also sent to
            // others. Other layers are ignored.
            case "zombie":
                switch (victimLayer)
                {
                    case "player":
                        victimID = victimGO.GetComponent<PhotonView>().ownerId;
                        SoundManager.instance.playSound("zombieHit", contactPoint, UnityEngine.Random.Range(0.8f, 1.2f), 1f, false, null);
                        showBloodSpurt(contactPoint);
                        PlayerManager.instance.registerHit(weaponType, weaponModel, weaponPower, ownerID, ownerType, victimID, "player");
                        photonView.RPC("rpc_showBloodSpurt", PhotonTargets.Others, contactPoint);
                        break;
                    default:
                        return;
                }
                break;
            // For punches the blood and sound go out from every caller before the ownership check,
            // while only damage and the streak are limited to the puncher's own client.
            case "playerpunch":
                switch (victimLayer)
                {
                    case "player":
                        victimID = victimGO.GetComponent<PhotonView>().ownerId;
                        dd("victim of player punch=" + victimID + " my ID=" + PhotonNetwork.player.ID);
                        dd("DamageMan.hit from " + ownerType + " ID " + ownerID + " hit player " + victimID + " with weaponType=" + weaponType + " with power=" + weaponPower);
                        showBloodSpurt(contactPoint);
                        photonView.RPC("rpc_showBloodSpurt", PhotonTargets.Others, contactPoint);
                        // Only the two named punch models send a sound; any other punch model is
                        // silent.
                        if (weaponModel == "punchLeft")
                        {
                            photonView.RPC("rpc_playSound", PhotonTargets.Others, "punchLeft", contactPoint);
                        }
                        if (weaponModel == "punchRight")
                        {
                            photonView.RPC("rpc_playSound", PhotonTargets.Others, "punchRight", contactPoint);
                        }
                        if (ownerID == PhotonNetwork.player.ID)
                        {
                            if (aa.instance.ppturd == 1)
                            {
                                weaponPower = 50;
                            }
                            else if (pkid != victimID)
                            {
                                pkid = victimID;
                                plastkid = victimID;
                                phits = 1;
                                print("start>>> hit player id " + pkid + " =" + phits);
                            }
                            else
                            {
                                phits++;
                                print("hit player id " + pkid + " =" + phits);
                                // Punches allow a longer streak than guns: shieldFrom starts on
                                // the 21st consecutive punch on the same player.
                                if (phits > 20)
                                {
                                    PlayerManager.instance.shieldFrom(victimID);
                                    photonView.RPC("rpc_kiddam", PhotonTargets.Others, victimID);
                                }
                            }
                            PlayerManager.instance.registerHit(weaponType, weaponModel, weaponPower, ownerID, ownerType, victimID, "player");
                        }
                        return;
                    // Punched zombies bleed at their ZombieProps.bloodSplatPoint rather than the
                    // contact point, and there is no ownership check before registering.
                    case "zombie":
                        dd("zombie " + victimGO.name + " go hit by playerID" + PhotonNetwork.player.ID);
                        Vector3 splatPoint = victimGO.GetComponent<ZombieProps>().bloodSplatPoint.position;
                        showBloodSpurtZombie(splatPoint);
                        photonView.RPC("rpc_showBloodSpurtZombie", PhotonTargets.Others, splatPoint);
                        photonView.RPC("rpc_playSound", PhotonTargets.Others, "punchLeft", contactPoint);
                        if (aa.instance.ppturd == 1)
                        {
                            weaponPower = 50;
                        }
                        ZombieManager.instance.registerHit(weaponType, weaponModel, weaponPower, ownerID, ownerType, victimGO.name, mag);
                        return;
                    default:
                        return;
                }
                break;
            // Melee hits on players run the streak and registerHit for whichever client calls hit,
            // with no ownership check.
            case "meleeHit":
                switch (victimLayer)
                {
                    case "player":
                        victimID = victimGO.GetComponent<PhotonView>().ownerId;
                        dd("Melee...victim of player melee hit=" + victimID + " my ID=" + PhotonNetwork.player.ID);
                        dd("Melee...DamageMan.hit from " + ownerType + " ID " + ownerID + " hit player " + victimID + " with weaponType=" + weaponType + " with power=" + weaponPower);
                        showBloodSpurt(contactPoint);
                        photonView.RPC("rpc_showBloodSpurt", PhotonTargets.Others, contactPoint);
                        photonView.RPC("rpc_playSound", PhotonTargets.Others, "meleeHit", contactPoint);
                        if (aa.instance.ppturd == 1)
                        {
                            // The log prints the power before it is replaced with 50.
                            print("turd...reduced melee power to " + weaponPower);
                            weaponPower = 50;
                        }
                        else if (pkid != victimID)
                        {
                            pkid = victimID;
                            plastkid = victimID;
                            phits = 1;
                            print("start>>> hit player id " + pkid + " =" + phits);
                        }
                        else
                        {
                            phits++;
                            print("hit player id " + pkid + " =" + phits);
                            // Melee shields start on the 8th consecutive hit on the same player.
                            if (phits > 7)
                            {
                                print("======== shield hack");
                                PlayerManager.instance.shieldFrom(victimID);
                                photonView.RPC("rpc_kiddam", PhotonTargets.Others, victimID);
                            }
                        }
                        print("Melee.. damageman, about to do playermanager call...");
                        PlayerManager.instance.registerHit(weaponType, weaponModel, weaponPower, ownerID, ownerType, victimID, "player");
                        return;
                    // Melee on zombies has no ownership check; power drops to 5 when
                    // aa.instance.ppturd is 1.
                    case "zombie":
                        dd("zombie " + victimGO.name + " go hit by playerID" + PhotonNetwork.player.ID);
                        Vector3 splatPoint = victimGO.GetComponent<ZombieProps>().bloodSplatPoint.position;
                        showBloodSpurtZombie(splatPoint);
                        photonView.RPC("rpc_showBloodSpurtZombie", PhotonTargets.Others, splatPoint);
                        if (aa.instance.ppturd == 1)
                        {
                            weaponPower = 5;
                        }
                        // Predicts a kill by comparing the zombie's current health with this hit's
                        // power. The chosen sound is sent to All, so it also plays on this client.
                        // For example, health 30 and power 40 gives -10, which selects
                        // zombiegothit.
                        if (victimGO.GetComponent<ZombieProps>().health - weaponPower <= 0)
                        {
                            photonView.RPC("rpc_playSound", PhotonTargets.All, "zombiegothit", contactPoint);
                        }
                        else {
                            photonView.RPC("rpc_playSound", PhotonTargets.All, "meleeHit", contactPoint);
                        }
                        ZombieManager.instance.registerHit(weaponType, weaponModel, weaponPower, ownerID, ownerType, victimGO.name, mag);
                        return;
                    default:
                        return;
                }
                break;
            // Car hits apply the caller's power as given, with no streak, no override and no
            // ownership check.
            case "carHit":
                switch (victimLayer)
                {
                    case "player":
                        victimID = victimGO.GetComponent<PhotonView>().ownerId;
                        dd("victim of carhit=" + victimID + " my ID=" + PhotonNetwork.player.ID);
                        dd("DamageMan.hit from " + ownerType + " ID " + ownerID + " hit player " + victimID + " with weaponType=" + weaponType + " with power=" + weaponPower);
                        showBloodSpurt(contactPoint);
                        photonView.RPC("rpc_showBloodSpurt", PhotonTargets.Others, contactPoint);
                        photonView.RPC("rpc_playSound", PhotonTargets.Others, "punchLeft", contactPoint);
                        PlayerManager.instance.registerHit(weaponType, weaponModel, weaponPower, ownerID, ownerType, victimID, "player");
                        return;
                    case "zombie":
                        dd("zombie " + victimGO.name + " go hit by car with playerID" + PhotonNetwork.player.ID);
                        Vector3 splatPoint = victimGO.GetComponent<ZombieProps>().bloodSplatPoint.position;
                        showBloodSpurtZombie(splatPoint);
                        photonView.RPC("rpc_showBloodSpurtZombie", PhotonTargets.Others, splatPoint);
                        // Playing locally and then sending to Others has the same reach as sending
                        // to All.
                        playSound("zombiegothit", contactPoint);
                        photonView.RPC("rpc_playSound", PhotonTargets.Others, "zombiegothit", contactPoint);
                        ZombieManager.instance.registerHit(weaponType, weaponModel, weaponPower, ownerID, ownerType, victimGO.name, mag);
                        return;
                    default:
                        return;
                }
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Shared by the local path and the RPC handler so that all clients place the spurt
    /// identically.
    /// </summary>
    void showBloodSpurt(Vector3 pos)
    {
        PSbloodSpurt.transform.position = pos;
        PSbloodSpurt.Play();
    }

    /// <summary>
    /// Handlers tagged RPC are invoked by their string name through photonView.RPC, so renaming one
    /// breaks every sender that uses the old string.
    /// </summary>
    [RPC]
    private void rpc_showBloodSpurt(Vector3 pos)
    {
        showBloodSpurt(pos);
    }

    void showBloodSpurtZombie(Vector3 pos)
    {
        PSbloodSpurtZombie.transform.position = pos;
        PSbloodSpurtZombie.Play();
    }

    [RPC]
    private void rpc_showBloodSpurtZombie(Vector3 pos)
    {
        showBloodSpurtZombie(pos);
    }

    void showTerrainSpurtGrass(Vector3 pos)
    {
        PSterrainSpurtGrass.transform.position = pos;
        PSterrainSpurtGrass.Play();
        // The decal is lifted 0.06 above the hit so it sits on the ground rather than inside it.
        pos.y = pos.y + 0.06f;
        decalTerrainGrass.transform.position = pos;
        // Rotate adds to the current yaw instead of setting it. Integer Range(-180, 180) gives
        // -180 to 179 degrees of extra spin each time.
        decalTerrainGrass.transform.Rotate(0f, UnityEngine.Random.Range(-180, 180), 0f);
    }

    [RPC]
    private void rpc_showTerrainSpurtGrass(Vector3 pos)
    {
        showTerrainSpurtGrass(pos);
    }

    void showTerrainSpurtRock(Vector3 pos)
    {
        PSterrainSpurtRock.transform.position = pos;
        PSterrainSpurtRock.Play();
    }

    void showTerrainSpurtRoad(Vector3 pos)
    {
        PSterrainSpurtRoad.transform.position = pos;
        PSterrainSpurtRoad.Play();
    }

    void showBulletDebris(Vector3 pos, Vector3 hitnormal)
    {
        PSbulletDebris.transform.position = pos;
        PSbulletDebris.Play();
        // The hole is pushed 0.001 out along the surface normal so it renders above the surface,
        // and its up axis is turned to match the normal.
        decalBulletHole.transform.position = pos + hitnormal * 0.001f;
        decalBulletHole.transform.rotation = Quaternion.FromToRotation(Vector3.up, hitnormal);
    }

    [RPC]
    private void rpc_showTerrainSpurtRock(Vector3 pos)
    {
        showTerrainSpurtRock(pos);
    }

    [RPC]
    private void rpc_showTerrainSpurtRoad(Vector3 pos)
    {
        showTerrainSpurtRoad(pos);
    }

    [RPC]
    private void rpc_showBulletDebris(Vector3 pos, Vector3 hitnormal)
    {
        showBulletDebris(pos, hitnormal);
    }

    [RPC]
    private void rpc_playSound(string sname, Vector3 pos)
    {
        playSound(sname, pos);
    }

    /// <summary>
    /// zombiegothit is not a sound name itself. Range(0, 100) gives 0 to 99, so 51 to 99 (49 of
    /// 100) picks variant 1 and the other 51 pick variant 2, each at a random pitch. Any other name
    /// plays at pitch 1.
    /// </summary>
    private void playSound(string sname, Vector3 pos)
    {
        if (sname == "zombiegothit")
        {
            if (UnityEngine.Random.Range(0, 100) > 50)
            {
                SoundManager.instance.playSound("zombiegothit1", pos, UnityEngine.Random.Range(0.8f, 1.2f), 1f, false, null);
            }
            else
            {
                SoundManager.instance.playSound("zombiegothit2", pos, UnityEngine.Random.Range(0.8f, 1.2f), 1f, false, null);
            }
        }
        else
        {
            SoundManager.instance.playSound(sname, pos, 1f, 1f, false, null);
        }
    }

    /// <summary>
    /// The shooter's own aa.instance.ppturd travels with the RPC, so every client chooses the same
    /// sound set as the shooter rather than using its own value.
    /// </summary>
    public void gunSmokeAndSound(string holditemgroup, Vector3 firepoint)
    {
        makeSmokeAndSound(holditemgroup, firepoint, aa.instance.ppturd);
        photonView.RPC("rpc_gunSmokeAndSound", PhotonTargets.Others, holditemgroup, firepoint, aa.instance.ppturd);
    }

    [RPC]
    private void rpc_gunSmokeAndSound(string holditemgroup, Vector3 firepoint, int turd)
    {
        makeSmokeAndSound(holditemgroup, firepoint, turd);
    }

    private void makeSmokeAndSound(string holditemgroup, Vector3 firepoint, int turd)
    {
        PSgunshotSmoke.transform.position = firepoint;
        PSgunshotSmoke.Play();
        if (turd == 1)
        {
            // Integer Range(0, 4) returns 0 to 3, one value per sound, and the default case
            // handles 3.
            switch (UnityEngine.Random.Range(0, 4))
            {
                case 0:
                    {
                        SoundManager.instance.playSound("fart1", firepoint, UnityEngine.Random.Range(0.8f, 1.2f), 1f, false, null);
                        break;
                    }
                case 1:
                    {
                        SoundManager.instance.playSound("fart2", firepoint, UnityEngine.Random.Range(0.8f, 1.2f), 1f, false, null);
                        break;
                    }
                case 2:
                    {
                        SoundManager.instance.playSound("fart3", firepoint, UnityEngine.Random.Range(0.8f, 1.2f), 1f, false, null);
                        break;
                    }
                default:
                    {
                        SoundManager.instance.playSound("fart4", firepoint, UnityEngine.Random.Range(0.8f, 1.2f), 1f, false, null);
                        break;
                    }
            }
        }
        else
        {
            // The sound name is built from the held item group: a group of "x" plays "gunshot-x".
            SoundManager.instance.playSound("gunshot-" + holditemgroup, firepoint, UnityEngine.Random.Range(0.8f, 1.2f), 1f, false, null);
        }
    }

    /// <summary>
    /// All diagnostic messages in hit go through here to Debug.Log.
    /// </summary>
    private void dd(string msg)
    {
        Debug.Log(msg);
    }

    [RPC]
    private void rpc_debug(string msg)
    {
    }

    private int getPlayerDriver(GameObject col)
    {
        return 0;
    }

    [RPC]
    private void rpc_kiddam(int pid)
    {
        print("kiddam, my player id=" + PhotonNetwork.player.ID + " shield from=" + pid);
        PlayerManager.instance.shieldFrom(pid);
    }
}
