/*
 * Plays one climbing run with a physics ragdoll on a rock. Start loads the selected character
 * (peopleID) and rock height from the save and the tagged Loader, and marks already broken limbs
 * as cracked with their springs off. Each Update turns the input axes into hinge spring targets
 * for legs and hands, applies jump impulses and switches into and out of a limp falling state. It
 * also updates height, timer and camera follow or shake. TakeHit, called from body collisions,
 * uses the last falling speed to cut health, roll for bone cracks and write results back through
 * xml.Save().
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(Rigidbody))]
public class PlayerController : MonoBehaviour {

    public float health, maxhealth;

    public bool isFalling;
    public Rigidbody spineRB;
    public FootCollision lFootCollision, rFootCollision;

    public HingeJoint leftSpringUp, leftSpringDown, rightSpringUp, rightSpringDown;
    public ConstantForce force;

    public XML xml;
    public UI ui;

    [Header("Skin")]
    public SkinnedMeshRenderer playerSkin;
    public Material[] skinMats;
    public Mesh[] skinMeshs;

    // Hands
    [Header("Hands")]
    public HandCollision leftHand;
    public HandCollision rightHand;

    public HingeJoint leftSpringHand, rightSpringHand;
    public HingeJoint leftSpringForehand, rightSpringForehand;

    [Header("Parallax")]
    public Transform cameraTransform, bgTransform;

    [Header("Particles")]
    public ParticleSystem dustEmitter, stonesEmitter;

    [Header("UI")]
    public Text meter, timer;
    public Image lhandMeter, rhandMeter;
    public Image lfootIcon, rfootIcon;
    public Image healthBar;

    [Header("Audio")]
    public AudioSource sound, hitsound, fallsound;
    public AudioClip[] footsteps, jumps, bodyfalls, fallvoices, hitvoices, bonescracks, droppedstones;
    public AudioClip[] jumpsW, hitvoicesW, fallvoicesW, jumpsZ, hitvoicesZ, fallvoicesZ;

    public float groundKoeff = 1f, airKoeff = 1f, forceKoeff = 135f, bgOffset = 3.93f;
    /// <summary>
    /// JointSpring is a struct, so these hold copies of each hinge's spring. Update edits a copy's
    /// targetPosition and assigns it back, because editing HingeJoint.spring in place would change
    /// nothing.
    /// </summary>
    private JointSpring leftjointUp = new JointSpring(), leftjointDown = new JointSpring(), rightjointUp = new JointSpring(), rightjointDown = new JointSpring(), lefthandJoint = new JointSpring(), righthandJoint = new JointSpring(), leftforehandJoint = new JointSpring(), rightforehandJoint = new JointSpring();

    private float playTime, curHeight, maxHeight, rockHeight;
    private Transform spineTransform;

    private float horizontal;
    /// <summary>
    /// oldvertical keeps last frame's vertical axis so a jump can be detected as a sign change.
    /// oldvelocity keeps the body speed, updated only while falling, and TakeHit uses it.
    /// </summary>
    private float vertical, oldvertical, oldvelocity;
    private float bonecrackChance;

    private int peopleID;

    private bool shaking;
    private float shakeDecay;
    private float shakeIntensity;
    private Vector3 originalPos, shakedPos;

    void Start() {
        // The save must be loaded before any people or rocks record is read below.
        if (!xml.isLoaded) {
            xml.Load();
        }
        
        Loader loader = GameObject.FindGameObjectWithTag("Loader").GetComponent<Loader>();
        peopleID = loader.peopleID;

        playerSkin.sharedMesh = skinMeshs[peopleID];
        playerSkin.material = skinMats[peopleID];

        health = xml.rocksxml.people[peopleID].health;
        maxhealth = xml.rocksxml.people[peopleID].maxhealth;

        healthBar.fillAmount = health / maxhealth;

        // Limbs broken in earlier runs start cracked with their springs off, so they hang limp and
        // take no input.
        if (xml.rocksxml.people[peopleID].RHandBone) {
            rightHand.cracked = true;
            rightHand.Drop();
            rhandMeter.color = Color.red;
            rhandMeter.fillAmount = 1;
            rightSpringHand.useSpring = false;
        }

        if (xml.rocksxml.people[peopleID].LHandBone) {
            leftHand.cracked = true;
            leftHand.Drop();
            lhandMeter.color = Color.red;
            lhandMeter.fillAmount = 1;
            leftSpringHand.useSpring = false;
        }

        if (xml.rocksxml.people[peopleID].RFootBone) {
            rfootIcon.color = Color.red;
            rFootCollision.cracked = true;
            rightSpringUp.useSpring = false;
            rightSpringDown.useSpring = false;
        }

        if (xml.rocksxml.people[peopleID].LFootBone) {
            lfootIcon.color = Color.red;
            lFootCollision.cracked = true;
            leftSpringUp.useSpring = false;
            leftSpringDown.useSpring = false;
        }

        // Grip strength grows with the hands rating, for example rating 2 gives 3 + 0.5 = 3.5.
        leftHand.SetHandsRating(3 + xml.rocksxml.people[peopleID].handsRating * 0.25f);
        rightHand.SetHandsRating(3 + xml.rocksxml.people[peopleID].handsRating * 0.25f);

        // The crack chance falls as the bones rating rises, for example rating 0 gives 0.8 and
        // rating 4 gives 0.2.
        bonecrackChance = 0.8f - xml.rocksxml.people[peopleID].bonesRating * 0.15f;

        // Start from each hinge's configured spring so the values set in the editor are kept and
        // only targetPosition changes.
        leftjointUp = leftSpringUp.spring;
        leftjointDown = leftSpringDown.spring;

        rightjointUp = rightSpringUp.spring;
        rightjointDown = rightSpringDown.spring;

        lefthandJoint = leftSpringHand.spring;
        righthandJoint = rightSpringHand.spring;

        leftforehandJoint = leftSpringForehand.spring;
        rightforehandJoint = rightSpringForehand.spring;
        
        spineTransform = spineRB.GetComponent<Transform>();

        // IDs 1, 3, 5 and 7 swap in the W voice clips, and 8 and 9 swap in the Z clips. All other
        // IDs keep the default arrays.
        if (peopleID == 1 || peopleID == 3 || peopleID == 5 || peopleID == 7) {
            jumps = jumpsW;
            hitvoices = hitvoicesW;
            fallvoices = fallvoicesW;
        } else if (peopleID == 8 || peopleID == 9) {
            jumps = jumpsZ;
            hitvoices = hitvoicesZ;
            fallvoices = fallvoicesZ;
        }

        // The rock is chosen through loader.rockID, set by RockItem.SelectRock. Its height caps
        // the height meter.
        rockHeight = xml.rocksxml.rocks[loader.rockID].rockHeight;
    }

    void Update() {

        if (!shaking) {
            // The camera eases toward the spine's height, clamped to 0..500, at a rate of 4 per
            // second. This is skipped while shaking, because the shake block sets the position
            // itself.
            cameraTransform.position = Vector3.Lerp(cameraTransform.position, new Vector3(cameraTransform.position.x, Mathf.Clamp(spineTransform.position.y, 0, 500), cameraTransform.position.z), 4 * Time.deltaTime);
        }

        oldvertical = vertical;
        horizontal = CrossPlatformInputManager.GetAxis("Horizontal");
        vertical = CrossPlatformInputManager.GetAxis("Vertical");

        if (!isFalling) {
            if (!rFootCollision.cracked) {
                // Right foot controlling
                rightjointUp.targetPosition = Mathf.Clamp(horizontal, 0, 1) * -90;
                rightSpringUp.spring = rightjointUp;

                // Only negative vertical bends the lower legs. For example, vertical -0.5 gives
                // 0.5 × 90 = 45 degrees on both sides.
                rightjointDown.targetPosition = Mathf.Clamp(vertical, -1, 0) * -90;
                rightSpringDown.spring = rightjointDown;
            }

            if (!lFootCollision.cracked) {
                // Left foot controlling
                leftjointUp.targetPosition = Mathf.Clamp(horizontal, -1, 0) * -90;
                leftSpringUp.spring = leftjointUp;

                leftjointDown.targetPosition = Mathf.Clamp(vertical, -1, 0) * -90;
                leftSpringDown.spring = leftjointDown;
            }

            // Leaning one way relaxes the hand on that side and lets the other hand reach up by
            // vertical × 120 degrees. Above 0.9 the reaching hand grips. At horizontal 0 the hands
            // keep their last targets.
            if (horizontal < 0) {
                if (!rightHand.cracked) {
                    // Falling right hand
                    righthandJoint.targetPosition = 0;
                    rightSpringHand.spring = righthandJoint;

                    rightforehandJoint.targetPosition = 0;
                    rightSpringForehand.spring = rightforehandJoint;
                }

                if (!leftHand.cracked) {
                    // Left hand controlling
                    lefthandJoint.targetPosition = Mathf.Clamp(vertical, 0, 1) * 120;
                    leftSpringHand.spring = lefthandJoint;

                    leftforehandJoint.targetPosition = Mathf.Clamp(vertical, 0, 1) * 120;
                    leftSpringForehand.spring = leftforehandJoint;

                    if (vertical > 0.9f) {
                        ActivateLeftHand();
                    }
                }
            } else if (horizontal > 0) {
                if (!leftHand.cracked) {
                    // Falling left hand
                    lefthandJoint.targetPosition = 0;
                    leftSpringHand.spring = lefthandJoint;

                    leftforehandJoint.targetPosition = 0;
                    leftSpringForehand.spring = leftforehandJoint;
                }                

                if (!rightHand.cracked) {
                    // Right hand controlling
                    righthandJoint.targetPosition = Mathf.Clamp(vertical, 0, 1) * -120;
                    rightSpringHand.spring = righthandJoint;

                    rightforehandJoint.targetPosition = Mathf.Clamp(vertical, 0, 1) * -120;
                    rightSpringForehand.spring = rightforehandJoint;

                    if (vertical > 0.9f) {
                        ActivateRightHand();
                    }
                }
            }

            // A jump fires on the frame the vertical axis goes from negative (crouch) to positive.
            // Both hands let go first so the body can leave the wall.
            if (oldvertical < 0 && vertical > 0) {
                DeactivateLeftHand();
                DeactivateRightHand();
            }

            if (oldvertical < 0 && vertical > 0) {
                // Jump
                if (rFootCollision.grounded && !rFootCollision.cracked) {
                    rFootCollision.grounded = false;
                    spineRB.AddForce(new Vector3(groundKoeff * horizontal, groundKoeff * Mathf.Clamp(vertical * 3, 0, 1), 0), ForceMode.Impulse);

                    ParticleChance(rFootCollision.transform);
                } else if (!rFootCollision.cracked) {
                    spineRB.AddForce(new Vector3(airKoeff * horizontal, airKoeff * Mathf.Clamp(vertical * 3, 0, 1), 0), ForceMode.Impulse);
                }

                if (lFootCollision.grounded && !lFootCollision.cracked) {
                    lFootCollision.grounded = false;
                    spineRB.AddForce(new Vector3(groundKoeff * horizontal, groundKoeff * Mathf.Clamp(vertical * 3, 0, 1), 0), ForceMode.Impulse);

                    ParticleChance(lFootCollision.transform);
                } else if (!lFootCollision.cracked) {
                    spineRB.AddForce(new Vector3(airKoeff * horizontal, airKoeff * Mathf.Clamp(vertical * 3, 0, 1), 0), ForceMode.Impulse);
                }

                // The jump sound plays even when both feet are cracked and no impulse was added.
                JumpSound();
            }

            // Falling starts only when the body drops faster than 4 units/s with neither hand
            // holding. All springs and the constant force switch off so the ragdoll goes limp.
            if (spineRB.velocity.y < -4 && !rightHand.taked && !leftHand.taked) {
                // Falling
                isFalling = true;
                force.enabled = false;
                sound.PlayOneShot(fallvoices[UnityEngine.Random.Range(0, fallvoices.Length)]);
                rightSpringHand.useSpring = false;
                leftSpringHand.useSpring = false;
                rightSpringUp.useSpring = false;
                rightSpringDown.useSpring = false;
                leftSpringUp.useSpring = false;
                leftSpringDown.useSpring = false;
            }
        } else {
            // This speed is kept for TakeHit, which runs from collisions and reads the last
            // falling speed.
            oldvelocity = spineRB.velocity.magnitude;

            // Recovery waits until the body is nearly still. Springs come back only on limbs that
            // are not cracked, and zero health then ends the run.
            if (spineRB.velocity.magnitude <= 0.05f) {
                // Falled
                if (!rightHand.cracked) {
                    rightSpringHand.useSpring = true;
                }

                if (!leftHand.cracked) {
                    leftSpringHand.useSpring = true;
                }

                if (!rFootCollision.cracked) {
                    rightSpringUp.useSpring = true;
                    rightSpringDown.useSpring = true;
                }

                if (!lFootCollision.cracked) {
                    leftSpringUp.useSpring = true;
                    leftSpringDown.useSpring = true;
                }

                isFalling = false;
                force.enabled = true;

                if (health <= 0) {
                    ui.OpenEnd("Die");
                }
            }
        }
                
        // The meter adds 0.62 to the spine height and clamps it to 0..rockHeight, so it never
        // shows more than the rock's height.
        curHeight = Mathf.Clamp(spineTransform.position.y + 0.62f, 0, rockHeight);

        if (curHeight > maxHeight) {
            maxHeight = curHeight;
        }

        meter.text = curHeight.ToString("F2") + "m";

        playTime += Time.deltaTime;
        timer.text = FormatSeconds(playTime);

        // Each frame the shake places the camera at a random offset of radius 0.2 around a
        // smoothed follow point. It then sets z to -10 and y to the spine, so only x actually
        // jitters. Intensity drops by shakeDecay per frame, not per second.
        if (shakeIntensity > 0) {
            originalPos = Vector3.Lerp(originalPos, new Vector3(originalPos.x, Mathf.Clamp(spineTransform.position.y, 0, 500), originalPos.z), 4 * Time.deltaTime);
            shakedPos = originalPos + UnityEngine.Random.insideUnitSphere * 0.2f;
            shakedPos.z = -10;
            shakedPos.y = Mathf.Clamp(spineTransform.position.y, 0, 500);
            cameraTransform.position = shakedPos;

            shakeIntensity -= shakeDecay;

        } else if (shaking) {
            shaking = false;
            // When the shake ends, the camera returns to x = 0 at the follow height.
            cameraTransform.position = new Vector3(0, originalPos.y, -10);
        }
    }

    public void ActivateLeftHand() {
        leftHand.isActive = true;
    }

    public void DeactivateLeftHand() {
        // A particle roll happens only if the hand was gripping, but Drop is called either way.
        if (leftHand.isActive) {
            ParticleChance(leftHand.transform);
        }

        leftHand.Drop();
    }

    public void ActivateRightHand() {
        rightHand.isActive = true;
    }

    public void DeactivateRightHand() {
        if (rightHand.isActive) {
            ParticleChance(rightHand.transform);
        }

        rightHand.Drop();
    }

    public void ParticleChance(Transform emitTransform) {
        // One call in four emits something, split evenly: one dust puff, or 1 to 5 stones with a
        // sound. Range's upper bound 6 is excluded.
        if (UnityEngine.Random.value < 0.25f) {
            if (UnityEngine.Random.value >= 0.5f) {
                Vector3 particlePos = emitTransform.position;
                particlePos.z = -5f;
                dustEmitter.transform.position = particlePos;
                dustEmitter.Emit(1);
            } else {
                stonesEmitter.transform.position = emitTransform.position + new Vector3(0, 0.1f, 0);
                stonesEmitter.Emit(UnityEngine.Random.Range(1, 6));

                DroppedStonesSound();
            }
        }
    }

    public void FootstepSound() {
        sound.PlayOneShot(footsteps[UnityEngine.Random.Range(0, footsteps.Length)]);
    }

    public void JumpSound() {
        sound.PlayOneShot(jumps[UnityEngine.Random.Range(0, jumps.Length)]);
    }

    public void DroppedStonesSound() {
        sound.PlayOneShot(droppedstones[UnityEngine.Random.Range(0, droppedstones.Length)], 0.5f);
    }

    public void BoneCrackSound() {
        sound.PlayOneShot(bonescracks[UnityEngine.Random.Range(0, bonescracks.Length)]);
    }

    /// <summary>
    /// Gives minutes:seconds.hundredths. For example, 75.5 s becomes 7550 hundredths
    /// and shows "01:15.50".
    /// </summary>
    public string FormatSeconds(float elapsed) {
        Int32 intHundredths =   (Int32)(elapsed * 100);
        int minutes         =   intHundredths / 6000;
        int seconds         =  (intHundredths % 6000) / 100;
        int hundredths      =   intHundredths % 100;
        return String.Format("{0:00}:{1:00}.{2:00}", minutes, seconds, hundredths);           
    }

    public void TakeHit(BodyCollision.BodyPart bodyPart) {
        
        // Damage needs a last falling speed above 1 and equals half of it, for example 6 gives 3
        // health. It is floored at 0.
        if (oldvelocity > 1) {
            if (!hitsound.isPlaying) {
                hitsound.PlayOneShot(hitvoices[UnityEngine.Random.Range(0, hitvoices.Length)]);
            }

            if (!fallsound.isPlaying) {
                fallsound.PlayOneShot(bodyfalls[UnityEngine.Random.Range(0, bodyfalls.Length)]);
            }

            // Particle Fall
            Vector3 pos = spineRB.transform.position;
            pos.z = -5;
            dustEmitter.transform.position = pos;
            dustEmitter.Emit(1);

            // Health Calc
            health -= oldvelocity / 2;

            if (health < 0) {
                health = 0;
            }

            healthBar.fillAmount = health / maxhealth;
            xml.rocksxml.people[peopleID].health = health;
            // The hit time is saved so PeopleItem.Start can work out when this character heals.
            xml.rocksxml.people[peopleID].hitTime = System.DateTime.Now.ToString();
            xml.Save();
        }
                
        // Bone cracks need a speed of 7 or more. Each struck limb rolls separately against
        // bonecrackChance and cracks at most once per run.
        if (oldvelocity >= 7) {
            // Bones Crack Calc
            if (bodyPart == BodyCollision.BodyPart.RUpperArm || bodyPart == BodyCollision.BodyPart.RForeArm || bodyPart == BodyCollision.BodyPart.RHand) {
                if (!rightHand.cracked && UnityEngine.Random.value <= bonecrackChance) {
                    BoneCrackSound();
                    rightHand.cracked = true;
                    rightHand.Drop();
                    rhandMeter.color = Color.red;
                    rhandMeter.fillAmount = 1;
                    rightSpringHand.useSpring = false;
                    xml.rocksxml.people[peopleID].RHandBone = true;
                    // The cracks total is kept across runs. The check below sets ach5complete once
                    // it reaches 100.
                    xml.rocksxml.cracks += 1;
                }
            }

            if (bodyPart == BodyCollision.BodyPart.LUpperArm || bodyPart == BodyCollision.BodyPart.LForeArm || bodyPart == BodyCollision.BodyPart.LHand) {
                if (!leftHand.cracked && UnityEngine.Random.value <= bonecrackChance) {
                    BoneCrackSound();
                    leftHand.cracked = true;
                    leftHand.Drop();
                    lhandMeter.color = Color.red;
                    lhandMeter.fillAmount = 1;
                    leftSpringHand.useSpring = false;
                    xml.rocksxml.people[peopleID].LHandBone = true;
                    xml.rocksxml.cracks += 1;
                }
            }

            if (bodyPart == BodyCollision.BodyPart.RThing || bodyPart == BodyCollision.BodyPart.RCalf || bodyPart == BodyCollision.BodyPart.RFoot) {
                if (!rFootCollision.cracked && UnityEngine.Random.value <= bonecrackChance) {
                    BoneCrackSound();
                    rfootIcon.color = Color.red;
                    rFootCollision.cracked = true;
                    rightSpringUp.useSpring = false;
                    rightSpringDown.useSpring = false;
                    xml.rocksxml.people[peopleID].RFootBone = true;
                    xml.rocksxml.cracks += 1;
                }
            }

            if (bodyPart == BodyCollision.BodyPart.LThing || bodyPart == BodyCollision.BodyPart.LCalf || bodyPart == BodyCollision.BodyPart.LFoot) {
                if (!lFootCollision.cracked && UnityEngine.Random.value <= bonecrackChance) {
                    BoneCrackSound();
                    lfootIcon.color = Color.red;
                    lFootCollision.cracked = true;
                    leftSpringUp.useSpring = false;
                    leftSpringDown.useSpring = false;
                    xml.rocksxml.people[peopleID].LFootBone = true;
                    xml.rocksxml.cracks += 1;
                }
            }

            // ach4complete is set once all four limbs are cracked at the same time.
            if (!xml.rocksxml.ach4complete) {
                if (rightHand.cracked && leftHand.cracked && rFootCollision.cracked && lFootCollision.cracked) {
                    xml.rocksxml.ach4complete = true;
                }
            }

            if (!xml.rocksxml.ach5complete) {
                if (xml.rocksxml.cracks >= 100) {
                    xml.rocksxml.ach5complete = true;
                }
            }

            // Shake Calc
            DoShake(UnityEngine.Random.Range(0.051f, 0.101f));

            xml.Save();
        }
    }

    public float GetPlayTime() {
        return playTime;
    }

    public float GetMaxHeight() {
        return maxHeight;
    }

    /// <summary>
    /// Winning adds 100, plus 1.5 coins per unit of height, rounded. For example, a win at 40.3
    /// gives 100 + 60 = 160.
    /// </summary>
    public int CalculateCoins(bool isWinner = false, float finalHeight = 0) {
        int coins = 0;

        if (isWinner) {
            coins += 100;
        }

        coins += Mathf.RoundToInt(finalHeight * 1.5f);

        return coins;
    }

    public void DoShake(float intencity) {
        // The shake starts from the current camera position, and Update smooths this point toward
        // the spine as the shake runs.
        originalPos = cameraTransform.position;
        shakeIntensity = intencity;
        shakeDecay = 0.01f;
        shaking = true;
    }
}
