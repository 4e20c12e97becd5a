using Solvino;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;


public class Villager : Character {

    public enum VillagerState {
        IdleSkeptic,
        FollowingInnovator,
        MiningWastePile,
        CarryWonder,
        VillagerTrigger,
        LiveBridge,
        DestroyObject,
        ReturnHome,
        MoveTo,
        SkepticReturnToPosition
    }
    [SelectionFromArray ("", typeof(GameManager), "research", "name")]
    public List<string> researchRequirements = new List<string>();
    [SelectionFromArray ("", typeof(GameManager), "research", "name")]
    public string unlockedResearchWhenFound = string.Empty;
    public List<string> stuckInWasteLines = new List<string>();
    public List<string> alwaysSkepticLines = new List<string>();
    public List<string> villagersRequiredLines = new List<string>();
    public List<SpeechByProgression> progressionLines = new List<SpeechByProgression>();
    const float speedDampTime = 0.1f;
    const float targetDistanceToInnovator = 1f;
    const float targetDistanceToTask = 2f;
    public string villagerName;
    public bool alwaysSkeptic;
    [LoadFromResourcesFile("ProgressionMarkers")]
    public string progressionMarkerRequirement;
    string trimmedProgressionMarkerRequirement;
    public int followersRequirements;
    public WastePile pileCleanupRequirement;
    [HideInInspector]
    public WastePile assignedWastePile;
    [HideInInspector]
    public SingleWaste assignedSingleWaste;
    [HideInInspector]
    public Wonder carriedWonder;
    [HideInInspector]
    public VillagerCountTrigger triggerUsed;
    [HideInInspector]
    public LiveBridge liveBridge;
    [HideInInspector]
    public DestructibleObject objectToDestroy;
    [HideInInspector]
    public bool placedOnBridge;
    [HideInInspector]
    public NavMeshAgent agent;
    [HideInInspector]
    public bool disableOnStart;
    [HideInInspector]
    public Vector3 currentDestination;
    [HideInInspector]
    public bool started;
    private VillagerState state;
    protected Animator anim;
    protected HashIDs hash;
    [HideInInspector]
    public Transform myTransform;
    bool wasPushed = false;
    Vector3 lastPosition;
    GameObject currentTaskObject;
    Vector3 prePushPos = new Vector3();
    bool updateDestination = true;
    bool stalePathPending = false;
    Vector3 staleVelocity;
    public string textOnFollowInnovator;
    public Transform meshParent;
    [HideInInspector]
    public bool isBeliever;
    float defaultSpeed;
    bool startedFollowingOnce;
    float partialPathBlockedTime = 0f;
    public float onFollowTextDuration = 3f;
    public List<Villager> familyToActivate = new List<Villager>();
    SpeechBubble speechBubble;
    float speechBubbleShownTime;
    public float runningSpeed = 0f;
    float defaultStoppingDistance;
    Vector3 originalPosition;
    GameManager gameManagerInstance;

    protected override void Start()
    {
        gameManagerInstance = GameManager.Instance;

        base.Start();
        
        myTransform = this.transform;
        agent = this.GetComponentInChildren<NavMeshAgent>();

        anim = GetComponentInChildren<Animator>();
        hash = GetComponentInChildren<HashIDs>();
        if (anim.GetComponent<AnimationEventForwarder>() == null)
        {
            anim.gameObject.AddComponent<AnimationEventForwarder>();
        }
        anim.applyRootMotion = false;

        lastPosition = myTransform.position;

        defaultStoppingDistance = agent.stoppingDistance;

        SetState(VillagerState.IdleSkeptic);
        ChangeProgressionMarkerRequirement(progressionMarkerRequirement);

        if (basket != null)
        {
            basket.SetActive(false); //Hides the trigger
        }

        if (pileCleanupRequirement != null)
        {
            agent.enabled = false;
            rigidbody.useGravity = false;
            pileCleanupRequirement.villagersStuck.Add(this);
        }

        originalPosition = myTransform.position;
        defaultSpeed = agent.speed;
        
        GameManager.Instance.villagers.Add(this);
        
        foreach(Villager v in familyToActivate)
        {
            if (v.started)
	        {
                v.gameObject.SetActive(false);
	        }
            else
	        {
                v.disableOnStart = true;
	        }
        }

        if (disableOnStart)
        {
            gameObject.SetActive(false);
        }
        started = true;
    }

