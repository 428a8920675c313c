using UnityEngine;
using System.Collections;

/// <summary>
/// Drives the animal from the joystick or arrow keys and stops reading input once deathState is set
/// by AnimalDied.
/// </summary>
public class PlayerControll : MonoBehaviour {

	private Camera mainCamera = null;
	private Camera camera2 = null;
	public float maxForwardSpeed = 6.0f;
	public float maxBackwardSpeed = 3.0f;
	public float maxSidestepSpeed = 4.0f;
	public float maxRunSpeed = 15.0f;
	private Vector3 moveDirection = Vector3.zero;
	
	private CharacterController controller = null;
	private float gravity = 20.0f;

	public JoystickCircle joystickCircle;
	public GameObject[] helpScreenItems;

	private bool fastState = false;
	private bool btnAState = false;
	private bool deathState = false;
	private bool idleStateEnable = false;

	public AudioClip runClip;
	public AudioClip walkClip;

	// Use this for initialization
	void Start () {
		//	get the camera object
		this.mainCamera = GameObject.Find("Main Camera").camera;
		
		//	get the Character controller
		this.controller = this.GetComponent<CharacterController>();
		
		StartCoroutine(randomAnimation());
	}

	/// <summary>
	/// Receives the death flag; while it is true, FixedUpdate skips all movement and animation.
	/// </summary>
	void AnimalDied( bool diedState )
	{
		this.deathState = diedState;
	}

	void FixedUpdate()
	{
		if (this.animation["Death"].enabled) {
			Debug.Log ("Death death");
		}
		// The joystick angle comes in radians, so it is converted to degrees, e.g. 0.785 rad is 45.
		float angle = joystickCircle.outputAngleRad * Mathf.Rad2Deg;
		float force = joystickCircle.outputForce;
		//left joystick angle and force		

		if (this.deathState == false) {
			// The joystick only counts when its force is above 0.8. Exact boundary angles such as
			// 45, 135 or ±180 match no branch and fall through to the keys.
			if (angle > -45 && angle < 45 && force > 0.8)
				UpOperation ();
			else if (angle > 45 && angle < 135 && force > 0.8)
				RightOperation ();
			else if (angle > -135 && angle < -45 && force > 0.8)
				LeftOperation ();
			else if (angle < -135 && angle > -180 && force > 0.8 || angle > 135 && angle < 180 && force > 0.8)
				DownOperation ();		
			else if (Input.GetKey (KeyCode.UpArrow)) {
				UpOperation ();
			} else if (Input.GetKey (KeyCode.DownArrow)) {
				DownOperation ();
			} else if (Input.GetKey (KeyCode.LeftArrow)) {
				LeftOperation ();
			} else if (Input.GetKey (KeyCode.RightArrow)) {
				RightOperation ();
			} else if (!this.fastState && !this.btnAState && this.idleStateEnable) {
				BtnAttackUp ();
			}

			// The A-button sprint runs every physics step while held, on top of any direction
			// handled above.
			if (this.btnAState && !this.fastState) {
				ButtonAFun ();
			}
		}
	}
	
	void UpOperation()
	{
		if (!this.fastState && !this.btnAState && !GameManager.Instance.attackState) {
			this.animation.Play("Walk");
			if (!this.audio.isPlaying) {
				this.audio.clip = this.walkClip;
				this.audio.pitch = 1.0f;
				this.audio.Play();
			}
			
			if (this.controller.isGrounded) {
				
				// The forward step is 0.5 * maxForwardSpeed, so the default 6 gives 3 units per
				// second.
				this.moveDirection = new Vector3 (0.0f, 0.0f, 0.5f);			
				// now, transform our direction from local space to world space
				this.moveDirection = transform.TransformDirection (this.moveDirection);
				// multiply it by our speed
				this.moveDirection *= this.maxForwardSpeed;
			}
			
			// apply gravity
			this.moveDirection.y -= this.gravity * Time.deltaTime;
			
			// move the player
			this.controller.Move (this.moveDirection * Time.deltaTime);
		}

	}
	
