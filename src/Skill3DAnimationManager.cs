/*
 * Drives a 3D character skill animation: Start loads the character face prefab under the
 * animator's mesh, finds the animator and camera, and parks the animator's parent 1500 units back
 * on z. StartAnimation with a body type moves it into place, fires the matching trigger and turns
 * the puzzle blocker on, while Idle parks it again and turns the blocker off. Other triggers fire
 * by name, and queries read the animator's layer 0 state or the last requested type.
 */
using UnityEngine;
using System.Collections.Generic;

using Holoville.HOTween;
using Holoville.HOTween.Core;

public class Skill3DAnimationManager : MonoBehaviour {

    private Animator _animator;

	private Transform cameraTransform;

    private Camera skillCamera;
    private Vector3 originalPosition;
    public Animator[] animationPrefabs;
    private CharacterMeshController characterMeshController;

    /// <summary>
    /// Indexed by character ID; Start reads it with index 0, the current quest ID minus one, or
    /// PuzzleConstants.defaultChar.
    /// </summary>
    private string[] facePrefabPath = {
			"Models/HiroBaymax",
			"Models/Gogo",
			"Models/Fred",
			"Models/Gogo",
			"",
			""
                                      };


    /// <summary>
    /// Indexed by casting a BodyAnimType to int, so this order must match the enum's values.
    /// </summary>
    private int[] hashTrigger = {
        Animator.StringToHash("Idle"),
        Animator.StringToHash("Cute1"),
        Animator.StringToHash("Cute2"),
        Animator.StringToHash("Power1"),
        Animator.StringToHash("Power2"),
        Animator.StringToHash("Super")
	};

    /// <summary>
    /// Keys are full-path state hashes, as AnimatorStateInfo.nameHash reports, not the bare trigger
    /// hashes in hashTrigger.
    /// </summary>
    Dictionary<int, BodyAnimType> HashToBodyAnimType = new Dictionary<int, BodyAnimType>();

    void Awake()
    {
        // Dictionary.Add throws on a duplicate key, so this filling runs once, in Awake.
        HashToBodyAnimType.Add(Animator.StringToHash("Base.Idle"), BodyAnimType.Idle);
        HashToBodyAnimType.Add(Animator.StringToHash("Base.Cute1"), BodyAnimType.Cute1);
        HashToBodyAnimType.Add(Animator.StringToHash("Base.Cute2"), BodyAnimType.Cute2);
        HashToBodyAnimType.Add(Animator.StringToHash("Base.Power1"), BodyAnimType.Power1);
        HashToBodyAnimType.Add(Animator.StringToHash("Base.Power2"), BodyAnimType.Power2);
        HashToBodyAnimType.Add(Animator.StringToHash("Base.Super"), BodyAnimType.Super);
    }

	
	// Use this for initialization
	void Start () {
		characterMeshController = UnityEngine.Object.FindObjectOfType(typeof(CharacterMeshController)) as CharacterMeshController;
		if (PuzzleConstants.Instance.UseFakeData == false)
        {

			int characterID = 0;
			// While a tutorial step is active, the 1-based quest ID picks the character; otherwise
			// index 0 is used.
			if (GameUtility.GetGamePlayer().tutorialStep != TutorialStep.NONE) {
				characterID = System.Convert.ToInt32(QuestStatus.m_currenthID) -1;
			}

        	GameObject faceInstance = UnityEngine.Object.Instantiate(Resources.Load(facePrefabPath[characterID])) as GameObject;
			
			if (faceInstance != null) {
				// Setting parent keeps the world position, so the prefab's own local position is
				// saved and restored, and scale and rotation reset to the new parent's.
				Vector3 localPos = faceInstance.transform.localPosition;
				faceInstance.transform.parent = this.transform.Find("Anchor/Panel/Mesh");
				faceInstance.transform.localPosition = localPos;
				faceInstance.transform.localScale = Vector3.one;
				faceInstance.transform.localRotation = Quaternion.identity;
			}       
        } else {
		
			int characterID = PuzzleConstants.Instance.defaultChar;

			GameObject faceInstance = UnityEngine.Object.Instantiate(Resources.Load(facePrefabPath[characterID])) as GameObject;
			
			if (faceInstance != null) {
				
				Vector3 localPos = faceInstance.transform.localPosition;
				faceInstance.transform.parent = this.transform.Find("Anchor/Panel/Mesh");
				faceInstance.transform.localPosition = localPos;
				faceInstance.transform.localScale = Vector3.one;
				faceInstance.transform.localRotation = Quaternion.identity;
			}       
        }
        _animator = gameObject.GetComponentInChildren<Animator>();

        if (_animator)
        {
            Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
            // Only the first child tagged SkillCamera is kept.
            foreach (Transform obj in transforms)
            {
                if (obj.CompareTag("SkillCamera"))
                {
                    cameraTransform = obj;
                    break;
                }
            }
        }

        skillCamera = GetComponentInChildren<Camera>();
        originalPosition = _animator.gameObject.transform.localPosition;

        // The parent is offset from the animator's own local position; StartAnimation later
        // returns it to originalPosition.
        _animator.gameObject.transform.parent.localPosition = originalPosition + new Vector3(0,0,-1500);
	}