    public void ChangeProgressionMarkerRequirement(string in_newRequirement)
    {
        progressionMarkerRequirement = in_newRequirement;
        trimmedProgressionMarkerRequirement = progressionMarkerRequirement.Trim();
    }

    void OnDestroy()
    {
        if (gameManagerInstance != null)
        {
            gameManagerInstance.innovator.RemoveFollower(this);
            gameManagerInstance.villagers.Remove(this);
            gameManagerInstance = null;
        }
    }

    public bool IsInState(VillagerState in_state)
    {
        return state == in_state;
    }

    void SetState(VillagerState in_state)
    {
        if (in_state == VillagerState.IdleSkeptic && state != VillagerState.SkepticReturnToPosition)
        {
            prePushPos = myTransform.position;
        }
        state = in_state;

        if (in_state == VillagerState.FollowingInnovator || in_state == VillagerState.MiningWastePile)
        {
            agent.obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
#if UNITY_WEBGL
            agent.obstacleAvoidanceType = ObstacleAvoidanceType.MedQualityObstacleAvoidance;
#endif
        }
        else
        {
            agent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
        }
    }

    public void ReturnHomeWithNewResearch(string in_newResearch)
    {
        isBeliever = false;
        researchRequirements.Add(in_newResearch);
        CancelTask();
        SetState(VillagerState.ReturnHome);
        currentDestination = originalPosition;
        updateDestination = true;
        stalePathPending = false;
    }
    
    void ReturnToPrePushPosition()
    {
        SetState(VillagerState.SkepticReturnToPosition);
        currentDestination = prePushPos;
        updateDestination = true;
        stalePathPending = false;
    }

    public void StartMining(WastePile in_wastePile)
    {
        SetState(VillagerState.MiningWastePile);
        assignedWastePile = in_wastePile;
        assignedSingleWaste = null;
        updateDestination = true;
        stalePathPending = false;
    }

    public void CarrySingleWaste(SingleWaste in_singleWaste)
    {
        SetState(VillagerState.MiningWastePile);
        assignedWastePile = null;
        assignedSingleWaste = in_singleWaste;
        updateDestination = true;
        stalePathPending = false;
    }

    public void CarryWonder(Wonder in_wonder)
    {
        in_wonder.AddVillager(this);
        SetState(VillagerState.CarryWonder);
        carriedWonder = in_wonder;
        updateDestination = true;
        stalePathPending = false;
    }

    public void UseVillagerTrigger(VillagerCountTrigger in_trigger)
    {
        in_trigger.AddVillager(this);
        SetState(VillagerState.VillagerTrigger);
        triggerUsed = in_trigger;
        updateDestination = true;
        stalePathPending = false;
    }

    public void DoLiveBridge(LiveBridge in_liveBridge)
    {
        in_liveBridge.AddVillager(this);
        SetState(VillagerState.LiveBridge);
        liveBridge = in_liveBridge;
        updateDestination = true;
        stalePathPending = false;
        placedOnBridge = false;
    }
    
    public void StartDestroyObject(DestructibleObject in_object)
    {
        in_object.AddVillager(this);
        SetState(VillagerState.DestroyObject);
        objectToDestroy = in_object;
        updateDestination = true;
        stalePathPending = false;
    }

    public override void MoveTo(Vector3 in_destination)
    {
        CancelTask();
        SetState(VillagerState.MoveTo);
        currentDestination = in_destination;
        updateDestination = true;
        stalePathPending = false;
    }

    public override bool IsDoingMoveTo()
    {
        return state == VillagerState.MoveTo;
    }

    public int CloseEnoughFollowers()
    {
        int closeEnough = 0;
        foreach (Villager villager in GameManager.Instance.innovator.followers)
        {
            float distanceToVillager = (villager.myTransform.position - myTransform.position).magnitude;
            if (distanceToVillager <= GameManager.Instance.distanceForFollowersRequirements)
            {
                closeEnough++;
            }
        }
        return closeEnough;
    }

