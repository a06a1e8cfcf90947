/*
 * Drives the player car along parallel tracks. Each physics step moves it forward at the game
 * speed times speedMultipler and a coin-truck distance factor, eases its x toward the centre of
 * currentTrack, tilts the body from the strafe velocity, and asks the active generator for new
 * road. Braking, turbo and crash recovery are coroutines that all write the shared speedMultipler,
 * while timed flags block steering, braking or turbo input. Trigger and collision handlers push
 * the car off the coin truck and obstacles, damage the truck or the GameManager's playerHP, and
 * trigger crash sounds. Nitro drains while speedMultipler is above 1 and refills otherwise.
 */
using System.Collections;
using UnityEngine;

public class CarBehaviour : MonoBehaviour
{
    // Editor
    public int currentTrack = 2;
    public Transform shadow;
    public float strafeSpeed = 3.5f;
    public float yRotationFactor = 2.75f;
    public float zRotationFactor = 3.5f;
    [HideInInspector]
    public float speedMultipler = 1f;
    public float brakeMultipler = 0.6f;
    public float turboMultipler = 1.15f;
    public GameObject sparksPrefab;
    [Range(0f, 0.2f)]
    public float damageResistance;
    /// <summary>
    /// Kept in 0..1 by FixedUpdate. The burn and regen rates are per fixed step, so at the default
    /// burn rate a full tank lasts about 44 steps.
    /// </summary>
    public float nitro = 1f;
    public float nitroRegenRate = 0.005f;
    public float nitroBurnRate = 0.023f;
    public float turboFOV = 20f;

    // Private
    private Transform _transform;
    private Rigidbody _rigidbody;
    private int lastTrack = 2;
    private float currentStrafeVelocity;
    private float previousStrafeVelocity;
    /// <summary>
    /// Reduced each step to -1, 0 or 1 by CalculateDesiredPosition, then smoothed in
    /// CalculateDesiredRotation to roll the car.
    /// </summary>
    private float strafeVelocityChange;
    private float smoothedStrafeVelocityChange;
    private float smoothedStrafeVelocityChangeVelocity;
    private float xRotationVelocity;
    /// <summary>
    /// Index into StraightEndlessGenerator.generators, advanced cyclically by ChangeGenerator.
    /// </summary>
    private int currentGenerator = 0;
    private bool steeringDisabled;
    private bool brakingDisabled;
    private bool turboDisabled;
    /// <summary>
    /// Set by CutBrakesFor and CutTurboFor. FixedUpdate copies them into brakingDisabled and
    /// turboDisabled when nothing else disables those.
    /// </summary>
    private bool brakesCut;
    private bool turboCut;
    private Vector3 shadowRotation;
    private Vector3 shadowStartRotation;
    /// <summary>
    /// Extra forward factor that eases toward 0.98, 1 or 1.2 to hold the car in a band behind the
    /// coin truck.
    /// </summary>
    private float cointruckDistanceSpeedMultipler = 1;

    // Private (computed)
    private float baseStrafeSpeed;
    /// <summary>
    /// Reapplies the current addon bonuses on every read.
    /// </summary>
    public float StrafeSpeed { get { UpdateStats(); return strafeSpeed; } }
    private float defaultFOV;
    private float desiredFOV;
    private float baseDamageResistance;
    public float DamageResistance { get { UpdateStats(); return damageResistance; } }
    private Skidmarks skidmarks;
    private ParticleEmitter skidSmoke;
    private WheelData[] wheelsData;

    /// <summary>
    /// Requires shadow and a main camera. The camera's starting FOV becomes the base that turbo
    /// scales.
    /// </summary>
    void Awake()
    {
        _transform = transform;
        _rigidbody = rigidbody;
        shadowStartRotation = shadow.rotation.eulerAngles;
        baseStrafeSpeed = strafeSpeed;
        baseDamageResistance = damageResistance;
        defaultFOV = Camera.main.fieldOfView;
        desiredFOV = defaultFOV;
    }