    public BodyAnimType GetCurrentAnimationState()
    {
        if (_animator && _animator.gameObject.activeInHierarchy)
        {
            AnimatorStateInfo currentAnimationStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
            // A state missing from the map, such as Base.End, and an inactive or absent animator
            // report Idle.
            BodyAnimType state;
            if (HashToBodyAnimType.TryGetValue(currentAnimationStateInfo.nameHash, out state))
            {
                return state;
            }
        }
        return BodyAnimType.Idle;
    }
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void LateUpdate ()
	{
		
	}

    public void StartAnimation(BodyAnimType animType)
    {
        CurrentAnimation = animType;

        if (_animator != null)
        {

            // Idle parks the character back at z -1500 without a trigger; any other type moves it
            // in and fires the hash at index (int)animType.
            if (animType == BodyAnimType.Idle)
            {
                PuzzleBlocker.Instance.SetBlockerActive(false);
                _animator.gameObject.transform.parent.localPosition = originalPosition + new Vector3(0, 0, -1500);

            }
            else
            {
               	_animator.gameObject.transform.parent.localPosition = originalPosition;
                _animator.SetTrigger(hashTrigger[(int)animType]);
                PuzzleBlocker.Instance.SetBlockerActive(true);

            }
        }
    }
    public void StartRandomAnimation()
    {
        // Range with ints excludes the upper bound, so this picks values 1 to 4, Cute1 through
        // Power2 in hashTrigger order; Super is never chosen.
        StartAnimation((BodyAnimType)(UnityEngine.Random.Range(1, 5)));
    }

    /// <summary>
    /// Unlike the overload, this activates the animator's object and fires Cute1 by name without
    /// changing CurrentAnimation, position or the blocker.
    /// </summary>
    public void StartAnimation()
    {
        if (_animator != null)
        {
            _animator.gameObject.SetActive(true);
            _animator.SetTrigger("Cute1");
        }
    }
	
	public void ResetAnimation()
    {
        if (_animator != null)
        {
            _animator.SetTrigger("Reset");
        }
    }

    public void StartButtonAnimation()
    {
        if (_animator != null)
        {
            _animator.SetTrigger("Button");
        }
    }

    public void StartPunchAnimation()
    {
        if (_animator != null)
        {
            _animator.SetTrigger("Punch");
        }
    }	

    public void StartJumpAnimation()
    {
        if (_animator != null)
        {
            _animator.SetTrigger("Jump");
        }
    }
    BodyAnimType PreviousAnimation { get; set; }
    BodyAnimType CurrentAnimation { get; set; }

    /// <summary>
    /// Reflects the last type passed to StartAnimation(BodyAnimType), not what the animator is
    /// playing.
    /// </summary>
    public bool IsIdle()
    {
        return (CurrentAnimation == BodyAnimType.Idle);
    }

    public bool IsEnd()
    {
        bool toReturn = false;

        if (_animator)
        {
            // Compares the layer 0 state's full-path hash with Base.End, a state outside
            // HashToBodyAnimType.
            if (_animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base.End"))
            {
                toReturn = true;
            }
        }

        return toReturn;
    }
}