    public bool IsBeliever()
    {
        if (alwaysSkeptic)
        {
            return false;
        }
        if (isBeliever)
        {
            return true;
        }
        if (pileCleanupRequirement != null && pileCleanupRequirement.wasteCount > 0)
        {
            return false;
        }
        if (CloseEnoughFollowers() < followersRequirements || researchRequirements.Exists(r => !GameManager.Instance.IsResearched(r)))
        {
            return false;
        }
        if (!string.IsNullOrEmpty(trimmedProgressionMarkerRequirement) && !GameManager.Instance.IsProgressionDone(trimmedProgressionMarkerRequirement, false))
        {
            return false;
        }
        
        //Enables the villager if it wasnt
        agent.enabled = true;
        isBeliever = true;

        return true;
    }
    
    public void FollowInnovator(bool in_canShowFollowMessage)
    {
        if (state != VillagerState.FollowingInnovator)
        {
            updateDestination = true;
            SetState(VillagerState.FollowingInnovator);
            GameManager.Instance.innovator.AddFollower(this);
            Vector3 destination;
            if (GetDestinationToInnovator(true, out destination))
            {
                currentDestination = destination;
            }
            
            if (!startedFollowingOnce)
            {
                foreach (Villager familyMember in familyToActivate)
                {
                    familyMember.gameObject.SetActive(true);
                    familyMember.FollowInnovator(in_canShowFollowMessage);
                }
                startedFollowingOnce = true;

                if (in_canShowFollowMessage && !string.IsNullOrEmpty(textOnFollowInnovator))
                {
                    SpeechBubble bubble = GameManager.Instance.ShowSpeechBubbleForTransform(myTransform, textOnFollowInnovator, false, SpeechBubble.SpeechBubbleStyle.Above);
                    Destroy(bubble.gameObject, onFollowTextDuration);
                }
            }
            
            if (speechBubble != null)
            {
                Destroy(speechBubble.gameObject);
                speechBubble = null;
            }
        }
    }

    public void UnfollowInnovator()
	{
        if (startedFollowingOnce)
        {
            SetState(VillagerState.IdleSkeptic);
            startedFollowingOnce = false;
            isBeliever = false;
            GameManager.Instance.innovator.RemoveFollower(this);

            agent.Stop();
            foreach (Villager familyMember in familyToActivate)
            {
                familyMember.gameObject.SetActive(false);
                familyMember.UnfollowInnovator();
            }
        }
	}

    void CheckForBeliever(Collider in_other)
    {
        if (in_other.tag == "Player")
        {
            if (IsBeliever()) //The villagers starts to follow the player
            {
                FollowInnovator(true);
            }
            else
            {
                if (unlockedResearchWhenFound != string.Empty)
                {
                    GameManager.Instance.UnlockResearch(unlockedResearchWhenFound);
                }
                
                //Here the "dialogue bubble" is shown
                if (speechBubble == null)
                {
                    List<string> lines = new List<string>();
                    if (pileCleanupRequirement != null)
                    {
                        lines = stuckInWasteLines;
                    }
                    if (lines.Count == 0 && alwaysSkeptic)
                    {
                        lines = alwaysSkepticLines;  
                    }
                    if (lines.Count == 0 && followersRequirements > 0)
                    {
                        lines = villagersRequiredLines;
                    }
                    if (lines.Count == 0 && researchRequirements.Count > 0)
                    {
                        for (int i = 0; i < researchRequirements.Count; i++)
                        {
                            if (!GameManager.Instance.IsResearched(researchRequirements[i]))
                            {
                                lines = GameManager.Instance.GetResearch(researchRequirements[i]).villagerRequirementText;
                                break;
                            }
                        }
                    }
                    if (lines.Count == 0 && progressionLines.Count > 0)
                    {
                        int chosenIndex = -1;
                        for (int i = 0; i < progressionLines.Count; i++)
                        {
                            if (string.IsNullOrEmpty(progressionLines[i].requiredProgressionMarker) || GameManager.Instance.IsProgressionDone(progressionLines[i].requiredProgressionMarker, true))
                            {
                                chosenIndex = i;
                            }
                            else
                            {
                                break;
                            }
                        }
                        if (chosenIndex >= 0)
                        {
                            List<string> possibleLines = progressionLines[chosenIndex].possibleLines;
                            if (possibleLines.Count > 0)
                            {
                                lines = possibleLines;
                            }
                        }
                    }

                    if (lines.Count > 0)
                    {
                        int textIndex = Random.Range(0, lines.Count);
                        string text = lines[textIndex];
                        speechBubble = GameManager.Instance.ShowSpeechBubbleForTransform(myTransform, text, false, SpeechBubble.SpeechBubbleStyle.Above);
                        speechBubbleShownTime = Time.time;
                    }
                }
            }
        }
    }