    void Start()
    {
        UpdateStats();

        // With no GameManager in the scene, the script stops updating and all child colliders are
        // turned off, so the car neither moves nor collides.
        if (FindObjectOfType(typeof(GameManager)) == null)
        {
            enabled = false;
            foreach (Collider col in transform.GetComponentsInChildren<Collider>())
                col.enabled = false;
            return;
        }
                
        // Steering stays locked for the first 1.25 seconds.
        DisableSteeringFor(1.25f);
        skidmarks = FindObjectOfType(typeof(Skidmarks)) as Skidmarks;
        skidSmoke = skidmarks.GetComponentInChildren<ParticleEmitter>();
        // One WheelData per WheelBehaviour child. It holds the wheel's transform and the last
        // skidmark index used by BrakeOn_.
        var wheelsFound = GetComponentsInChildren<WheelBehaviour>();
        wheelsData = new WheelData[wheelsFound.Length];
        for (int i = 0; i < wheelsFound.Length; i++)
        {
            wheelsData[i] = new WheelData();
            wheelsData[i].position = wheelsFound[i].transform;
        }
    }

    void UpdateStats()
    {
        // Each spoiler level adds 0.1, e.g. base 3.5 with spoiler 2 gives 3.7. A higher
        // strafeSpeed shortens the SmoothDamp time 1/strafeSpeed and the steering locks in
        // OnCollisionEnter.
        strafeSpeed = baseStrafeSpeed + GetComponent<CarAddons>().currentSpoiler * 0.1f;
        damageResistance = baseDamageResistance + GetComponent<CarAddons>().currentBumper * 0.05f;
    }

