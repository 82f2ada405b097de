/*
 * Drives an EVP vehicle from the game's input values, and keeps a short history of grounded poses
 * so a stuck car can be respawned. FixedUpdate turns throttle, reverse, steering and nitro into
 * the VehicleController's gas, brake and limits, drains the shared fuel, and adds yaw torque while
 * airborne. Update aims the rear camera, counts wheels off the ground, records recent poses and
 * feeds candidate NPC spawn points into a static list. Respawn walks back through the recorded
 * poses, one older entry per call.
 */
using UnityEngine;
using System.Collections.Generic;
using EVP;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened controller.
    /// </summary>
    public static PlayerController instance;
    public Material tailLightsMaterial;
    public Color tailLightsOnColor;
    public Color tailLightsOffColor;
    public Transform rearCam;

    /// <summary>
    /// Static, so every instance shares it; Update appends to it and keeps at most three points,
    /// oldest first.
    /// </summary>
    public static List<Vector3> npcSpawnPos = new List<Vector3>();
    VehicleController target;
    private bool getNewNPCPos;

    private void Awake()
    {
        instance = this;
    }

    int captureIndex;
    public GameObject nitroEffect;
    private Rigidbody rb;

    public float nitroDriveForce = 20000f;
    public float nitroSpeed = 95f;
    private float regularForce = 10000f;
    private float regularSpeed = 75f;

    Vector3 lastCapturePos = Vector3.zero;
    List<Vector3> capturedPos = new List<Vector3>();
    List<Quaternion> capturedRot = new List<Quaternion>();
    Vector3 npcTempPos = Vector3.zero;
    private bool collision;
    private bool isInAir;
    private Camera mainCamera;

    // Start is called before the first frame update
    void Start()
    {
        npcTempPos = transform.position;
        target = GetComponent<VehicleController>();
        rb = GetComponent<Rigidbody>();
        // Seeding the history with the starting pose gives Respawn an entry to read before the car
        // has moved.
        capturedPos.Add(transform.position);
        capturedRot.Add(transform.rotation);
        // Read after the field defaults are set, so the vehicle's configured limits become the
        // values restored whenever nitro is off.
        regularForce = target.maxDriveForce;
        regularSpeed = target.maxSpeedForward;
        mainCamera = Camera.main;
        VehicleCameraController cam = mainCamera.GetComponent<VehicleCameraController>();
        cam.target = transform.FindChild("Cam");
        lastCapturePos = transform.position;
    }

    void OnCollisionEnter()
    {
        collision = true;
    }
    void OnCollisionExit()
    {
        collision = false;
    }

    void FixedUpdate()
    {
        // Returns before any input is read, so the car only brakes until fuel is refilled or the
        // busted state is cleared.
        if (Game.fuel == 0 || Game.busted)
        {
            target.steerInput = 0;
            target.throttleInput = 0;
            target.brakeInput = 1;
            nitroEffect.SetActive(false);
            return;
        }

        float fuelConsumption = 1;
        if (Inputs.nitro)
        {
            fuelConsumption = 2;
        }

        if (tailLightsMaterial != null)
        {
            tailLightsMaterial.SetColor("_Emission", target.brakeInput > 0 ? tailLightsOnColor : tailLightsOffColor);
        }

        if (!Game.debugMode && !Game.noAds)
        {
            // At full throttle the divisor is 30, so fuel drops by 1/30 per second, or 2/30 with
            // nitro; idle drains 1/60. MoveTowards stops at exactly 0, which the check above
            // relies on.
            Game.fuel = Mathf.MoveTowards(Game.fuel, 0f, Time.deltaTime / Mathf.Lerp(60f, 30f, Mathf.Abs(target.throttleInput)) * fuelConsumption);
        }
        float horizontalAxis = Mathf.Clamp(Inputs.steer.x, -1f, 1f);
        float forwardValue = Mathf.Clamp01(Inputs.throttle);
        float reverseValue = Mathf.Clamp01(-Inputs.throttle);

        //nitro
        if (Inputs.nitro)
        {
            // Nitro forces full forward input whatever the throttle is, and swaps the vehicle's
            // force and speed limits each step.
            forwardValue = 1;
            target.maxDriveForce = nitroDriveForce;
            target.maxSpeedForward = nitroSpeed;

            nitroEffect.SetActive(true);
        }
        else
        {
            if (nitroEffect.activeSelf)
            {
                nitroEffect.SetActive(false);
            }
            target.maxDriveForce = regularForce;
            target.maxSpeedForward = regularSpeed;
        }
        float finalGasValue = 0;
        float finalBrakeValue = 0;
        float speedMagnitude = 0.1f;
        float inputMagnitude = 0.1f;

        // Moving forward faster than 0.1: forward input is gas and reverse input brakes.
        if (target.speed > speedMagnitude)
        {
            finalGasValue = forwardValue;
            finalBrakeValue = reverseValue;
        }
        else if (reverseValue > inputMagnitude)
        {
            // Stopped or rolling backward with reverse held, negative gas drives the car backward.
            finalGasValue = -reverseValue;
            finalBrakeValue = 0;
        }
        else if (forwardValue > inputMagnitude)
        {
            // Forward held while rolling backward faster than 0.1 brakes first; gas is applied
            // only once the speed is above -0.1.
            if (target.speed < -speedMagnitude)
            {
                finalGasValue = 0;
                finalBrakeValue = forwardValue;
            }
            else
            {
                finalGasValue = forwardValue;
                finalBrakeValue = 0;
            }

        }
        else
        {
            finalGasValue = 0;
            finalBrakeValue = 0;
        }

        target.steerInput = horizontalAxis;
        target.throttleInput = finalGasValue;
        target.brakeInput = finalBrakeValue;
        target.handbrakeInput = Input.GetAxis("Jump");
        if (isInAir)
        {
            // Steering yaws the car in the air, with torque scaled by mass, only while local yaw
            // spin stays below 10 rad/s.
            if (Mathf.Abs(transform.InverseTransformVector(rb.angularVelocity).y) < 10)
                rb.AddTorque(transform.up * target.steerInput * rb.mass * 2f);
        }
    }

    void Update()
    {
        Vector3 lookPos = mainCamera.transform.position;
        // Using the rear camera's own height keeps it from tilting, so it turns only about the
        // vertical axis.
        lookPos.y = rearCam.position.y;
        rearCam.LookAt(lookPos);
        // Check if the vehicle is on the ground
        bool anyWheelInAir = false;
        int wheelsInAir = 0;
        foreach (WheelData wheel in target.wheelData)
        {
            if (!wheel.wheel.wheelCollider.isGrounded)
            {
                anyWheelInAir = true;
                wheelsInAir++;
            }
        }
        // Airborne means exactly four wheels are up.
        isInAir = wheelsInAir == 4;

        //respawn
        if (rb.velocity.magnitude <= 0.05f && anyWheelInAir)
        {
            // Respawn is offered only when the car is almost still with a wheel off the ground,
            // which reads as stuck.
            if (Input.GetKeyDown(KeyCode.R))
            {
                Respawn();
            }
        }
        else
        {
            // A pose is recorded after each 5 units of travel, and only when all wheels are
            // grounded.
            if ((Vector3.Distance(lastCapturePos, transform.position) >= 5f) && !anyWheelInAir)
            {
                // Skips recording while the car is within 1.5 units of the oldest stored pose.
                if (capturedPos.Count > 0 && Vector3.Distance(transform.position, capturedPos[0]) < 1.5f)
                {
                    return;
                }
                lastCapturePos = transform.position;
                capturedPos.Add(transform.position);
                capturedRot.Add(transform.rotation);
                // Removing the oldest entry once the count reaches 6 caps the history at five
                // poses.
                if (capturedPos.Count >= 6)
                {
                    capturedPos.RemoveAt(0);
                    capturedRot.RemoveAt(0);
                }
            }
            // The candidate point is published once the car is 15 units from it. A new candidate
            // is taken only after the car is grounded and upright, with its up vector within about
            // 53 degrees of world up.
            if (!getNewNPCPos && Vector3.Distance(npcTempPos, transform.position) >= 15f)
            {
                getNewNPCPos = true;
                npcSpawnPos.Add(npcTempPos);
                if (npcSpawnPos.Count > 3)
                {
                    npcSpawnPos.RemoveAt(0);
                }
            }
            else if (getNewNPCPos && Vector3.Dot(Vector3.up, transform.up) >= 0.6f && !anyWheelInAir)
            {
                getNewNPCPos = false;
                npcTempPos = transform.position;
            }
        }
    }

    public void Respawn()
    {
        // captureIndex counts back from the newest pose; with five entries, successive calls use
        // entries 4, 3, 2, 1 and then return to 4.
        Vector3 pos = capturedPos[capturedPos.Count - 1 - captureIndex] + Vector3.up * 2;
        transform.rotation = capturedRot[capturedPos.Count - 1 - captureIndex];
        //raycast for ground
        RaycastHit hit;
        if (Physics.Raycast(pos, -Vector3.up, out hit, 100))
        {
            //we found ground
            pos = hit.point + Vector3.up;
            // Keeps only the heading of the stored rotation, so the car lands level on the ground
            // found below it.
            transform.rotation = Quaternion.LookRotation(capturedRot[capturedPos.Count - 1 - captureIndex] * Vector3.forward, Vector3.up);
        }
        transform.position = pos;

        // Clearing velocity stops the car from carrying its stuck motion into the new pose.
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        //go to next earlier position next time
        captureIndex++;
        //if we run out, loop around
        if (captureIndex >= capturedPos.Count - 1)
        {
            captureIndex = 0;
        }
    }
}