    public void KillSpeechBubble()
    {
        if (speechBubble != null)
        {
            Destroy(speechBubble.gameObject);
            speechBubble = null;
        }
    }

    void CheckTrigger(Collider in_other)
    {
        if (state == VillagerState.IdleSkeptic)
        {
            CheckForBeliever(in_other);
        }
        else if (state == VillagerState.MiningWastePile)
        {
            bool allowTrashPile = assignedSingleWaste == null; // If you were assigned a single waste, this is false
            CheckForWasteTrigger(in_other, allowTrashPile);
            SingleWaste singleWaste = in_other.GetComponent<SingleWaste>();
            if (singleWaste == assignedSingleWaste)
            {
                assignedSingleWaste = null;
            }
        }
        else if (state == VillagerState.LiveBridge && in_other.name == "BridgeTrigger" && !placedOnBridge)
        {
            placedOnBridge = true;
            meshParent.localPosition = new Vector3(0f, 0f, 1f);
            meshParent.localRotation = Quaternion.Euler(-90f, 0f, 0f);
            collider.enabled = false;
            agent.Stop();
            agent.enabled = false;
        }
    }

    IEnumerator DelayedReturnToPrePushPosition()
    {
        yield return new WaitForSeconds(1f);
        if (state == VillagerState.IdleSkeptic)
        {
            ReturnToPrePushPosition();
        }
    }

    void OnTriggerEnter(Collider in_other)
    {
        CheckTrigger(in_other);
    }

    void OnTriggerExit(Collider in_other)
    {
        if (state == VillagerState.IdleSkeptic && in_other.tag == "Player" && speechBubble != null)
        {
            Destroy(speechBubble.gameObject);
            speechBubble = null;
        }
    }

    bool GetDestinationToInnovator(bool in_withDistanceCheck, out Vector3 out_destination)
    {
        out_destination = GameManager.Instance.innovator.GetFollowPosition(this);
        return (out_destination - myTransform.position).magnitude > agent.stoppingDistance;
    }

    void OnTaskDone()
    {
        if (IsBeliever() && GameManager.Instance.followAfterTaskDone)
        {
            FollowInnovator(false);
        }
        else
        {
            SetState(VillagerState.IdleSkeptic);
        }
        currentTaskObject = null;
    }

    public void CancelTask()
    {
        switch (state)
        {
            case VillagerState.CarryWonder:
                carriedWonder.RemoveVillager(this);
                carriedWonder = null;
                OnTaskDone();
                break;
            case VillagerState.DestroyObject:
                    objectToDestroy.RemoveVillager(this);
                    objectToDestroy = null;
                    anim.ResetTrigger("FlailArms");
                    anim.SetTrigger("ReturnToIdle");
                    OnTaskDone();
                    break;
            case VillagerState.LiveBridge:
                liveBridge.RemoveVillager(this);
                liveBridge = null;
                myTransform.rotation = Quaternion.identity;
                agent.enabled = true;
                collider.enabled = true;
                placedOnBridge = false;
                OnTaskDone();
                break;
            case VillagerState.MiningWastePile:
                if (assignedSingleWaste != null)
                {
                    assignedSingleWaste = null;
                }
                DropCarriedObject();
                OnTaskDone();
                break;
            case VillagerState.VillagerTrigger:
                triggerUsed.RemoveVillager(this);
                triggerUsed = null;
                OnTaskDone();
                break;
            default:
                break;
        }
    }
    
