/*
 * Runs a lane-based runner character that follows a spline. Start wires swipe callbacks and caps
 * rune charges. Each frame, Update runs input, movement, buff timers and the special projectile,
 * then derives level progress from the parent's tween. Until done4 is set, MovementAndRotation
 * keeps calling PrepareCharacters, a timed chain that snaps objects to firstNode and enables path
 * tweens stage by stage; done2 is the point where input, head tracking and special charging begin.
 * Swipes and movement keys only set pending direction flags (hDir, vDir) that ManageInput
 * consumes. Collisions come in through OnTriggerDisambiguate and branch into hazard, pickup or
 * finish handling, which update LevelMaster objectives, score and stars and raise the public
 * events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System; //allows [Serializable] (which converts monobehaviours into visible classes);

//object controlling various mechanics of the player
public class PlayerController : MonoBehaviour
{
    //array of grouped sounds (per character)
    public PlayerSounds[] playerSounds;
    //specific sound per key action
    public AudioClip[] associatedAudio;

    //regulates player movement speed
    public float speed;
    //world Y location for jumping
    public float jumpLocation;
    //regulates speed of lane shifting left/right
    public float shiftSpeed;
    //height of jump
    public float jumpForce;
    //layers of the groundmask
    public LayerMask groundMask;
    //pickup objects
    public GameObject[] buffPFs;
    //special attack objects
    public GameObject[] projectilePFs;

    //will ignore hazard collision
    public bool ignoreHazards;
    //will cause time slow interaction on tutorial
    public bool tutorialTimeSlow;
    //using abilities cap to prevent certain inputs
    public bool preventJump;
    public bool preventSlide;
    public bool preventLeftStrafe;
    public bool preventRightStrafe;
    //how full the special attack bar is (affects using special attack)
    public bool specialActive;
    /// <summary>
    /// Charged in Update once done2 is set, at 0.01 times specialAttackChargeRateMult per second,
    /// so with a multiplier of 1 an empty bar takes 100 seconds to fill; scallops add 0.05 times
    /// the multiplier, and Update sets it back to 1 on the next frame once it reaches or passes 1.
    /// </summary>
    public float specialAttackFillPercent;
    /// <summary>
    /// Multiplied in SpecialUpdate by 500 divided by the number of path nodes, then added each
    /// second to the projectile's path fraction.
    /// </summary>
    public float specialAttackProjectileSpeed;
    /// <summary>
    /// Added to Time.time when firing to give specialAttackExpiration.
    /// </summary>
    public float specialAttackDuration;
    /// <summary>
    /// Absolute Time.time at which SpecialUpdate stops moving the projectile and calls Explode.
    /// </summary>
    public float specialAttackExpiration;
    //distance from start to finish (in meters)
    public float totalLengthOfLevel;

    //array of pickups
    public int[] usableRunes;
    //array of cooldowns (length specific to amount of buff types)
    public float[] buffCooldowns;
    //array of remaining cooldown percentages
    public float[] buffRemainingPercents;
    //array of actual expiration times (for percentages)
    public float[] buffExpirationTime;
    //array of currently active buffs
    public bool[] buffsActive;
    //array of buffs to be activated for the initial tutorial
    public bool[] forceBuff;
    /// <summary>
    /// Filled by PrepareCharacters at its 8.5 second stage in a fixed order: parent, lookAtPos,
    /// lookAtHead, LaneDrawerLookAt, LaneDrawer; Caught reads index 4 and stops every entry.
    /// </summary>
    public List<iTween> tweens;

    //head transform (rotates towards lookatHead transform)
    public Transform head;

    //whether the player is on the ground or not
    bool grounded;
    //whether the player is sliding or not
    bool sliding;
    //bool limiters for errors (one check per event)
    bool jumpCheck;
    /// <summary>
    /// jumpCheck is cleared by OnLand and slideCheck by OnEndSlide; once TrackHazard credits an
    /// objective during a jump or slide, HazardTracking ignores further hazards until that action
    /// ends.
    /// </summary>
    bool slideCheck;

    //shift direction (horizontal)
    int hDir;
    /// <summary>
    /// Copy of hDir that stays set until ShiftLane has carried the body all the way to the target
    /// lane's x position.
    /// </summary>
    int shiftDir;
    //jump/slide direction (vertical)
    int vDir;
    //the current lane that the player is in 
    int currentLane;
    //what lane should be moved to
    int nextMovePos;
    int flinchSteps;
    
    //direction to turn towards
    int nextLookAtPos;
    int nextLookAtHead;
    
    //current projectile
    GameObject specialObject;
    /// <summary>
    /// Empty object placed 0.001 further along the path than the projectile, so that LookAt turns
    /// the projectile toward its direction of travel.
    /// </summary>
    GameObject specialObjectLookAt;
    //explosion object
    GameObject explosionObject;
    //cache ONLY for special attack
    Vector3[] pathCache;

    //transform directions
    Transform lookAtPos;
    /// <summary>
    /// Both look-at targets are found by name under the grandparent transform, so that hierarchy
    /// has to keep these names.
    /// </summary>
    Transform lookAtHead;

    //animator for controlling animation state machine
    public Animator a;

    //instantiated player rigidbody
    Rigidbody rb;
    
    //level master reference
    LevelMaster levelMaster;

    //settings ref
    Settings settings;
    
    //gesture settings
    public TouchGesture.GestureSettings GestureSetting;
    
    //touch gesture
    public TouchGesture touch;
    
    //offset for spline start time
    float timeOffset;
    
    //current level progress
    public float levelProgress;

    public float testSpeed;

    /// <summary>
    /// RepositionToPath moves the parent, look-at targets, lane drawers and Grimmer to firstNode
    /// and turns them to face secondNode.
    /// </summary>
    public Vector3 firstNode;
    public Vector3 secondNode;

    /// <summary>
    /// RepositionToPath collapses the LineRenderers on the first four children onto firstNode, so
    /// this transform needs at least four such children.
    /// </summary>
    public Transform currentSpline;
    
    /// <summary>
    /// Set after the first RepositionToPath call, so the snap to firstNode happens once even though
    /// PrepareCharacters calls it every frame.
    /// </summary>
    [HideInInspector]
    public bool delayedStart;

    /// <summary>
    /// Stage flags for PrepareCharacters. done2 also gates input, head tracking and special
    /// charging; done4 stops PrepareCharacters from being called at all.
    /// </summary>
    [HideInInspector]
    public bool done0, done1, done2, done3, done4;    
    
    //offset for markers (while paused)
    float saOffset;
    
    //used in calculations
    float levelProgressCache;

    bool flinching;

    /// <summary>
    /// GenericFlinch sets slowTimeRemaining to 4. nextTimeForFlinch is the time before which
    /// OnTriggerDisambiguate ignores hazards: flinching pushes it one second ahead, and
    /// invincibility pushes it to the buff's end.
    /// </summary>
    public float slowTimeRemaining;
    public float nextTimeForFlinch;

    //pitch raised by collecting berries in quick succession
    float berryPitch;
    /// <summary>
    /// A berry picked up more than 0.7 seconds after the previous one resets berryPitch to 0.
    /// </summary>
    float lastBerryTime;

    //whether the buff ending sound has played
    bool didExitSound;

    /// <summary>
    /// Scales both the passive per-second charge and the scallop bonus to specialAttackFillPercent.
    /// </summary>
    public float specialAttackChargeRateMult = 1f;

    //whether the player has reached the target lane
    bool forcePosition = true;

    //player touch to separate cursor touches
    public Vector2 touchOrigin = -Vector2.one;

    /// <summary>
    /// Each event is raised only after a null check, so having no subscribers is allowed.
    /// </summary>
    public event Action<int> e_BuffPickup;
    public event Action<int> e_BuffEnded;
    public event Action e_OnFail;
    public event Action e_OnCaught;
    public event Action e_OnMissedTail;
    public event Action e_OnFlinch;
	public event Action e_OnFinishInit;
    public event Action e_OnLevelComplete;
    public event Action e_TailPickup;

    //start of script before first frame
    void Start ()
    {
        // Has to run first: everything below reads levelMaster, rb and the touch object that
        // GatherVariables creates, and the swipe coroutine is started on that touch object.
        GatherVariables();

        //touch gesture init
        StartCoroutine(touch.CheckSwipes(() =>
        {
            OnSwipeLeft();
        }, () =>
        {
            OnSwipeRight();
        }, () =>
        {
            OnSwipeUp();
        }, () =>
        {
            OnSwipeDown();
        }));

        //limiting charm charges by upgrade
        usableRunes = new int[GameManager.Master.runeInventory.Length];
        // On level 1 every rune gets exactly one charge whatever the inventory holds; otherwise
        // the inventory count is capped at 2, so 5 owned gives 2 and 0 owned gives 0.
        for (int i = 0; i < GameManager.Master.runeInventory.Length; i++)
        {
            if (GameManager.Master.currentLevel == 1)
            {
                usableRunes[i] = 1;
            }
            else
            {
                usableRunes[i] = GameManager.Master.runeInventory[i];
                if (usableRunes[i] > 2)
                {
                    usableRunes[i] = 2;
                }
            }
        }

        //prevents player from falling on cinematic shots
        if(levelMaster.testingMode) 
        {
            // Gravity stays off in testing mode until the 6 second stage of PrepareCharacters
            // turns it back on.
            rb.useGravity = false;
        }
    }
    
    //grabs relevant components
    void GatherVariables()
    {
        //cache for quicker operations
        levelMaster = transform.root.GetComponent<LevelMaster>();
        settings = GameObject.FindObjectOfType<Settings>();
        // The first child is the physical body: lane shifts, jumps, ground checks and pickup
        // spawns all use it rather than this transform.
        rb = transform.GetChild(0).GetComponent<Rigidbody>();
        tweens = new List<iTween>();

        lookAtPos = this.transform.parent.parent.Find("LookAtPos");
        lookAtHead = this.transform.parent.parent.Find("LookAtHead");

        // Built from the inspector's GestureSetting; Start later hands this instance the four
        // swipe callbacks.
        touch = new TouchGesture(GestureSetting);

        //set buff defaults by upgrade
        buffRemainingPercents = new float[buffCooldowns.Length];
        // The buff arrays take their length from buffCooldowns. PickupCooldowns reads indices 0 to
        // 3 directly, so the inspector array needs at least four entries, and upgradeStages must
        // be at least as long.
        buffExpirationTime = new float[buffCooldowns.Length];
        buffsActive = new bool[buffCooldowns.Length];
        forceBuff = new bool[buffCooldowns.Length];
        for (int i = 0; i < buffCooldowns.Length; i++)
        {
            // Durations grow by upgrade stage, except that stage 5 adds 8. For example, a base of
            // 5 gives 9 at stage 4 and 13 at stage 5. Because the inspector values are changed in
            // place, they must hold the base durations.
            if (GameManager.Master.upgradeStages[i] == 5)
            {
                buffCooldowns[i] = buffCooldowns[i] + (GameManager.Master.upgradeStages[i] + 3);
            }
            else
            {
                buffCooldowns[i] = buffCooldowns[i] + GameManager.Master.upgradeStages[i];
            }
        }
    }
    
    //update regardless of time
    void Update ()
    {
        //run input manager
        ManageInput();
        //run relevant physics/transform calculations
        MovementAndRotation();
        //clean up buffs when needed
        PickupCooldowns();
        
        // Moves or detonates the special projectile. It runs after PickupCooldowns, so a buff that
        // expires this frame has already been cleared.
        SpecialUpdate();

        //forced position while still on child
        if(transform.parent.GetComponent<iTween>())
        {
            // The parent tween is enabled at 6 + timeOffset seconds, so this is the fraction of
            // its duration elapsed since then. With timeOffset 0.2, trueTime 56.2 and tween time
            // 100, progress is 0.5; before that moment the value is negative.
            levelProgress = (levelMaster.tv.trueTime - (6 + timeOffset))/transform.parent.GetComponent<iTween>().time;
        }

        //make special fill up
        if (done2)
        {
            // Progress toward a full bar; for example, 0.5 with a multiplier of 2 reaches 1 after
            // 25 seconds.
            if (specialAttackFillPercent < 1)
            {
                specialAttackFillPercent += (0.01f * specialAttackChargeRateMult) * Time.deltaTime;
            }
            else
            {
                specialAttackFillPercent = 1;
            }
        }
    }

    /// <summary>
    /// Compares tv.secondsF against nested thresholds, all shifted by timeOffset, and enables
    /// objects in order: lane look-at drawer at 0.6, lane drawer at 0.7, head target at 4.5,
    /// position target at 5.5, parent tween, camera and spline cleanup at 6, Grimmer at 7, and the
    /// tween list at 8.5. Because the checks nest, a later stage can only run once every earlier
    /// threshold has passed.
    /// </summary>
    void PrepareCharacters()
    {
    	// Testing mode waits 3 seconds before anything moves; normal play waits 0.2.
    	if(levelMaster.testingMode)
        {
            timeOffset = 3;
        }
        else
        {
            timeOffset = 0.2f;
        }

        //ensure player is following correct path
    	if(levelMaster.tv.secondsF >  timeOffset)
        {
            // Called every frame past timeOffset, but delayedStart limits the snap to once.
            RepositionToPath();
	        
            if(levelMaster.tv.secondsF > 0.6f + timeOffset)
            {
            	if(!done0)
                {
                    if (levelMaster.drawLanes)
                    {
                        var lookAtWatcher = transform.root.Find("LaneDrawerLookAt").GetComponents<iTweenEvent>();
                        // The object holds one iTweenEvent per path, and only the one whose index
                        // equals currentPath is enabled; with lane drawing off, done0 is still set
                        // so the stage does not repeat.
                        lookAtWatcher[levelMaster.currentPath].enabled = true;
                    }

                    done0 = true;
                }
	            
	        	if(levelMaster.tv.secondsF > 0.7f + timeOffset)
                {
	            	if(!done1)
                    {
                        if (levelMaster.drawLanes)
                        {
                            var mainWatcher = transform.root.Find("LaneDrawer").GetComponents<iTweenEvent>();
                            mainWatcher[levelMaster.currentPath].enabled = true;
                            // Starts the lane drawer's first point in the same frame its tween is
                            // enabled.
                            transform.root.Find("LaneDrawer").GetComponent<LaneDrawer>().OnCreatePoint();
                        }

		                done1 = true;
	            	}
                    
	            	if(levelMaster.tv.secondsF > 4.5f + timeOffset)
                    {
	                	if(!done2)
                        {
                            // This stage and the 5.5 second one have no flag of their own; they
                            // re-enable their events every frame until the 6 second stage sets
                            // done2.
                            var lookAtHeadOrientation = lookAtHead.GetComponents<iTweenEvent>();
                            lookAtHeadOrientation[levelMaster.currentPath].enabled = true;
	                	}
                        
	                	if(levelMaster.tv.secondsF > 5.5f + timeOffset)
                        {
	                		if(!done2)
                            {
                                var lookAtPosOrientation = lookAtPos.GetComponents<iTweenEvent>();
                                lookAtPosOrientation[levelMaster.currentPath].enabled = true;
	                		}

            	        	if(levelMaster.tv.secondsF > 6 + timeOffset)
                            {
                                if(!done2)
            		        	{
                                    var parentOrientation = transform.parent.GetComponents<iTweenEvent>();
                                    parentOrientation[levelMaster.currentPath].enabled = true;
                                    // The camera starts following only once the parent tween is
                                    // running.
                                    transform.parent.parent.Find("Camera").GetComponent<CameraController>().canUpdate = true;

                                    Destroy(transform.root.Find("SplineControllerEditors").gameObject);

                                    // Keeps only the current path's spline controller and removes
                                    // its fifth child if it has one; every other path's controller
                                    // is destroyed. Unity's Destroy takes effect at the end of the
                                    // frame, so childCount stays the same while this loop runs.
                                    for (int i = 0; i < transform.root.Find("SplineControllers").childCount; i++)
                                    {
                                        if (i == levelMaster.currentPath)
                                        {
                                            if (transform.root.Find("SplineControllers").GetChild(i).childCount > 4)
                                            { 
                                                Destroy(transform.root.Find("SplineControllers").GetChild(i).GetChild(4).gameObject);
                                            }
                                        }
                                        else
                                        {
                                            Destroy(transform.root.Find("SplineControllers").GetChild(i).gameObject);
                                        }
                                    }

						            // Path names are one-based: path 0 loads "New Path 1".
						            pathCache = iTweenPath.GetPath("New Path " + (levelMaster.currentPath + 1).ToString());

                                    //forward integration of total run
                                    totalLengthOfLevel = Vector3.Distance(pathCache[0], pathCache[1]) * pathCache.Length;

						            if(levelMaster.testingMode)
                                    {
                                        // Restores the gravity that Start turned off in testing
                                        // mode.
                                        rb.useGravity = true;
                                    }
                                    
						            if (e_OnFinishInit != null)
							            e_OnFinishInit();
                                    
				        	        // From here on, input, head tracking and special charging are
				        	        // active, and this block does not run again.
				        	        done2 = true;
		        	        	}
                                
            		        	if(levelMaster.tv.secondsF > 7 + timeOffset)
                                {
            			        	if(!done3)
                                    {
            		                	// The chasing Grimmer object is switched on one second
            		                	// after the parent starts moving.
            		                	transform.root.Find("Grimmer").gameObject.SetActive(true);
            			                done3 = true;
			                        }
			                
			                        // Final stage; once done4 is set, MovementAndRotation stops
			                        // calling PrepareCharacters.
			                        if(levelMaster.tv.secondsF > 8.5f + timeOffset && !done4)
                                    {  
                                        //track tweeners
				                        tweens.Add(transform.parent.GetComponent<iTween>());
				                        // The order of these adds matters, because Caught looks up
				                        // the LaneDrawer at index 4.
				                        tweens.Add(lookAtPos.GetComponent<iTween>());
				                        tweens.Add(lookAtHead.GetComponent<iTween>());
				                        tweens.Add(transform.root.Find("LaneDrawerLookAt").GetComponent<iTween>());
				                        tweens.Add(transform.root.Find("LaneDrawer").GetComponent<iTween>());

				                        //flag a stop to this code
				                        done4 = true;
				                    }
			                    }
	                        }
	                    }
                    }
                }
            }
        }
    }

    //snaps the entities to the chosen 
    void RepositionToPath()
    {
        // Guarded so that the per-frame calls from PrepareCharacters only snap the objects once.
        if (!delayedStart)
        {
            //move mainwatcher and LaneDrawer to the pivot point, looking at secondNode
            transform.root.Find("LaneDrawerLookAt").position = firstNode;
            transform.root.Find("LaneDrawer").position = firstNode;

            //move player parent and grimmer to the pivot, looking at secondNode
            transform.parent.position = firstNode;
            lookAtHead.position = firstNode;
            lookAtPos.position = firstNode;

            // Grimmer is only moved to firstNode when no GuideMaster exists, but it is always
            // turned toward secondNode below.
            if (!FindObjectOfType<GuideMaster>())
            {
                transform.root.Find("Grimmer").position = firstNode;
            }
            
            //start shifting to second node location
            transform.root.Find("LaneDrawerLookAt").LookAt(secondNode);
            transform.root.Find("LaneDrawer").LookAt(secondNode);

            transform.parent.LookAt(secondNode);
            lookAtHead.LookAt(secondNode);
            lookAtPos.LookAt(secondNode);
            transform.root.Find("Grimmer").LookAt(secondNode);

            //set culling cam position
            transform.parent.parent.Find("Camera").transform.position = new Vector3(transform.parent.transform.position.x, transform.parent.transform.position.y, transform.transform.position.z);
            //point culling cam at place on spline so grimmer can be seen
            transform.parent.parent.Find("Camera").GetChild(1).LookAt(secondNode);
            // Gives the camera's first child the same rotation that its second child just received
            // from LookAt.
            transform.parent.parent.Find("Camera").GetChild(0).rotation = transform.parent.parent.Find("Camera").GetChild(1).rotation;

            // Collapses each of the four lane lines to zero length at firstNode.
            for(int i = 0; i < 4; i++)
            {
                currentSpline.GetChild(i).GetComponent<LineRenderer>().SetPosition(0, firstNode);
                currentSpline.GetChild(i).GetComponent<LineRenderer>().SetPosition(1, firstNode);
            }
            
            delayedStart = true;
        }
    }

    //all input managed here, including touch and mouse (future)
    void ManageInput()
    {
        // Keyboard controls are read only in debug builds.
        if(Debug.isDebugBuild)
        {
            //manage swiping conditions
            PC_Controls();
        }

        // Before done2, pending directions are neither applied nor cleared.
        if (!done2)
            return;

        //handle lane change requests
        if (hDir != 0)
        {
            // hDir is a pending lane request and is cleared as soon as the target lane changes.
            // shiftDir keeps the slide toward that lane going across frames.
            AttemptShiftLane();
        }

        // Runs every frame until ShiftLane reaches the lane and clears shiftDir, independently of
        // whether a new request is pending.
        if (shiftDir != 0)
        {
            ShiftLane();
        }

        //handle jump/slide requests
        if (vDir == 1)
        {
            // AttemptJump clears vDir only when grounded, so a jump request waits pending until
            // the ray finds ground.
            AttemptJump();
        }
        else if (vDir == -1)
        {
            // A slide request is applied at once with no ground check here; the ground check was
            // made when the swipe was accepted.
            AttemptSlide();
        }
    }

    void OnSwipeRight()
    {
        // A new lane request is ignored while one is still pending; the swipe handlers also refuse
        // input before done2.
        if (hDir == 0 && !preventRightStrafe)
        {
            if(done2)
            {
                hDir = 1;
            }
        }
    }

    void OnSwipeLeft()
    {
        if (hDir == 0 && !preventLeftStrafe)
        {
            if(done2)
            {
                hDir = -1;
            }
        }
    }

    void OnSwipeUp()
    {
        // Vertical requests need the body grounded at swipe time and no other vertical request
        // pending.
        if (vDir == 0 && grounded && !preventJump)
        {
            if(done2)
            {
                vDir = 1;
            }
        }
    }

    void OnSwipeDown()
    {
        if (vDir == 0 && grounded && !preventSlide)
        {
            if(done2)
            {
                vDir = -1;
            }
        }
    }
    
    //all physics and transform concerning body movement and rotation
    void MovementAndRotation()
    {
        //set animation speed by chosen level speed
        a.SetFloat("Mult", speed / 5);
        //ground check
        GroundCheck();

        // Keeps driving the start-up sequence until its last stage sets done4.
        if(!done4)
        {
            PrepareCharacters();
        }
        
        //update look rotation each frame
        if (done2)
        {
            // Runs only after done2, when the lookAtHead tween has been enabled.
            head.LookAt(lookAtHead.position);
        }
        
        //look back transform
        if(grounded)
        {
            //gradually move towards 0
            var pos = transform.GetChild(0).localPosition;
            // Using deltaTime as the lerp factor decays z toward 0 exponentially: z = 3 with a
            // 0.02 second frame becomes 2.94.
            transform.GetChild(0).localPosition = Vector3.Lerp(pos, new Vector3(pos.x, pos.y, 0f), Time.deltaTime);
        }
    }
    
    //directional raycast check for ground
    void GroundCheck()
    {
        // Casts from 1 unit above the body downward for 1.1 units, so ground counts only if it
        // lies within 0.1 units below the body's position.
        if(Physics.Raycast(transform.GetChild(0).position + (Vector3.up * 1f),
            Vector3.down, 1.1f, groundMask))
        {
            grounded = true;
            a.SetBool("Grounded", true);
        }
        else
        {
            grounded = false;
            a.SetBool("Grounded", false);
        }
    }    
    
    /// <summary>
    /// Lanes run from -1 to 1. The animator direction is set only when grounded and not sliding, so
    /// a lane change in the air or mid-slide moves the body without that animation.
    /// </summary>
    void AttemptShiftLane()
    {
        // shiftDir is copied before hDir is cleared, so the movement direction survives even when the
        // lane is already at the edge.
        shiftDir = hDir;

        //if right direction we're checking and in a valid lane
        if(hDir == 1)
        {
            //if current lane is not already the rightmost
            if(currentLane != 1)
            {
                // For example, lane 0 becomes lane 1, whose x target in ShiftLane is 3.
                currentLane++;

                if(!sliding && grounded)
                {
                    a.SetInteger("hDir", hDir);
                }

                hDir = 0;
            }
            else
            {
                hDir = 0;
            }
        }
        //same for left check
        else if(hDir == -1)
        {
            //if current lane is not already the leftmost
            if(currentLane != -1)
            {
                currentLane--;

                if(!sliding && grounded)
                {
                    a.SetInteger("hDir", hDir);
                }

                hDir = 0;
            }
            else
            {
                hDir = 0;
            }
        }
    }
    
    /// <summary>
    /// Lane x is currentLane times 3. MoveTowards advances shiftSpeed × deltaTime per frame, so 8
    /// at 0.02 seconds moves 0.16. Reaching or passing the target snaps x exactly, forces local z
    /// to 0 and clears shiftDir.
    /// </summary>
    void ShiftLane()
    {
        //test right position is less than into currentLane going right
        if(shiftDir == 1)
        {
            if (transform.GetChild(0).localPosition.x < currentLane * 3)
            {
                transform.GetChild(0).localPosition = Vector3.MoveTowards(transform.GetChild(0).localPosition, new Vector3(currentLane * 3, transform.GetChild(0).localPosition.y, 0), shiftSpeed * Time.deltaTime);
                forcePosition = false;
            }
            else {
                transform.GetChild(0).localPosition = new Vector3(currentLane * 3, transform.GetChild(0).localPosition.y, 0);
                shiftDir = 0;
                forcePosition = true;
            }
        }
        //test left position is less than into currentLane going left
        else if(shiftDir == -1)
        {
            if (transform.GetChild(0).localPosition.x > currentLane * 3)
            {
                transform.GetChild(0).localPosition = Vector3.MoveTowards(transform.GetChild(0).localPosition, new Vector3(currentLane * 3, transform.GetChild(0).localPosition.y, 0), shiftSpeed * Time.deltaTime);
                forcePosition = false;
            }
            else
            {
                transform.GetChild(0).localPosition = new Vector3(currentLane * 3, transform.GetChild(0).localPosition.y, 0);
                shiftDir = 0;
                forcePosition = true;
            }
        }
    }   

    /// <summary>
    /// Clears the animator's hDir integer that AttemptShiftLane sets.
    /// </summary>
    public void ResetAnimDir()
    {
        a.SetInteger("hDir", 0);
    }

    void AttemptJump()
    {
        //only jump lane if currently able to
        if (grounded)
        {
            // Random.Range with integers excludes the maximum, so this picks sound 5 or 6 of the
            // character's list.
            GameManager.Master.soundManager.NewSound(playerSounds[GameManager.Master.currentCharacter].playerSounds[UnityEngine.Random.Range(5,7)], 0, false, false, 1f, 0.3f);

            // Stops any slide sound still playing, which is found by the path FX/Slide under
            // GlobalAudio.
            if(GameObject.Find("GlobalAudio").transform.Find("FX/Slide"))
            {
                Destroy(GameObject.Find("GlobalAudio").transform.Find("FX/Slide").gameObject);
            }
            
            a.SetInteger("vDir", 1); 
            sliding = false;
            
            levelMaster.didJump = true;
            jumpLocation = transform.position.y;
            // Zeroing the velocity first makes the jump height independent of any fall speed. The
            // force is applied in a single call, so the resulting velocity change depends on the
            // physics timestep and the body's mass.
            rb.velocity = Vector3.zero;
            rb.AddForce(transform.parent.up * jumpForce, ForceMode.Force);

            vDir = 0;
        }
    }

    /// <summary>
    /// Clears jumpCheck so that the next jump can credit objectives again.
    /// </summary>
    public void OnLand()
    {
        GameManager.Master.soundManager.NewSound(associatedAudio[18], 0, false, false, 1f, 2f);
        a.SetInteger("vDir", 0);
        jumpCheck = false;
    }
    
    void AttemptSlide()
    {
        GameManager.Master.soundManager.NewSound(associatedAudio[16], 0, false);
        levelMaster.didSlide = true;

        a.SetInteger("vDir", -1);
        vDir = 0;
        
        sliding = true;
    }

    /// <summary>
    /// Clears sliding and slideCheck so that the next slide can credit objectives again.
    /// </summary>
    public void OnEndSlide()
    {
        a.SetInteger("vDir", 0);
        sliding = false;
        slideCheck = false;
    }

    public void OnStep()
    {
        // The float form of Random.Range includes both ends, so each footstep's pitch varies
        // between 0.8 and 1.1.
        GameManager.Master.soundManager.NewSound(associatedAudio[17], 0, false, false, UnityEngine.Random.Range(0.8f, 1.1f));
    }

    /// <summary>
    /// While active, the projectile sits at the firing-time progress plus saOffset. The factor 500
    /// / node count makes the speed apply directly on a 500-node path and at half rate on a
    /// 1000-node path.
    /// </summary>
    void SpecialUpdate()
    {
        if (specialActive)
        {
            if (specialAttackExpiration > Time.time)
            {
                if (specialObject)
                {
                    iTween.PutOnPath(specialObject, pathCache, levelProgressCache + saOffset);
                }

                if (specialObjectLookAt)
                {
                    iTween.PutOnPath(specialObjectLookAt, pathCache, levelProgressCache + saOffset + 0.001f);
                }
                // Aims the projectile after both objects have been placed this frame.
                specialObject.transform.LookAt(specialObjectLookAt.transform);

                saOffset += (specialAttackProjectileSpeed * (500f / pathCache.Length)) * Time.deltaTime;
            }
            else
            {
                // Detonates at the projectile's last position, then resets saOffset so the next
                // shot starts at the player.
                Explode();
                specialActive = false;
                saOffset = 0;
            }
        }
    }

    /// <summary>
    /// Explosion scale is 1 + stage × 0.2, except that stage 4 is treated as 5: stage 3 gives 1.6
    /// and stage 4 gives 2.
    /// </summary>
    void Explode()
    {
        explosionObject = Instantiate(projectilePFs[1], specialObject.transform.position, Quaternion.identity, transform.root);
        float scaleMult = 0;

        if (GameManager.Master.upgradeStages[3] == 4)
        {
            scaleMult = 1 + ((GameManager.Master.upgradeStages[3] + 1) * 0.2f);
        } 
        else
        {
            scaleMult = 1 + (GameManager.Master.upgradeStages[3] * 0.2f);
        }
        
        explosionObject.transform.localScale = new Vector3(scaleMult, scaleMult, scaleMult);
        // Removes this explosion and its projectile one second later.
        StartCoroutine(CleanUpExplosion());
    }

    IEnumerator CleanUpExplosion()
    {
        // This shot's objects, so a shot fired within the second is not taken with them.
        GameObject explosion = explosionObject, projectile = specialObject;
        // WaitForSeconds uses scaled time, so this wait stretches when the time scale drops.
        yield return new WaitForSeconds(1);
        Destroy(explosion);
        Destroy(projectile);
    }

    /// <summary>
    /// Fires without reading specialAttackFillPercent or specialActive; a shot still in flight is
    /// replaced.
    /// </summary>
    public void OnSpecial()
    {
        this.SpecialAbility();
    }

    void SpecialAbility()
    {
        GameManager.Master.soundManager.NewSound(playerSounds[GameManager.Master.currentCharacter].playerSounds[9]);
        
        //destroy old special if active
        if (specialObject)
        {
            // A previous projectile is destroyed at once; CleanUpExplosion keeps its own
            // references, so a pending cleanup is not affected.
            Destroy(specialObject);
        }

        if(specialObjectLookAt)
        {
            Destroy(specialObjectLookAt);
        }

        specialObjectLookAt = new GameObject("specialObjectLookAt");
        specialObjectLookAt.transform.position = transform.position;
        specialObjectLookAt.transform.SetParent(transform.root);

        a.SetTrigger("Shoot");

        specialObject = Instantiate(projectilePFs[0], transform.position, Quaternion.identity, transform.root);
        // The projectile prefab holds one child per character, and only the one matching
        // currentCharacter is shown. It is offset 1.2 per lane, so lane -1 gives x -1.2.
        specialObject.transform.GetChild(levelMaster.currentCharacter).gameObject.SetActive(true);
        specialObject.transform.GetChild(levelMaster.currentCharacter).localPosition = new Vector3(1.2f * currentLane, 1, 0);

        specialAttackExpiration = Time.time + specialAttackDuration;

        // The progress at the moment of firing is frozen, and all later placement is measured from
        // it; a new shot starts at the player.
        levelProgressCache = levelProgress;
        saOffset = 0;

        specialActive = true;
    }
    //move to child part collider
    public void OnTriggerDisambiguate(Collider c, bool allowHazard, bool allowPickup)
    {
        // Checks a pickup first, then a hazard, then the finish tag. allowPickup and allowHazard
        // let the calling collider pass on only the kinds it handles.
        if(c.GetComponent<InteractableObject>())
        {
            if (!allowPickup)
            return;

            OnPickupInteract(c.GetComponent<InteractableObject>());
        }
        else if (c.GetComponent<HazardObject>())
        {
            //ignore for testing
            if (ignoreHazards || !allowHazard || Time.time < nextTimeForFlinch)
            return;

            HazardObject hz = c.GetComponent<HazardObject>();

            OnHazardInteract(hz, c.gameObject);
        }
        else if(c.tag == "FinishLine")
        {
            OnLevelComplete();
        }
    }
    
    //reactions based on hazard types/reaction types
    public void OnHazardInteract(HazardObject hz, GameObject hitObject)
    {
        // Runs for every hazard that reaches this method, before any branch on hazard type.
        UniqueHazardInteraction(hz);

        //normal jumpable hazards behave like standard hazards
        if (hz.hazardType == HazardType.JumpOver)
        {
            // Jump-over hazards hurt only a grounded player, and Pitfall is handled only for this
            // hazard type.
            if (grounded)
            {
                //slide under objects only hurt the player when not sliding
                if (hz.reactionType == ReactionType.Flinch)
                {
                    GenericFlinch();
                }
                else if (hz.reactionType == ReactionType.Instafail)
                {
                    Instafail();
                }
                else if (hz.reactionType == ReactionType.Pitfall)
                {
                    Pitfall();
                }
            }
            //if in the air they count towards objectives
            else
            {
                // Being airborne at contact counts as a successful jump (action index 0).
                HazardTracking(hz, 0);
            }
        }
        //slide under objects hurt when not sliding, count towards slide objective when sliding
        else if (hz.hazardType == HazardType.SlideUnder)
        {
            // Slide-under hazards hurt whenever the player is not sliding, whether grounded or
            // not.
            if(!sliding)
            {
                //slide under objects only hurt the player when not sliding
                if (hz.reactionType == ReactionType.Flinch)
                {
                    GenericFlinch();
                }
                else if (hz.reactionType == ReactionType.Instafail)
                {
                    Instafail();
                }
            }
            else
            {
                HazardTracking(hz, 1);
            }
        }
        //either objects hurt when not sliding and on ground, and add to jump/slide objectives when correct action
        else if (hz.hazardType == HazardType.Either)
        {
            // Either-type hazards hurt only a grounded player who is not sliding; an airborne
            // sliding player is credited for both the jump and the slide.
            if (!sliding && grounded)
            {
                if (hz.reactionType == ReactionType.Flinch)
                {
                    GenericFlinch();
                }
                else if (hz.reactionType == ReactionType.Instafail)
                {
                    Instafail();
                }
            }

            if (!grounded)
            {
                HazardTracking(hz, 0);
            }

            if (sliding)
            {
                HazardTracking(hz, 1);
            }
        }
        //neither objects just kill player
        else if (hz.hazardType == HazardType.Neither)
        {
            // Neither-type hazards apply their reaction whatever the player is doing.
            if (hz.reactionType == ReactionType.Flinch)
            {
                GenericFlinch();
            }
            else if (hz.reactionType == ReactionType.Instafail)
            {
                Instafail();
            }
        }
        else if(hz.hazardType == HazardType.Trigger)
        {
            // Trigger hazards forward to a BirdTrigger on the parent if there is one. Otherwise,
            // touching a parent named Tail while the first star is unearned plays one of sounds 10
            // to 13 and raises e_OnMissedTail.
            if (hitObject.transform.parent.GetComponent<BirdTrigger>())
            {
                hitObject.transform.parent.GetComponent<BirdTrigger>().OnTrigger();
            }
            else if(hitObject.transform.parent.name == "Tail" && levelMaster.stars[0] == 0)
            {
                GameManager.Master.soundManager.NewSound(associatedAudio[UnityEngine.Random.Range(10, 14)], 0, false);
                if (e_OnMissedTail != null)
                    e_OnMissedTail();
            }
        }
    }

    void HazardTracking(HazardObject hz, int actionIndex)
    {
        // Nothing is counted when objectives are disabled for this level.
        if (!levelMaster.useObjectives) return;

        // A jump always credits objective 4, and hazard IDs 0, 3 and 9 also credit 10, 7 and 13. A
        // slide credits 3, plus 6 for hazard 0. Both calls run within one contact, because the
        // check flag is read once before them.
        if (actionIndex == 0)
        {
            if (!jumpCheck)
            {
                TrackHazard(actionIndex, 4);

                if (hz.id == 0)
                {
                    TrackHazard(actionIndex, 10);
                }
                else if (hz.id == 3)
                {
                    TrackHazard(actionIndex, 7);
                }
                else if (hz.id == 9)
                {
                    TrackHazard(actionIndex, 13);
                }
            }
        }
        else if (actionIndex == 1)
        {
            if (!slideCheck)
            {
                TrackHazard(actionIndex, 3);

                if (hz.id == 0)
                {
                    TrackHazard(actionIndex, 6);
                }
            }
        }
    }

    /// <summary>
    /// Only objectives listed in trackedObjectives are counted. Every one of the current path's
    /// three slots with that ID is advanced and sets the check flag; for example, with a target of
    /// 3, progress 2 becomes 3 and the star is awarded unless it already has been.
    /// </summary>
    void TrackHazard(int actionIndex, int oID)
    {
        //check action index = jump = 0, slide = 1
        if (actionIndex == 0)
        {
            //check matching ID against passed parameter
            if (levelMaster.trackedObjectives[oID])
            {
                for (int j = 0; j < 3; j++)
                {
                    if (levelMaster.objectives[levelMaster.currentPath].objectiveIDs[j] == oID)
                    {
                        levelMaster.objectives[levelMaster.currentPath].objectiveDynamicIntProgress[j]++;
                        jumpCheck = true;

                        if (levelMaster.objectives[levelMaster.currentPath].objectiveDynamicIntProgress[j] >= levelMaster.objectives[levelMaster.currentPath].objectiveDynamicInts[j] && levelMaster.stars[j] == 0)
                        {
                            levelMaster.AwardStar(j);
                        }
                    }
                }
            }
        }
        else if (actionIndex == 1)
        {
            if (levelMaster.trackedObjectives[oID])
            {
                for (int j = 0; j < 3; j++)
                {
                    if (levelMaster.objectives[levelMaster.currentPath].objectiveIDs[j] == oID)
                    {
                        levelMaster.objectives[levelMaster.currentPath].objectiveDynamicIntProgress[j]++;
                        slideCheck = true;
                        if (levelMaster.objectives[levelMaster.currentPath].objectiveDynamicIntProgress[j] >= levelMaster.objectives[levelMaster.currentPath].objectiveDynamicInts[j] && levelMaster.stars[j] == 0)
                        {
                            levelMaster.AwardStar(j);
                        }
                    }
                }
            }
        }
    }

    //basic hazard damage delegation
    void GenericFlinch()
    {
        // Integer range 1 to 5 picks sound 1, 2, 3 or 4.
        GameManager.Master.soundManager.NewSound(playerSounds[GameManager.Master.currentCharacter].playerSounds[UnityEngine.Random.Range(1,5)], 0, false);
        StartCoroutine(DelayGrimmerSound(0));

        // Paths with an index below dayLevels reduce Grimmer's gap by 4, play the injury
        // animation, set a 4 second slow and give one second of hazard immunity. Later paths only
        // reduce the gap by 8. For example, with dayLevels 3, paths 0 to 2 take the first branch.
        if (transform.root.GetComponent<LevelMaster>().currentPath <= transform.root.GetComponent<LevelMaster>().dayLevels - 1)
        {
            transform.root.Find("Grimmer").GetComponent<Grimmer>().gap -= 4f;
            a.SetTrigger("GenericInjury");

            slowTimeRemaining = 4;
            nextTimeForFlinch = Time.time + 1;
        }
        else
        {
            transform.root.Find("Grimmer").GetComponent<Grimmer>().gap -= 8f;
        }
        
        // Needs an Animator with a Shake trigger on the main camera.
        Camera.main.GetComponent<Animator>().SetTrigger("Shake");
        Handheld.Vibrate();
        
        if (e_OnFlinch != null)
            e_OnFlinch();
    }

    /// <summary>
    /// After one second, type 0 plays one of sounds 0 to 7, type 1 one of 8 to 13, and type 2 one
    /// of 6 to 13.
    /// </summary>
    IEnumerator DelayGrimmerSound(int type)
    {
        yield return new WaitForSeconds(1f);

        if(type == 0)
        {
            GameManager.Master.soundManager.NewSound(associatedAudio[UnityEngine.Random.Range(0, 8)], 0, false, true, 0.9f);
        }
        else if(type == 1)
        {
            GameManager.Master.soundManager.NewSound(associatedAudio[UnityEngine.Random.Range(8, 14)], 0, false, true, 0.9f);
        }
        else if(type == 2)
        {
            GameManager.Master.soundManager.NewSound(associatedAudio[UnityEngine.Random.Range(6, 14)], 0, false, true, 0.9f);
        }
    }

    //grimmer catches you (game over)
    public void Caught()
    {
        StartCoroutine(DelayGrimmerSound(2));
        // PrepareCharacters fills the tween list at its last stage, where index 4 is the LaneDrawer
        // tween; caught before that, or with no lane drawer, there are no lanes to finish.
        if (tweens.Count > 4 && tweens[4].GetComponent<LaneDrawer>())
            tweens[4].GetComponent<LaneDrawer>().finished = true;
        
        // Stops every tracked tween, so the player, look-at targets and lane drawers all halt
        // together.
        foreach (iTween tween in tweens)
        {
            tween.isRunning = false;
        }
        
        // Raises e_OnCaught one second later.
        StartCoroutine(DelayFailure(0));
    }

    //hazard hit when counted towards fail (game over)
    void Instafail()
    {
        // Disabling the parent tween halts travel along the spline; e_OnFail follows one second
        // later.
        iTween tween = transform.parent.GetComponent<iTween>();
        tween.enabled = false;

        Handheld.Vibrate();

        StartCoroutine(DelayFailure(1));
    }

    //hazard hit by pitfall (one cycle game over)
    void Pitfall()
    {
        // Always uses the second character's sound 10, lowered to pitch 0.78 when character 0 is
        // playing.
        AudioSource s = GameManager.Master.soundManager.NewSound(playerSounds[1].playerSounds[10]);
        if (GameManager.Master.currentCharacter == 0)
            s.pitch = 0.78f;
        StartCoroutine(DelayGrimmerSound(1));

        iTween tween = transform.parent.GetComponent<iTween>();
        tween.enabled = false;

        a.SetTrigger("Pitfall");

        Handheld.Vibrate();
        
        StartCoroutine(DelayFailure(1));
    }

    /// <summary>
    /// Type 0 raises e_OnCaught and type 1 raises e_OnFail, each after one second; any other type
    /// does nothing.
    /// </summary>
    IEnumerator DelayFailure(int type)
    {
        if(type == 0)
        {
            yield return new WaitForSeconds(1.0f);
            if (e_OnCaught != null)
                e_OnCaught();
        }

        if (type == 1)
        {
            yield return new WaitForSeconds(1.0f);
            if (e_OnFail != null)
                e_OnFail();
        }
    }
    
    //unique hazard reactions
    void UniqueHazardInteraction(HazardObject hz)
    {
        //check snake attack
        if (hz.id == 11)
        {
            // Hazard 11 expects a snakeAnimTrigger on its parent.
            hz.transform.parent.GetComponent<snakeAnimTrigger>().OnAttackPlayer();
        }
    }
    
    public void OnPickupInteract(InteractableObject io)
    {
        // OnLoot is called for every pickup, including IDs that match no branch below.
        io.OnLoot();

        //berry
        if (io.id == 1)
        {
            // Rising pitch for berry chains: the first berry plays at 0.85, each berry within 0.7
            // seconds adds 0.05, and growth stops once the offset is about 0.7, near a pitch of
            // 1.5.
            if(Time.time - lastBerryTime > 0.7f)
            {
                berryPitch = 0;
            }

            if(berryPitch < 0.7f)
            {
                berryPitch += 0.05f;
            }

            GameManager.Master.soundManager.NewSound(associatedAudio[14], 0, false, false, 0.8f + berryPitch);
            lastBerryTime = Time.time;
            levelMaster.AddBerries(1);
            levelMaster.AddToScore(10f, 0);
            PickupTracking(io);
        }
        //scallop
        else if (io.id == 2)
        {
            GameManager.Master.soundManager.NewSound(associatedAudio[15], 0, false, false, 1f);
            levelMaster.AddBerries(5);
            levelMaster.AddToScore(250f, 2);
            // Added directly here; Update brings anything above 1 back to 1.
            specialAttackFillPercent += 0.05f * specialAttackChargeRateMult;
            PickupTracking(io);
        }
        //invic
        else if (io.id == 3)
        {
            GameManager.Master.soundManager.NewSound(associatedAudio[19], 0, false, false, 1f);
            GameManager.Master.soundManager.NewSound(associatedAudio[21], 0, false, false, 1f);
            // Invincibility works by moving nextTimeForFlinch to the buff's end, so hazards are
            // skipped until then. Picking it up again restarts the full duration.
            buffsActive[0] = true;
            //remove rest of cooldown when obtaining another
            transform.GetChild(0).Find("ProtectionSphere").gameObject.SetActive(true);            
            nextTimeForFlinch = Time.time + buffCooldowns[0];
            buffExpirationTime[0] = Time.time + buffCooldowns[0];
            if (e_BuffPickup != null)
                e_BuffPickup(0);
        }
        //magnet
        else if (io.id == 4)
        {
            GameManager.Master.soundManager.NewSound(associatedAudio[19], 0, false, false, 1f);
            GameManager.Master.soundManager.NewSound(associatedAudio[21], 0, false, false, 1f);
            buffsActive[1] = true;
            // Shows the Magnet child on the body; PickupCooldowns hides it when the buff expires.
            transform.GetChild(0).Find("Magnet").gameObject.SetActive(true);
            buffExpirationTime[1] = Time.time + buffCooldowns[1];
            if (e_BuffPickup != null)
                e_BuffPickup(1);
        }
        //double
        else if (io.id == 5)
        {
            GameManager.Master.soundManager.NewSound(associatedAudio[19], 0, false, false, 1f);
            GameManager.Master.soundManager.NewSound(associatedAudio[21], 0, false, false, 1f);
            buffsActive[2] = true;
            buffExpirationTime[2] = Time.time + buffCooldowns[2];
            if(e_BuffPickup != null)
                e_BuffPickup(2);
        }
        //burst
        else if (io.id == 6)
        {
            GameManager.Master.soundManager.NewSound(associatedAudio[19], 0, false, false, 1f);
            GameManager.Master.soundManager.NewSound(associatedAudio[21], 0, false, false, 1f);
            buffsActive[3] = true;

            // Faster lane changes while this buff lasts; expiry sets shiftSpeed back to 8.
            shiftSpeed = 12;
            
            buffExpirationTime[3] = Time.time + buffCooldowns[3];
            if (e_BuffPickup != null)
                e_BuffPickup(3);
        }
        //tail
        else if (io.id == 7)
        {
            GameManager.Master.soundManager.NewSound(associatedAudio[15], 0, false, false, 1f);
            // Tails add score and objective progress but no berries.
            levelMaster.AddToScore(1250f, 3);
            PickupTracking(io);
            if (e_TailPickup != null)
                e_TailPickup();
        }
        //rune shard
        else if(io.id == 8)
        {
            GameManager.Master.soundManager.NewSound(associatedAudio[15], 0, false, false, 1f);
            levelMaster.AddToScore(500f, 2);
            // Rune shards add score and a shard count; PickupTracking is not called for them.
            levelMaster.currentRuneShards++;
        }
    }

    /// <summary>
    /// Maps each objective ID to a pickup: 1 to berries, 11 to scallops, 0 to tails, 12 to rune
    /// shards. A matching slot gains one, and its star is awarded once progress reaches the target.
    /// </summary>
    void PickupTracking(InteractableObject io)
    {
        if (levelMaster.useObjectives)
        {
            for (int j = 0; j < 3; j++)
            {
                if (levelMaster.objectives[levelMaster.currentPath].objectiveIDs[j] == 1)
                {
                    if (io.id == 1)
                    {
                        levelMaster.objectives[levelMaster.currentPath].objectiveDynamicIntProgress[j] += 1;

                        if (levelMaster.objectives[levelMaster.currentPath].objectiveDynamicIntProgress[j] >= levelMaster.objectives[levelMaster.currentPath].objectiveDynamicInts[j] && levelMaster.stars[j] == 0)
                        {
                            levelMaster.AwardStar(j);
                        }
                    }
                }
                else if (levelMaster.objectives[levelMaster.currentPath].objectiveIDs[j] == 11)
                {
                    if (io.id == 2)
                    {
                        levelMaster.objectives[levelMaster.currentPath].objectiveDynamicIntProgress[j] += 1;

                        if (levelMaster.objectives[levelMaster.currentPath].objectiveDynamicIntProgress[j] >= levelMaster.objectives[levelMaster.currentPath].objectiveDynamicInts[j] && levelMaster.stars[j] == 0)
                        {
                            levelMaster.AwardStar(j);
                        }
                    }
                }

                else if (levelMaster.objectives[levelMaster.currentPath].objectiveIDs[j] == 0)
                {
                    if (io.id == 7)
                    {
                        levelMaster.objectives[levelMaster.currentPath].objectiveDynamicIntProgress[j] += 1;

                        if (levelMaster.objectives[levelMaster.currentPath].objectiveDynamicIntProgress[j] >= levelMaster.objectives[levelMaster.currentPath].objectiveDynamicInts[j] && levelMaster.stars[j] == 0)
                        {
                            levelMaster.AwardStar(j);
                        }
                    }
                }
                else if (levelMaster.objectives[levelMaster.currentPath].objectiveIDs[j] == 12)
                {
                    if (io.id == 8)
                    {
                        levelMaster.objectives[levelMaster.currentPath].objectiveDynamicIntProgress[j] += 1;

                        if (levelMaster.objectives[levelMaster.currentPath].objectiveDynamicIntProgress[j] >= levelMaster.objectives[levelMaster.currentPath].objectiveDynamicInts[j] && levelMaster.stars[j] == 0)
                        {
                            levelMaster.AwardStar(j);
                        }
                    }
                }
            }
        }
    }
    
    //manage triggers
    void PickupCooldowns()
    {
        //look for forced buffs and instatiate them
        if (forceBuff[0])
        {
            // A forced buff spawns that buff's pickup prefab at the body instead of setting the
            // buff directly, then clears the request so it spawns only once.
            Instantiate(buffPFs[0], transform.GetChild(0).position, Quaternion.identity);
            forceBuff[0] = false;
            didExitSound = false;            
        }
        if (forceBuff[1])
        {
            Instantiate(buffPFs[1], transform.GetChild(0).position, Quaternion.identity);
            forceBuff[1] = false;     
            didExitSound = false;
        }
        if (forceBuff[2])
        {
            Instantiate(buffPFs[2], transform.GetChild(0).position, Quaternion.identity);
            forceBuff[2] = false;
            didExitSound = false;
        }
        if (forceBuff[3])
        {
            Instantiate(buffPFs[3], transform.GetChild(0).position, Quaternion.identity);
            forceBuff[3] = false;
            didExitSound = false;
        }

        //cleanup (resets buffs and variables)
        if (buffsActive[0])
        {
            // Expiry destroys the shared FX/RuneACTIVE sound, resets the slot and raises
            // e_BuffEnded with the buff index.
            if(Time.time > buffExpirationTime[0])
            {
                if(GameObject.Find("GlobalAudio").transform.Find("FX/RuneACTIVE"))
                {
                    Destroy(GameObject.Find("GlobalAudio").transform.Find("FX/RuneACTIVE").gameObject);
                }

                buffsActive[0] = false;
                buffRemainingPercents[0] = 0;
                buffExpirationTime[0] = 0;
                // The protection sphere is sent its Exit trigger rather than being deactivated
                // here.
                transform.GetChild(0).Find("ProtectionSphere").GetComponent<Animator>().SetTrigger("Exit");

                if (e_BuffEnded != null)
                    e_BuffEnded(0);
            }
        }
        if(buffsActive[1])
        {
            if (Time.time > buffExpirationTime[1])
            {
                if(GameObject.Find("GlobalAudio").transform.Find("FX/RuneACTIVE"))
                {
                    Destroy(GameObject.Find("GlobalAudio").transform.Find("FX/RuneACTIVE").gameObject);
                }
                buffsActive[1] = false;
                buffRemainingPercents[1] = 0;
                buffExpirationTime[1] = 0;
                transform.GetChild(0).Find("Magnet").gameObject.SetActive(false);
                
                if (e_BuffEnded != null)
                    e_BuffEnded(1);
            }
        }
        if (buffsActive[2])
        {
            if (Time.time > buffExpirationTime[2])
            {
                if(GameObject.Find("GlobalAudio").transform.Find("FX/RuneACTIVE"))
                {
                    Destroy(GameObject.Find("GlobalAudio").transform.Find("FX/RuneACTIVE").gameObject);
                }
                buffsActive[2] = false;
                buffRemainingPercents[2] = 0;
                buffExpirationTime[2] = 0;
                
                if (e_BuffEnded != null)
                    e_BuffEnded(2);
            }
        }
        if (buffsActive[3])
        {
            if (Time.time > buffExpirationTime[3])
            {
                if(GameObject.Find("GlobalAudio").transform.Find("FX/RuneACTIVE"))
                {
                    Destroy(GameObject.Find("GlobalAudio").transform.Find("FX/RuneACTIVE").gameObject);
                }

                buffsActive[3] = false;

                // Restores the current path's stored time scale when the buff ends.
                levelMaster.currentTimeScale[levelMaster.currentPath] = 1;
                //regular speed
                shiftSpeed = 8;
                
                if (e_BuffEnded != null)
                    e_BuffEnded(3);
            }
            else
            {
                // While the buff lasts, the current path's stored time scale drops by 0.5 per
                // second, so 1 becomes 0.75 after half a second. The condition reads
                // Time.timeScale, while the write goes to currentTimeScale.
                if (Time.timeScale > 0.5f)
                {
                    levelMaster.currentTimeScale[levelMaster.currentPath] -= 0.5f * Time.deltaTime;
                }
                else
                {
                    levelMaster.currentTimeScale[levelMaster.currentPath] = 0.5f;
                }
            }
        }
        
        //update buff cooldowns for visuals
        for (int i = 0; i < 4; i++)
        {
            // Remaining fraction for display: a 10 second buff with 4 seconds left gives 0.4.
            // didExitSound is one flag shared by all four buffs and is cleared only in the
            // forceBuff branches above.
            if (buffsActive[i])
            {
                buffRemainingPercents[i] = (buffExpirationTime[i] - Time.time) / buffCooldowns[i];

                if(!didExitSound)
                {
                    if(buffExpirationTime[i] - Time.time < 1)
                    {
                        GameManager.Master.soundManager.NewSound(associatedAudio[20], 0, false);
                        didExitSound = true;
                    }
                }
            }
        }
    }
    
    void OnLevelComplete()
    {
        // Sounds 14 to 17; setting the time scale to 0 then freezes scaled time, including
        // WaitForSeconds coroutines.
        GameManager.Master.soundManager.NewSound(playerSounds[GameManager.Master.currentCharacter].playerSounds[UnityEngine.Random.Range(14,18)], 0, false, true);

        levelMaster.running = false;
        Time.timeScale = 0;
        
        if (e_OnLevelComplete != null)
            e_OnLevelComplete();
    }
    
    //track cumulative tail
    void TrackTail()
    {
        for (int i = 0; i < levelMaster.objectives.Length; i++)
        {
            //checking for tail objective
            if (levelMaster.objectives[levelMaster.currentPath].objectiveIDs[i] == 0)
            {
            }
        }
    }
    
    //track berries after level finished (condition is dependent on levels)
    void TrackBerries()
    {
        // Awards the star for each slot whose objective ID is 1 once currentBerries reaches its
        // target; unlike PickupTracking, it does not check stars[i] first.
        for (int i = 0; i < levelMaster.objectives.Length; i++)
        {
            //track berries to see if player got enough, #0 objective
            if (levelMaster.objectives[levelMaster.currentPath].objectiveIDs[i] == 1)
            {
                //comparing the collected to the target, award star if higher (other objectives ignored, and triggered via pickups)
                if (levelMaster.currentBerries >= levelMaster.objectives[levelMaster.currentPath].objectiveDynamicInts[i])
                {
                    levelMaster.AwardStar(i);
                }
            }
        }
    }
    
    /// <summary>
    /// W, A, S and D are exclusive through else-if, so at most one direction is taken per frame,
    /// while Space fires the special and F forces a flinch independently.
    /// </summary>
    void PC_Controls()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            OnSwipeRight();
        }
        else if (Input.GetKeyDown(KeyCode.A))
        {
            OnSwipeLeft();
        }
        else if (Input.GetKeyDown(KeyCode.W))
        {
            OnSwipeUp();
        }
        else if (Input.GetKeyDown(KeyCode.S))
        {
            OnSwipeDown();
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            this.OnSpecial();
        }
        if (Input.GetKeyDown(KeyCode.F))
        {
           this.GenericFlinch();
        }
    }
    public enum Characters { Tryggvi, Freydis }
}
//class for grouping player sounds (we want boxes for our other soundtypes, so the play sounds need a section of their own)
[Serializable] public class PlayerSounds
{
    /// <summary>
    /// Indexed by fixed positions: 1 to 4 flinch, 5 to 6 jump, 9 special, 10 pitfall, 14 to 17
    /// finish, so each list needs at least 18 clips; the outer array is indexed by
    /// currentCharacter.
    /// </summary>
    public List<AudioClip> playerSounds;
}