    /// <summary>
    /// Only the sign of direction is used, so every call moves at most one track. The result is
    /// clamped to the generator's track range, so at an edge the track stays put but lastTrack is
    /// still overwritten.
    /// </summary>
    public void ChangeTrack(int direction)
    {
        if (steeringDisabled || direction == 0)
            return;

        lastTrack = currentTrack;
        currentTrack = Mathf.Clamp(currentTrack + (int)Mathf.Sign(direction), 0, StraightEndlessGenerator.numberOfTracks - 1);
    }

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so a disabled car does not switch generators.
        StraightEndlessGenerator.OnGenerationListEOL += ChangeGenerator;
    }

    void OnTriggerEnter(Collider collision)
    {
        // Truck damage falls with truckNo and rises with bumper level. For example, truckNo 3 with
        // bumper 1 gives 0.2-0.099+0.1=0.201 for a rear hit and 0.4-0.15+0.2=0.45 for a side hit,
        // and both are clamped before use.
        float damageObstacle = 0.2f - 0.033f * SingletonBehaviour<MobManager>.instance.truckNo + GetComponent<CarAddons>().currentBumper * 0.1f;
        float damageCoinTruck = 0.4f - 0.05f * SingletonBehaviour<MobManager>.instance.truckNo + GetComponent<CarAddons>().currentBumper * 0.2f;
        
        if (coinTruckBehaviour == null) return;
        
        if (SingletonBehaviour<StraightEndlessCamera>.instance != null && collision.tag != "Chest")
            SingletonBehaviour<StraightEndlessCamera>.instance.Shake();

        // A side hit snaps currentTrack to the lane beside the truck on the car's side and damages
        // the truck. Hit gets -4 when the collider's x is below the car's and 4 when above.
        if (coinTruckBehaviour != null && collision.gameObject.name == "sides")
        {
            if (collision.transform.position.x < transform.position.x)
            {
                currentTrack = coinTruckBehaviour.currentTrack + 1;
                coinTruckBehaviour.hitPoints -= Mathf.Clamp(damageCoinTruck, 0.05f, 1.0f);
                coinTruckBehaviour.Hit(-4);
            }
            else if (coinTruckBehaviour != null)
            {
                if (collision.transform.position.x > transform.position.x)
                {
                    currentTrack = coinTruckBehaviour.currentTrack - 1;
                    coinTruckBehaviour.hitPoints -= Mathf.Clamp(damageCoinTruck, 0.05f, 1.0f);
                    coinTruckBehaviour.Hit(4);
                }
            }
            // The short lock keeps steering input from overriding the forced track straight away.
            SingletonBehaviour<GameManager>.instance.playerCarBehaviour.DisableSteeringFor(0.25f);
            BangedOnSomething(0.8f);
        }
        else if (collision.gameObject.name == "rear")
        {
            // A rear hit slows the car to 0.45, and damages the truck only while its hitPoints is
            // above 0.2.
            BangedOnSomething(0.45f);
            
            if (coinTruckBehaviour.hitPoints > 0.2)
            {
                coinTruckBehaviour.hitPoints -= Mathf.Clamp(damageObstacle, 0.02f, 1.0f);
            }
        }
    }
    
    /// <summary>
    /// While the car stays inside the truck's side trigger, this keeps forcing the adjacent track
    /// each physics step, comparing against the truck's own position.
    /// </summary>
    void OnTriggerStay(Collider collision)
    {
        if (coinTruckBehaviour == null)
        return;
        if (collision.gameObject.name == "sides")
        {
            if (coinTruckBehaviour.transform.position.x < transform.position.x)
            {
                currentTrack = coinTruckBehaviour.currentTrack + 1;
            }
            else if (coinTruckBehaviour.transform.position.x > transform.position.x)
            {
                currentTrack = coinTruckBehaviour.currentTrack - 1;
            }
            SingletonBehaviour<GameManager>.instance.playerCarBehaviour.DisableSteeringFor(0.25f);
        }
    }

    void OnDisable()
    {
        StraightEndlessGenerator.OnGenerationListEOL -= ChangeGenerator;
    }

    /// <summary>
    /// Restarting the coroutine by name replaces any remaining lock with the new duration, even a
    /// shorter one.
    /// </summary>
    public void DisableSteeringFor(float time)
    {
        StopCoroutine("DisableSteeringFor_");
        StartCoroutine("DisableSteeringFor_", time);
    }

    IEnumerator DisableSteeringFor_(float time)
    {
        steeringDisabled = true;
        yield return new WaitForSeconds(time);
        steeringDisabled = false;
    }

    /// <summary>
    /// Order per step: request road, move and rotate the body, keep the shadow upright, update
    /// nitro and the brake and turbo locks, ease the FOV, then check the outer bounds.
    /// </summary>
    void FixedUpdate()
    {
        ChunkGeneration();
        _rigidbody.MovePosition(CalculateDesiredPosition());
        _rigidbody.MoveRotation(CalculateDesiredRotation());
        // The shadow keeps only the car's yaw; pitch and roll are reset to their start values.
        shadowRotation = shadow.rotation.eulerAngles;
        shadowRotation.x = shadowStartRotation.x;
        shadowRotation.z = shadowStartRotation.z;
        shadow.rotation = Quaternion.Euler(shadowRotation);

        if (speedMultipler > 1f)
        {
            // Running dry while boosting ends turbo and blocks it for 0.5 s. Braking stays locked
            // until speedMultipler is back to 1 or below, where the else branch restores
            // brakesCut.
            if (nitro == 0f)
            {
                StopTurbo();
                CutTurboFor(0.5f);
                brakingDisabled = true;
            }
            nitro = Mathf.Clamp(nitro - nitroBurnRate, 0f, 1f);
        }
        else
        {
            nitro = Mathf.Clamp(nitro + nitroRegenRate, 0f, 1f);
            brakingDisabled = brakesCut;
        }

        // Turbo cannot start while braking or while recovering below 1.
        if (speedMultipler < 1f)
            turboDisabled = true;
        else
            turboDisabled = turboCut;

        // For example, a default FOV of 60 with turboMultipler 1.15 targets 69.
        if (speedMultipler > 1f)
            desiredFOV = defaultFOV * speedMultipler;
        else
            desiredFOV = defaultFOV;

        // Lerping each step by fixedDeltaTime*6.5 eases exponentially, covering about 13% of the
        // gap per step at a 0.02 s step.
        Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, desiredFOV, Time.fixedDeltaTime * 6.5f);

        // Past the outer edges of tracks 0 and 3, the car takes a light bang and its track index
        // is clamped to 0..3.
        if (transform.position.x < StraightEndlessGenerator.TrackX(0) - StraightEndlessGenerator.trackWidth / 2f || transform.position.x > StraightEndlessGenerator.TrackX(3) + StraightEndlessGenerator.trackWidth / 2f)
        {
            SingletonBehaviour<GameManager>.instance.playerCarBehaviour.BangedOnSomething(0.1f);
            currentTrack = Mathf.Clamp(currentTrack, 0, 3);
        }
    }

    void ChunkGeneration()
    {
        // Once the car is more than 15 units past the current node, the active generator advances
        // one segment, at most once per step.
        if (StraightEndlessGenerator.currentNodePosition + 15 < _transform.position.z)
            StraightEndlessGenerator.generators[currentGenerator].MoveToNextSegment();
    }

    void ChangeGenerator()
    {
        // Runs when a generator's list ends and cycles to the next generator, wrapping to 0.
        currentGenerator = (1 + currentGenerator) % StraightEndlessGenerator.generators.Length;
        Debug.Log("Generator " + StraightEndlessGenerator.generators[currentGenerator].generatorName);
    }

    Vector3 CalculateDesiredPosition()
    {
        var desiredPosition = _rigidbody.position;
        if (coinTruckBehaviour != null)
        {
            // Closer than a fifth of coinTruckDistance behind the truck, or ahead of it, eases
            // toward 0.98. Farther than coinTruckDistance behind eases toward 1.2, and in between
            // toward 1.
            if (desiredPosition.z > coinTruckBehaviour.transform.position.z - SingletonBehaviour<MobManager>.instance.coinTruckDistance*0.2f)
                cointruckDistanceSpeedMultipler = Mathf.Lerp(cointruckDistanceSpeedMultipler, 0.98f, Time.fixedDeltaTime);
            else if (desiredPosition.z < coinTruckBehaviour.transform.position.z - SingletonBehaviour<MobManager>.instance.coinTruckDistance)
                cointruckDistanceSpeedMultipler = Mathf.Lerp(cointruckDistanceSpeedMultipler, 1.2f, Time.fixedDeltaTime);
            else
                cointruckDistanceSpeedMultipler = Mathf.Lerp(cointruckDistanceSpeedMultipler, 1f, Time.fixedDeltaTime);
        }
        // SmoothDamp reaches the target track in roughly 1/strafeSpeed seconds, with lateral speed
        // capped at 12.5 units per second.
        desiredPosition.x = Mathf.SmoothDamp(_rigidbody.position.x, StraightEndlessGenerator.TrackX(currentTrack), ref currentStrafeVelocity, 1f / strafeSpeed, 12.5f, Time.fixedDeltaTime);
        // For example, speed 20, multiplier 1.15, factor 1 and a 0.02 s step advance the car 0.46
        // units.
        desiredPosition.z = _rigidbody.position.z + (SingletonBehaviour<GameManager>.instance.speed * speedMultipler) * Time.fixedDeltaTime * cointruckDistanceSpeedMultipler;
        // A drop in strafe velocity of more than 0.1 since the previous step becomes -1, a rise
        // becomes 1, and anything smaller becomes 0.
        strafeVelocityChange = previousStrafeVelocity - currentStrafeVelocity;
        if (strafeVelocityChange > 0.1f)
            strafeVelocityChange = -1f;
        else if (strafeVelocityChange < -0.1f)
            strafeVelocityChange = 1f;
        else
            strafeVelocityChange = 0f;
        previousStrafeVelocity = currentStrafeVelocity;
        return desiredPosition;
    }

    /// <summary>
    /// Pitch from brake and bang tilts eases back to 0 at fixedDeltaTime*2 per step. Yaw follows
    /// strafe velocity directly, and roll follows the smoothed velocity change.
    /// </summary>
    Quaternion CalculateDesiredRotation()
    {
        var desiredRotation = _rigidbody.rotation.eulerAngles;
        desiredRotation.x = 0f;
        desiredRotation = Quaternion.Slerp(_rigidbody.rotation, Quaternion.Euler(desiredRotation), Time.fixedDeltaTime * 2f).eulerAngles;
        desiredRotation.y = currentStrafeVelocity * yRotationFactor;
        smoothedStrafeVelocityChange = Mathf.SmoothDamp(smoothedStrafeVelocityChange, strafeVelocityChange, ref smoothedStrafeVelocityChangeVelocity, 0.5f / strafeSpeed);
        desiredRotation.z = smoothedStrafeVelocityChange * zRotationFactor;
        return Quaternion.Euler(desiredRotation);
    }

    /// <summary>
    /// The brake and release coroutines exclude each other: starting one stops the other by name.
    /// Both calls are ignored while braking is disabled.
    /// </summary>
    public void StartBraking()
    {
        if (brakingDisabled) return;
        StopCoroutine("BrakeOff_");
        StartCoroutine("BrakeOn_");
    }

    public void StopBraking()
    {
        if (brakingDisabled) return;
        StopCoroutine("BrakeOn_");
        StartCoroutine("BrakeOff_");
    }

    IEnumerator BrakeOn_()
    {
        // Each step lowers the multiplier by 0.045 toward brakeMultipler, pitches the body by the
        // remaining gap times PI degrees, and lays skidmarks and smoke at every wheel. From 1 to
        // 0.6 this takes 9 steps, and the clamp lands exactly on the target so the loop ends.
        while (speedMultipler != brakeMultipler)
        {
            speedMultipler = Mathf.Clamp(speedMultipler - 0.045f, brakeMultipler, 1f);
            rigidbody.MoveRotation(rigidbody.rotation * Quaternion.Euler((speedMultipler - brakeMultipler) * Mathf.PI, 0f, 0f));
            foreach (var wheel in wheelsData)
            {
                // lastSkidmark links each new mark to the wheel's previous one. BrakeOff_ resets
                // it to -1, so the next braking starts a new trail.
                wheel.lastSkidmark = skidmarks.AddSkidMark(wheel.position.position, Vector3.up, 10f, 0.1f, wheel.lastSkidmark);
                skidSmoke.Emit(wheel.position.position - _transform.forward / 3f, _rigidbody.velocity, 0.3f, 5f, new Color(1f, 1f, 1f, 1f), 0f, 4f);
            }
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator BrakeOff_()
    {
        // Recovers at 0.015 per step, so going from 0.6 back to 1 takes about 27 steps.
        while (speedMultipler != 1)
        {
            foreach (var wheel in wheelsData)
                wheel.lastSkidmark = -1;
            speedMultipler = Mathf.Clamp(speedMultipler + 0.015f, brakeMultipler, 1f);
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Not cancelled by name, so overlapping cuts each clear the flags when their own time ends.
    /// </summary>
    public void CutBrakesFor(float time)
    {
        StartCoroutine(CutBrakesFor_(time));
    }

    IEnumerator CutBrakesFor_(float time)
    {
        brakingDisabled = brakesCut = true;
        yield return new WaitForSeconds(time);
        brakingDisabled = brakesCut = false;
    }

    public void StartTurbo()
    {
        if (turboDisabled) return;
        // Turbo needs more than 0.2 nitro to start. Once running, it lasts until stopped or until
        // FixedUpdate finds nitro at 0.
        if (nitro > 0.2f)
        {
            StopCoroutine("TurboOff_");
            StartCoroutine("TurboOn_");
        }
    }

    public void StopTurbo()
    {
        if (turboDisabled) return;
        StopCoroutine("TurboOn_");
        StartCoroutine("TurboOff_");
    }

    IEnumerator TurboOn_()
    {
        while (speedMultipler != turboMultipler)
        {
            // From 1 to 1.15 at 0.045 per step takes 4 steps, and the clamp lands exactly on
            // turboMultipler so the loop ends.
            speedMultipler = Mathf.Clamp(speedMultipler + 0.045f, 0f, turboMultipler);
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator TurboOff_()
    {
        while (speedMultipler != 1)
        {
            // The clamp floor of 1 keeps turbo release from slowing the car below cruising.
            speedMultipler = Mathf.Clamp(speedMultipler - 0.015f, 1f, turboMultipler);
            yield return new WaitForFixedUpdate();
        }
    }

    public void CutTurboFor(float time)
    {
        StartCoroutine(CutTurboFor_(time));
    }

    IEnumerator CutTurboFor_(float time)
    {
        turboDisabled = turboCut = true;
        yield return new WaitForSeconds(time);
        turboDisabled = turboCut = false;
    }

    /// <summary>
    /// Sets an absolute nose-up rotation, cancels every speed coroutine, briefly cuts brakes and
    /// turbo, then drops speed to the target and recovers it.
    /// </summary>
    void BangedOnSomething(float targetSpeedMultipler = 0.1f)
    {
        rigidbody.MoveRotation(Quaternion.Euler( 7.5f, 0f, 0f));
        StopCoroutine("BangedOnSomething_");
        StopCoroutine("BrakeOn_");
        StopCoroutine("BrakeOff_");
        StopCoroutine("TurboOn_");
        StopCoroutine("TurboOff_");
        CutBrakesFor(0.06f);
        CutTurboFor(0.5f);
        StartCoroutine("BangedOnSomething_", targetSpeedMultipler);
    }

    IEnumerator BangedOnSomething_(float targetSpeedMultipler)
    {
        speedMultipler = targetSpeedMultipler;
        while (speedMultipler != 1)
        {
            // For example, recovering from 0.1 back to 1 takes 60 steps at 0.015 each.
            speedMultipler = Mathf.Clamp(speedMultipler + 0.015f, 0f, 1f);
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// A playerHP of exactly -1 makes the call do nothing, and at 0 only the hit frame shows.
    /// Otherwise HP drops, floored at 0, and the final or normal crash sound plays. With
    /// includeResistance, 0.4 at resistance 0.1 becomes 0.36.
    /// </summary>
    public void Damage(float amount, bool includeResistance = false)
    {
        if (SingletonBehaviour<GameManager>.instance.playerHP == -1f) return;
        SingletonBehaviour<HitFrame>.instance.ShowHitFrame();
        if (SingletonBehaviour<GameManager>.instance.playerHP > 0f)
        {
            SingletonBehaviour<GameManager>.instance.playerHP -= amount * (includeResistance ? (1f - damageResistance) : 1);
            if (SingletonBehaviour<GameManager>.instance.playerHP < 0f)
                SingletonBehaviour<GameManager>.instance.playerHP = 0f;
            if (SingletonBehaviour<GameManager>.instance.playerHP == 0f)
                SingletonBehaviour<CarSounds>.instance.PlayFinalCrash();
            else
                SingletonBehaviour<CarSounds>.instance.PlayCrash();
        }
    }

    void GenerateSparks(Vector3 position)
    {
        Instantiate(sparksPrefab, position, Quaternion.identity);
    }

    /// <summary>
    /// Null when there is no GameManager instance; otherwise the coin truck the manager currently
    /// holds.
    /// </summary>
    CoinTruckBehaviour coinTruckBehaviour { get { return SingletonBehaviour<GameManager>.instance != null ? SingletonBehaviour<GameManager>.instance.coinTruckBehaviour : null; } }

    void OnCollisionEnter(Collision collision)
    {
        if (SingletonBehaviour<GameManager>.instance.playerHP == -1f) return;
        // The first contact whose normal rounds to ±1 on x, or to -1 on z or y, sets one flag and
        // ends the scan.
        bool colRight = false, colLeft = false, colUp = false;
        foreach (var contact in collision.contacts)
        {
            if (Mathf.RoundToInt(contact.normal.x) == 1)
            {
                colRight = true;
                break;
            }
            else if (Mathf.RoundToInt(contact.normal.x) == -1)
            {
                colLeft = true;
                break;
            }
            else if (Mathf.RoundToInt(contact.normal.z) == -1 || Mathf.RoundToInt(contact.normal.y) == -1)
            {
                colUp = true;
                break;
            }
        }
        if (SingletonBehaviour<StraightEndlessCamera>.instance != null && collision.gameObject.tag != "Chest")
            SingletonBehaviour<StraightEndlessCamera>.instance.Shake();
        // Side hits push the car one track, spawn sparks and lock steering for a time scaled by
        // 1/strafeSpeed. Obstacles also deal damage reduced by damageResistance; the coin truck
        // deals none.
        if (collision.gameObject.tag == "Obstacle" || collision.gameObject.tag == "CoinTruck")
            if (colRight)
            {
                ChangeTrack(1);
                GenerateSparks(_transform.position + new Vector3(-0.3f, 0.1f, 0f) + _transform.forward);
                if (coinTruckBehaviour != null && collision.gameObject.tag == "CoinTruck")
                {
                    // A track to the right of the truck is pulled back to the lane next to it.
                    if (coinTruckBehaviour.currentTrack < currentTrack)
                        currentTrack = coinTruckBehaviour.currentTrack + 1;
                    DisableSteeringFor(1.25f / strafeSpeed);
                }
                else
                {
                    DisableSteeringFor(0.75f / strafeSpeed);
                    Damage(0.38736486f * (1f - damageResistance), false);
                }
            }
            else if (colLeft)
            {
                ChangeTrack(-1);
                GenerateSparks(_transform.position + new Vector3(0.3f, 0.1f, 0f) + _transform.forward);
                if (collision.gameObject.tag == "CoinTruck")
                {
                    if (coinTruckBehaviour != null)
                        if (coinTruckBehaviour.currentTrack > currentTrack)
                            currentTrack = coinTruckBehaviour.currentTrack - 1;
                    DisableSteeringFor(0.25f / strafeSpeed);
                }
                else
                {
                    DisableSteeringFor(0.25f / strafeSpeed);
                    Damage(0.38736486f * (1f - damageResistance), false);
                }
            }
            else if (colUp)
            {
                // A front or underside hit from anything but the coin truck deals damage. Every
                // such hit slows the car to 0.1, from which it recovers.
                if (collision.gameObject.tag != "CoinTruck")
                    Damage(0.41736487f * (1f - damageResistance), false);
                BangedOnSomething(0.1f);
            
                if(collision.transform.position.x == -1.5f || collision.transform.position.x == -0.5f)
                {
                Debug.Log (collision.transform.name);
                Damage(Mathf.PI, false);
                }

            }
    }

    /// <summary>
    /// Each step in contact with the truck keeps the car on the adjacent track. Steering is locked
    /// only when the truck's x is below the car's.
    /// </summary>
    void OnCollisionStay(Collision collision)
    {
        if (coinTruckBehaviour != null && collision.gameObject.tag == "CoinTruck")
        {
            if (collision.transform.position.x < transform.position.x)
            {
                currentTrack = coinTruckBehaviour.currentTrack + 1;
                SingletonBehaviour<GameManager>.instance.playerCarBehaviour.DisableSteeringFor(0.2f);
            }
            else if (collision.transform.position.x > transform.position.x)
            {
                currentTrack = coinTruckBehaviour.currentTrack - 1;
            }
        }
        else if (collision.gameObject.tag == "Obstacle")
        {

        }
    }
}