    public override void Update()
    {
        base.Update();
        
        if (speechBubble != null && Time.time - speechBubbleShownTime > 30f) 
		{
            Destroy(speechBubble.gameObject);
            speechBubble = null;
        }

        bool carriedWonderIsMoving = state == VillagerState.CarryWonder && carriedWonder.wonderMoving;
        bool immobile = false;
        if (carriedWonderIsMoving)
        {
            agent.speed = carriedWonder.agent.speed + 1f;
        }
        else
        {
            agent.speed = GameManager.Instance.RunningResearched()? runningSpeed:defaultSpeed;
        }
        agent.stoppingDistance = defaultStoppingDistance;

        Vector3 velocityNormal = (lastPosition - myTransform.position) / Time.deltaTime;
        bool updateAgent = false;

        if (assignedSingleWaste != null && assignedSingleWaste.BeingCarried() && assignedSingleWaste.IsCarriedBy(this))
        {
            OnTaskDone();
        }
        
        if (state == VillagerState.FollowingInnovator)
        {
            updateAgent = true;
            Vector3 destination;
            if (!stalePathPending && GetDestinationToInnovator(true, out destination)) //Only set destination if the path is correctly computed
            {
                updateDestination = true;
                currentDestination = destination;
            }
            else
            {
                immobile = true;
            }
        }
        else if (state == VillagerState.MiningWastePile)
        {
            updateAgent = true;
            if (((assignedWastePile != null && assignedWastePile.wasteCount > 0) || carriedObject != null || targetSingleWaste != null || targetWastePile != null || assignedSingleWaste != null))
            {
                if (GameManager.Instance.storageArea == null || GameManager.Instance.storageArea.Isfull())
                {
                    CancelTask();
                }
                else
                {
                    GameObject targetObject = null;
                    float finalDistance = targetDistanceToTask;
                    if (carriedObject != null)
                    {
                        targetObject = GameManager.Instance.storageArea.gameObject;
                    }
                    else if (assignedSingleWaste != null)
                    {
                        targetObject = assignedSingleWaste.gameObject;
                        finalDistance = 0f;
                    }
                    else if (assignedWastePile != null)
                    {
                        targetObject = assignedWastePile.gameObject;
                    }
                    if (targetObject != null && currentTaskObject != targetObject)
                    {
                        updateDestination = true;
                        currentTaskObject = targetObject;
                        Vector3 direction = targetObject.transform.position - myTransform.position;
                        currentDestination = targetObject.transform.position - direction.normalized * finalDistance;
                    }
                }
            }
            else
            {
                assignedWastePile = null;
                OnTaskDone();
            }
        }
        else if (state == VillagerState.CarryWonder)
        {
            if (!carriedWonder.wonderPlaced)
            {
                updateAgent = true;
                updateDestination = true;
                currentDestination = carriedWonder.GetDestination(this);
            }
            else
            {
                OnTaskDone();
                carriedWonder.RemoveVillager(this);
                carriedWonder = null;
            }
        }
        else if (state == VillagerState.VillagerTrigger)
        {
            updateAgent = true;
            updateDestination = true;
            currentDestination = triggerUsed.GetDestination(this);
        }
        else if (state == VillagerState.LiveBridge)
        {
            if (!placedOnBridge)
            {
                updateAgent = true;
                updateDestination = true;
                currentDestination = liveBridge.GetDestination(this);
            }
            else
            {
                myTransform.position = currentDestination;
                myTransform.rotation = Quaternion.Euler(0, liveBridge.transform.eulerAngles.y + 90f, 0);
                velocityNormal = Vector3.zero;
            }
        }
        else if (state == VillagerState.DestroyObject)
        {
            if (!objectToDestroy.destroyed)
            {
                currentDestination = objectToDestroy.GetDestination(this);

                if ((myTransform.position - currentDestination).ZeroY().magnitude <= 0.5f)
                {
                    myTransform.rotation = Quaternion.LookRotation(objectToDestroy.transform.position - myTransform.position);
                    anim.SetTrigger("FlailArms");
                }
                else
                {
                    updateAgent = true;
                    updateDestination = true;
                }
            }
            else
            {
                anim.ResetTrigger("FlailArms");
                anim.SetTrigger("ReturnToIdle");
                OnTaskDone();
                objectToDestroy.RemoveVillager(this);
                objectToDestroy = null;
            }
        }
        else if (state == VillagerState.ReturnHome)
        {
            updateAgent = true;
            if (!updateDestination && !agent.pathPending && agent.remainingDistance < agent.stoppingDistance) // Has done ReturnHome within these 2 checks
            {
                OnTaskDone();
            }
        }
        else if (state == VillagerState.SkepticReturnToPosition)
        {
            updateAgent = true;

            if (!updateDestination && !agent.pathPending && agent.remainingDistance < agent.stoppingDistance) // Has done SkepticReturnToPosition within these 2 ifs
            {
                wasPushed = false;
                OnTaskDone();
            }
        }
        else if (state == VillagerState.MoveTo)
        {
            updateAgent = true;
            if (!updateDestination && !agent.pathPending && agent.remainingDistance < agent.stoppingDistance)
            {
                SetState(VillagerState.IdleSkeptic);
                agent.nextPosition = myTransform.position;
            }
        }
        else if (state == VillagerState.IdleSkeptic)
        {
            if (IsBeliever() && GameManager.Instance.innovator.IsPlayerControlled())
            {
                FollowInnovator(false);
            }
            else if ((prePushPos - myTransform.position).sqrMagnitude >= 0.25f && !wasPushed)
            {
                wasPushed = true;
                StartCoroutine(DelayedReturnToPrePushPosition());
            }

            if (agent.enabled)
            {
                if (agent.pathStatus != NavMeshPathStatus.PathComplete || agent.remainingDistance > 0)
                {
                    agent.Stop();
                }
            }
        }

        if (agent.enabled && updateAgent)
        {
            if (agent.isPathStale)
            {
                updateDestination = true;
                if (!stalePathPending)
                {
                    staleVelocity = agent.velocity;
                    stalePathPending = true;
                }
                agent.ResetPath();
            }
            if (updateDestination)
            {
                agent.SetDestination(currentDestination);
                updateDestination = false;
            }
            if (stalePathPending)
            {
                agent.Move(staleVelocity * Time.deltaTime);
                if (!agent.pathPending)
                {
                    agent.velocity = staleVelocity;
                    stalePathPending = false;
                }
            }
            if (agent.pathStatus == NavMeshPathStatus.PathPartial || state == VillagerState.MoveTo)
            {
                if (velocityNormal.magnitude < 1f)
                {
                    partialPathBlockedTime += Time.deltaTime;
                    if (partialPathBlockedTime > 2f)
                    {
                        partialPathBlockedTime = 0f;
                        if (state == VillagerState.MoveTo)
                        {
                            agent.Stop();
                            agent.ResetPath();
                            agent.SetDestination(currentDestination);
                            Debug.LogWarning("Retrying path because stopped along the way.");
                        }
                        else if (state != VillagerState.FollowingInnovator)
                        {
                            Debug.LogWarning("Cancelled because of partial path!");
                            CancelTask();
                        }
                    }
                }
                else
                {
                    partialPathBlockedTime = 0f;
                }
            }
        }

        //Animating

        if (anim.runtimeAnimatorController != null && hash != null)
        {
            if (immobile)
            {
                anim.SetFloat(hash.speedFloat, 0f, speedDampTime, Time.deltaTime);
            }
            else
            {
                anim.SetFloat(hash.speedFloat, velocityNormal.magnitude, speedDampTime, Time.deltaTime);
            }
        }

        lastPosition = myTransform.position;
    }