	void RightOperation()
	{
		if (!GameManager.Instance.attackState) {
			if (!this.fastState && !this.btnAState) {
				// This check repeats the outer attackState test, so it cannot change the result
				// here.
				if(!GameManager.Instance.attackState)
					this.animation.Play ("Walk");
				if (!this.audio.isPlaying) {
					this.audio.clip = this.walkClip;
					this.audio.pitch = 1.0f;
					this.audio.Play();
				}
			}
			
			if (this.controller.isGrounded) {
				// Moves mostly sideways with a little forward drift: 0.5 and 0.2 times 6 give 3
				// and 1.2 units per second.
				this.moveDirection = new Vector3 (0.5f, 0.0f, 0.2f);			
				// now, transform our direction from local space to world space
				this.moveDirection = transform.TransformDirection (this.moveDirection);
				// multiply it by our speed
				this.moveDirection *= this.maxForwardSpeed;
			}
			
			// apply gravity
			this.moveDirection.y -= this.gravity * Time.deltaTime;
			
			// move the player
			this.controller.Move (this.moveDirection * Time.deltaTime);
			
			//	rotate character
			RotateCharacter (0.0f, 15.0f, 0.0f);
		}
	}
	
	void LeftOperation()
	{
		if (!GameManager.Instance.attackState) {
			if (!this.fastState && !this.btnAState) {
				if(!GameManager.Instance.attackState)
					this.animation.Play ("Walk");
				
				if (!this.audio.isPlaying) {
					this.audio.clip = this.walkClip;
					this.audio.pitch = 1.0f;
					this.audio.Play();
				}
			}
			
			if (this.controller.isGrounded && !GameManager.Instance.attackState) {
				this.moveDirection = new Vector3 (-0.5f, 0.0f, 0.2f);			
				// now, transform our direction from local space to world space
				this.moveDirection = transform.TransformDirection (this.moveDirection);
				// multiply it by our speed
				this.moveDirection *= this.maxForwardSpeed;
			}
			
			// apply gravity
			this.moveDirection.y -= this.gravity * Time.deltaTime;
			
			// move the player
			this.controller.Move (this.moveDirection * Time.deltaTime);
			
			//	rotate character
			RotateCharacter (0.0f, -15.0f, 0.0f);
		}
	}
	
	void DownOperation()
	{
		if (!GameManager.Instance.attackState && !this.fastState && !this.btnAState) {
			if (!GameManager.Instance.attackState) {
				this.animation.Play ("Walk");
			}

			if (!this.audio.isPlaying) {
				this.audio.clip = this.walkClip;
				this.audio.pitch = 1.0f;
				this.audio.Play();
			}

			if (this.controller.isGrounded && !GameManager.Instance.attackState) {
				this.moveDirection = new Vector3 (0.0f, 0.0f, -0.5f);			
				// now, transform our direction from local space to world space
				this.moveDirection = transform.TransformDirection (this.moveDirection);
				// multiply it by our speed
				this.moveDirection *= this.maxForwardSpeed;
			}
			
			// apply gravity
			this.moveDirection.y -= this.gravity * Time.deltaTime;

			// move the player
			this.controller.Move (this.moveDirection * Time.deltaTime);
		}
	}
	