    public void Teleport(Vector3 in_destination)
    {
        if (agent != null && this.gameObject.activeInHierarchy && agent.enabled)
        {
            agent.Stop();
        }
            
        lastPosition = transform.position;
        prePushPos = in_destination;

        if (agent != null && agent.enabled)
        {
            agent.Warp(in_destination);
        }
        else
        {
            transform.position = in_destination;
        }

        updateDestination = false;
        stalePathPending = false;

        if (anim != null)
        {
            anim.SetTrigger("ReturnToIdle");
        }
    }

    public void Teleport(Transform in_destination)
    {
        Teleport(in_destination.position);
    }

    public override void RotateTo(Quaternion in_rotation)
    {
        if (agent != null && agent.enabled)
        {
            agent.Stop();
            agent.ResetPath();
            agent.nextPosition = transform.position; //Don't send the agent back to where it was
            agent.velocity = Vector3.zero;
        }
        
        transform.rotation = in_rotation;
    }

    public override void RotateTo(Vector3 in_direction)
    {
        if (agent != null && agent.enabled)
        {
            agent.Stop();
            agent.ResetPath();
            agent.nextPosition = transform.position; //Don't send the agent back to where it was
            agent.velocity = Vector3.zero;
        }
        transform.rotation = Quaternion.LookRotation(in_direction, Vector3.up);
    }

    public void OnPileCleanupDone()
    {
        if (pileCleanupRequirement != null)
        {
            Teleport(pileCleanupRequirement.transform);
        }
        
        rigidbody.useGravity = true;
        if (!agent.enabled)
        {
            agent.enabled = true;
        }
    }

    public override void Save(StringBuilder in_stringBuilder)
    {
        if (string.IsNullOrEmpty(villagerName)) { return; }

        base.Save(in_stringBuilder);
        Vector3 pos = transform.position;
        Quaternion rot = transform.rotation;
        in_stringBuilder.AppendLine(pos.x.ToString());
        in_stringBuilder.AppendLine(pos.y.ToString());
        in_stringBuilder.AppendLine(pos.z.ToString());
        in_stringBuilder.AppendLine(rot.x.ToString());
        in_stringBuilder.AppendLine(rot.y.ToString());
        in_stringBuilder.AppendLine(rot.z.ToString());
        in_stringBuilder.AppendLine(rot.w.ToString());
        in_stringBuilder.AppendLine(alwaysSkeptic ? "1" : "0");
        in_stringBuilder.AppendLine(researchRequirements.Count.ToString());
        foreach (string research in researchRequirements)
        {
            in_stringBuilder.AppendLine(research.Trim());
        }
        in_stringBuilder.AppendLine(followersRequirements.ToString());
        in_stringBuilder.AppendLine(progressionMarkerRequirement.Trim());
        in_stringBuilder.AppendLine((pileCleanupRequirement != null) ? pileCleanupRequirement.GetComponent<SavegameUniqueId>().uniqueId.ToString() : "-1");
    }

    public override void Load(StringReader in_reader)
    {
        base.Load(in_reader);
        
        Vector3 newPos = new Vector3();
        string readLine = in_reader.ReadLine();
        newPos.x = float.Parse(readLine);
        readLine = in_reader.ReadLine();
        newPos.y = float.Parse(readLine);
        readLine = in_reader.ReadLine();
        newPos.z = float.Parse(readLine);
        Quaternion newRot = new Quaternion();
        readLine = in_reader.ReadLine();
        newRot.x = float.Parse(readLine);
        readLine = in_reader.ReadLine();
        newRot.y = float.Parse(readLine);
        readLine = in_reader.ReadLine();
        newRot.z = float.Parse(readLine);
        readLine = in_reader.ReadLine();
        newRot.w = float.Parse(readLine);
        alwaysSkeptic = (in_reader.ReadLine() == "1") ? true : false;
        int numberOfResearches = int.Parse(in_reader.ReadLine());
        researchRequirements.Clear();
        for (int i = 0; i < numberOfResearches; i++)
        {
            researchRequirements.Add(in_reader.ReadLine());
        }
        followersRequirements = int.Parse(in_reader.ReadLine());
        ChangeProgressionMarkerRequirement(in_reader.ReadLine());
        int pileId = int.Parse(in_reader.ReadLine());
        if (pileId >= 0)
        {
            pileCleanupRequirement = GameManager.Instance.GetComponent<SaveGameManager>().wastePiles.Find(p => p.GetComponent<SavegameUniqueId>().uniqueId == pileId);
            if (pileCleanupRequirement.wasteCount <= 0 && IsBeliever()) //pile was cleaned, villager starts following innovator
            {
                FollowInnovator(false);
            }
        }
        else
        {
            pileCleanupRequirement = null;
        }

        Teleport(newPos);
        RotateTo(newRot);

        if (IsBeliever()) //Save was with villager already following innovator
        {
            FollowInnovator(false);
        }
    }
}