	/// <summary>
	/// Turns the animal to face away from the camera plus an offset. It eases in at deltaTime * 3
	/// per call, not in one snap.
	/// </summary>
	void RotateCharacter(float x, float y, float z)
	{
		//	get the ratation y vector value for direction the character shoud face
		Vector3 targetDir = this.gameObject.transform.position - mainCamera.transform.position;
		// Flattening y keeps the animal upright when the camera sits above it.
		targetDir.y = 0;
		
		//	change the rotation of the character facing camera
		Quaternion targetRotation = Quaternion.LookRotation(targetDir);
		
		//	rotate the character animation
		targetRotation *=  Quaternion.Euler(x, y, z);
		
		//	set character rotation to the character object
		gameObject.transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime*3.0f);
	}
	
	void RunFastDown()
	{
		// Sprinting and the A button cancel each other; a fast run cannot start while A is held.
		if (!this.btnAState)
			this.fastState = true;
	}
	
	void RunFastUp()
	{
		this.fastState = false;
		
		this.animation.Play ("Idle");
	}
	
	void RunFastAttack()
	{
		if (!GameManager.Instance.attackState) {
			this.animation.Play ("Run");
			if (!this.audio.isPlaying) {
				this.audio.clip = this.runClip;
				this.audio.pitch = 1.0f;
				this.audio.Play();
			}
			if (this.controller.isGrounded) {
				this.moveDirection = new Vector3 (0.0f, 0.0f, 0.8f);			
				// now, transform our direction from local space to world space
				this.moveDirection = transform.TransformDirection (this.moveDirection);
				// multiply it by our speed
				this.moveDirection *= 20.0f;
			}
			
			// apply gravity
			this.moveDirection.y -= this.gravity * Time.deltaTime;
			
			// move the player
			this.controller.Move (this.moveDirection * Time.deltaTime);
		}
	}
	
	void BtnAttackDown()
	{
		// A press is ignored during a fast run or an attack. It also swaps the camera to the play
		// view and starts hiding the hints.
		if (!this.fastState && !GameManager.Instance.attackState) {
			this.btnAState = true;

			camerMovement ( false );
			StartCoroutine(hideHelpScreenItems());
		}
	}
	
	void BtnAttackUp()
	{
		// During an attack, releasing the button leaves btnAState set until a later release.
		if (!GameManager.Instance.attackState) {
			this.btnAState = false;
		}
	}
	
	void ButtonAFun()
	{
		if (!GameManager.Instance.attackState) {
			this.animation.Play ("Run");
			if (!this.audio.isPlaying) {
				this.audio.clip = this.runClip;
				this.audio.pitch = 1.0f;
				this.audio.Play();
			}
			if (this.controller.isGrounded) {
				this.moveDirection = new Vector3 (0.0f, 0.0f, 0.8f);			
				// now, transform our direction from local space to world space
				this.moveDirection = transform.TransformDirection (this.moveDirection);
				// multiply it by our speed
				this.moveDirection *= 20.0f;
			}
			
			// apply gravity
			this.moveDirection.y -= this.gravity * Time.deltaTime;
			
			// move the player
			this.controller.Move (this.moveDirection * Time.deltaTime);
		}
	}

	/// <summary>
	/// isIdle picks between two fixed camera poses. Only the rotation is tweened, instantly (time
	/// 0), in local space.
	/// </summary>
	void camerMovement( bool isIdle )
	{
		Vector3 position;
		Vector3 rotation;
		if( isIdle == true ) {
			position = new Vector3 (3.09f, 1.49f ,6f);
			rotation = new Vector3 (0f, 206.52f ,0f );
		} else {
			position = new Vector3 (0f, 3.17f, -7.76f);
			rotation = new Vector3 (7.1f, 0 , 0);
		}
		iTween.RotateTo(mainCamera.gameObject, iTween.Hash("rotation", rotation, "easeType", iTween.EaseType.linear, "time", 0f, "islocal", true));
	}

	IEnumerator randomAnimation () {
		this.animation.Play ("Attack");
		// The Attack intro plays for two seconds before idle handling is allowed.
		yield return new WaitForSeconds( 2f );
		this.idleStateEnable = true;
		
	}

	/// <summary>
	/// Shows one hint per second, in array order.
	/// </summary>
	IEnumerator showHelpScreenItems () {
		for (int i = 0; i < this.helpScreenItems.Length; i++) {
			this.helpScreenItems[i].SetActive(true);
			yield return new WaitForSeconds( 1f );
		}
	}

	IEnumerator hideHelpScreenItems () {
		// Stops before the last hint, so that item stays visible.
		for (int i = 0; i < this.helpScreenItems.Length-1; i++) {
			this.helpScreenItems[i].SetActive(false);
			yield return new WaitForSeconds( 1f );
		}
	}
	
}
