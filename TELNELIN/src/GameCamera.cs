/*
 * Drives a 2D orthographic camera that scrolls sideways on touch drags, zooms in on a speaker
 * during conversations and adds shake offsets. Update animates the orthographic size during zooms;
 * when zoomed out, it turns the first touch's horizontal drag into a decaying velocity that also
 * moves the ParallaxManager offset. LateUpdate then plays any pan, animates Y during zooms, and
 * otherwise moves X by velocity, slowed near the bounds, clamped and summed with shakes. Awake
 * must run first: it caches the transform and narrows minX/maxX by half the view width. Shakes are
 * nested effect classes kept in a list until done.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameCamera : MonoBehaviour {

	/// <summary>
	/// Each transition is driven by zoomTime moving between 0 and 1 at twice real time, so a zoom
	/// lasts half a second. Only ZoomedOut allows touch scrolling, shakes and X movement.
	/// </summary>
	public enum State
	{
		ZoomedOut,
		ZoomingOut,

		ZoomedIn,
		ZoomingIn
	}

    public float speedWeight = 3;
	public float speed = 3;
    /// <summary>
    /// Scales velocity when it is added to the parallax offset. It stays 0 until CalculateSpeed
    /// sets it, so drags do not change the offset before that call.
    /// </summary>
    float m_internalSpeed;
	public float falloff = 0.9f;

    public AnimationCurve rampDownCurve;

    /// <summary>
    /// Set from the drag on each moved touch, then multiplied by falloff every frame, so it decays
    /// once the finger stops.
    /// </summary>
    public float velocity {get; private set;}
	Vector2 lastMousePos;
	Vector3 lastPosition;

	/// <summary>
	/// Both zoom Y endpoints are clamped to 0..kMaxY.
	/// </summary>
	public const float kMaxY = 2.75f;

	float zoomStartY;
	float zoomEndY;
	/// <summary>
	/// Set only in Awake to the starting Y, and used by ReleaseCameraZoom as the Y to return to.
	/// </summary>
	float zoomFinishedY;

	float zoomTime;

	float targetOffsetStart;
	float targetOffsetEnd;
	float targetMoveTime;

    [SerializeField]
    private bool cameraLocked = false;
    /// <summary>
    /// Set together with cameraLocked by the setter. While true, a locked camera still feeds
    /// velocity into the parallax offset. LateUpdate clears it when ramp hits 0 at a bound.
    /// </summary>
    private bool isCameraDecelerating;

    public bool CameraLocked {
        get { return cameraLocked; }
        set { cameraLocked = value; isCameraDecelerating = value; }
    }

	public AnimationCurve zoomCurve;
    public System.Action movePositionCallback;
	public System.Action finishedZooming;
	List<IShakeEffect> shakes = new List<IShakeEffect>();

	// These values are for a 1024x768 screen
	const float kNormalZoom = 7.68f;   
	const float kConversationZoom = 5;
	/// <summary>
	/// Orthographic size at the start of a zoom-in; Update lerps from it to targetZoom.
	/// </summary>
	float currentZoom = kNormalZoom;
	float targetZoom = kNormalZoom;

	public float minX;
	public float maxX;

	/// <summary>
	/// After Awake, minX is the lowest camera centre X, so subtracting halfWidth gives the leftmost
	/// visible world X.
	/// </summary>
	public float CameraLeftBound
	{
		get
		{
			return minX - halfWidth;
		}
	}
	
	public float CameraRightBound
	{
		get
		{
			return maxX + halfWidth;
		}
	}

	public Vector2 center 
	{
		get; 
		private set;
	}

	/// <summary>
	/// Returns 0 at minX, 1 at maxX and is linear between. For example, minX 0, maxX 10 and x 7.5
	/// gives 1 - 2.5/10 = 0.75. Equal bounds return 0 so there is no division by zero.
	/// </summary>
	public float xRatio
	{
		get
		{
			if(minX == maxX)
				return 0;
			
			return 1 - (maxX - trans.position.x) / (maxX-minX);
		}
	}

	public float halfWidth
	{
		get
		{
			// Half the visible width in world units; for example, size 7.68 with aspect 4/3 gives
			// 10.24.
			return camera.aspect * camera.orthographicSize;
		}
	}

    Transform trans;

	public State state {get;private set;}

    public static GameCamera instance;

    /// <summary>
    /// Returns a centred viewport rect in 0..1 units; height ends up as the rect's normalized
    /// width. For example, on a 1920x1080 screen with both ratios 4/3: height = 1080*1.333/1920 =
    /// 0.75, so width becomes 1440, letterboxWidth 1080 and letterboxHeight 1, giving Rect(0.125,
    /// 0, 0.75, 1).
    /// </summary>
    public static Rect CalculateScreenRect(float targetScreenRatio, float targetCameraRatio) {
		float width = Screen.width;
		float height = (Screen.height * targetScreenRatio) / Screen.width;

		if(height > 1)
		{
			height = 1;
		}
		else
		{
			width = Screen.height * targetScreenRatio;
		}

		float letterboxWidth = width / targetCameraRatio;
		float letterboxHeight = letterboxWidth / Screen.height;

		return new Rect((1- height) / 2, (1 - letterboxHeight) / 2, height, letterboxHeight);
	}

    /// <summary>
    /// World rect of the view around center. center is only refreshed at the end of a zoomed-out
    /// LateUpdate, so during zooms it keeps its last value.
    /// </summary>
    public Rect GetScreenRect() {
        return new Rect(center.x - halfWidth, center.y - camera.orthographicSize, halfWidth * 2, camera.orthographicSize * 2);
    }
	
	/// <summary>
	/// Basically forces the value into screen coordinates, rounds, and then gets the new world value (which may have changed slightly)
	/// </summary>
	/// <returns>The to nearest screen pixel (slightly different value).</returns>
	public float RoundToNearestPixel(float unityUnits) 
	{
		// Pixels per world unit are Screen.height / (2 * size). For example, size 7.68 on a
		// 768-pixel-high screen gives 50, so 0.123 units becomes 6.15 px, rounds to 6 and returns
		// 0.12.
		float viewportPosition = Screen.height/(camera.orthographicSize*2) * unityUnits;
		viewportPosition = Mathf.Round(viewportPosition);
		float worldPosition = viewportPosition / (Screen.height / (camera.orthographicSize*2));
		return worldPosition;
	}

	/// <summary>
	/// Call when something happens to shake the camera.
	/// </summary>
	/// <param name="time">Amount of time to shake.</param>
	/// <param name="intensity">Magnitude of the shake.</param>
	/// <param name="callback">Called when the shake finishes.</param>
	public void ShakeScreen(float time, float intensity, Action callback)
	{
		// Shakes only advance in LateUpdate's zoomed-out path, so they pause while zooming or
		// zoomed in.
		BasicShakeEffect shake = new BasicShakeEffect(time, intensity, callback);
		shakes.Add(shake);
	}

	/// <summary>
	/// pixelDistance is passed as the effect's intensity, and the default falloff goes from 1 down
	/// to 0 over the shake's length.
	/// </summary>
	public void ShakeInAxis(Direction d, int pixelDistance, float shakeTime, AnimationCurve falloff = null, System.Action callback = null)
	{
		if(falloff == null)
		{
			falloff = AnimationCurve.Linear(0, 1, 1, 0);
		}

		DirectionalShakeEffect shake = new DirectionalShakeEffect(d, shakeTime, pixelDistance, callback);
		shake.SetAnimationCurve(falloff);
		shakes.Add(shake);
	}

	public void SetIntermittentShake(float shakeTime, float intensity, float stillTime, float totalDuration, System.Action callback)
	{
		// The constructor takes the still time second and the total duration third, so the
		// arguments are reordered here.
		IntermittentShakeEffect shake = new IntermittentShakeEffect(shakeTime, stillTime, totalDuration, intensity, callback);
		shakes.Add(shake);
	}

	/// <summary>
	/// Subscribed in Start. A null speaker falls back to the object tagged Player.
	/// </summary>
	void OnConversationBegin(DialogConversation conversation, CharacterBase speaker, string questName, string questDuration)
	{
		if(speaker == null)
		{
            speaker = GameObject.FindWithTag("Player").GetComponent<CharacterBase>();
		}

        // Puts the view 3.5 units against the sign of the bubble's X scale: positive scale gives
        // -3.5, so the bubble sits off centre.
        Vector3 offset = Vector3.right * 3.5f * -Mathf.Sign(speaker.dialogBubble.transform.lossyScale.x);
		SetCameraZoom(kConversationZoom, speaker.dialogBubble.transform, offset);

	}

	// This function is callable from other classes to make the camera pan to a character, like talking.
	// Should be similar to OnConversationBegin
    public void PanToCharacterInConversation(CharacterBase speaker)
    {
        if (speaker == null)
        {
            speaker = GameObject.FindWithTag("Player").GetComponent<CharacterBase>();
        }

        Vector3 offset = Vector3.right * 3.5f * -Mathf.Sign(speaker.dialogBubble.transform.lossyScale.x);
        SetCameraZoom(kConversationZoom, speaker.dialogBubble.transform, offset);
    }

	/// <summary>
	/// Call this function to start a Zoom.
	/// </summary>
	/// <param name="endCameraSize">End camera size, which is the zoom of the camera.</param>
	/// <param name="targetLocation">What Transform to zoom in on.</param>
	/// <param name="offset">Any possible offset.</param>
	public void SetCameraZoom(float endCameraSize, Transform targetLocation, Vector2 offset)
	{
		zoomTime = 0;
		state = State.ZoomingIn;
		targetZoom = endCameraSize;
		currentZoom = camera.orthographicSize;
		zoomStartY = Mathf.Clamp(transform.position.y, 0, kMaxY);
		zoomEndY = Mathf.Clamp(targetLocation.position.y + offset.y, 0, kMaxY);
		
		PanToTransform(targetLocation, offset, 1);
	}

	/// <summary>
	/// LateUpdate counts targetMoveTime down at 2 per second and sets the offset to Lerp(end,
	/// start, zoomCurve(clamped remaining time)). The last frame clamps to 0, so the pan finishes
	/// on the curve's value at 0.
	/// </summary>
	public void PanToTransform(Transform targetLocation, Vector2 offset, float _moveTime) 
	{
		targetMoveTime = _moveTime;
		targetOffsetStart = ParallaxManager.Instance.Offset;
		targetOffsetEnd = ParallaxManager.Instance.PositionToOffset(targetLocation, offset.x);
	}

	public bool IsPanning()
	{
		return targetMoveTime > 0;
	}

    void OnConversationEnded(CharacterConversation conversation, bool restart)
    {
        ReleaseCameraZoom();
    }

	/// <summary>
	/// Zooms back out from whatever size the camera has now: Update lerps between kNormalZoom and
	/// this targetZoom as zoomTime falls from 1. Y goes from zoomEndY back toward zoomFinishedY. It
	/// sets ZoomingOut even when no zoom-in happened.
	/// </summary>
	public void ReleaseCameraZoom()
	{
		zoomTime = 1;
		state = State.ZoomingOut;
		targetZoom = camera.orthographicSize;
		zoomStartY = zoomFinishedY;
	}

	public void StopIntermittentShake()
	{
		// Iterates backwards to match EvaluateShakes. Stopped effects are removed there on its
		// next run, without their callback.
		for(int i = shakes.Count - 1; i >= 0; --i)
		{
			if(shakes[i] is IntermittentShakeEffect)
				shakes[i].Stop();
		}
	}

	/// <summary>
	/// Also writes lastPosition, because LateUpdate builds the next position from lastPosition and
	/// would otherwise undo this. The new X is clamped on the next zoomed-out LateUpdate.
	/// </summary>
	public void SetPosition(float xPosition)
	{
		Vector3 position = transform.position;
		position.x = xPosition;
		transform.position = position;
		lastPosition = position;
	}

	/// <summary>
	/// newMax is the visible right edge, converted to a centre limit that never goes below minX.
	/// The current position is then clamped into the new range.
	/// </summary>
	public void SetRightBounds(float newMax) {
		maxX = newMax - halfWidth;
		if (maxX < minX) maxX = minX;

        if (trans.position.x < minX)
        {
            trans.position = new Vector3(minX, trans.position.y, trans.position.z);
        }
        else if (trans.position.x > maxX)
        {
            trans.position = new Vector3(maxX, trans.position.y, trans.position.z);
        }
	}

	/// <summary>
	/// minX and maxX start as visible-edge bounds and are turned into camera-centre bounds here.
	/// For example, 0..30 with halfWidth 10.24 becomes 10.24..19.76. With 0..15 the range would
	/// invert, so both collapse to the midpoint 7.5.
	/// </summary>
	void Awake()
	{
        instance = this;

		trans = transform;

        float localMinX = minX;
        float localMaxX = maxX;

        // Camera width influences bounds
        minX = localMinX + halfWidth;
        maxX = localMaxX - halfWidth;

        if(minX > maxX) minX = maxX = (localMinX + localMaxX) / 2;

		if(trans.position.x < minX)
		{
			trans.position = new Vector3(minX, trans.position.y, trans.position.z);
		}
		else if(trans.position.x > maxX)
		{
			trans.position = new Vector3(maxX, trans.position.y, trans.position.z);
		}

		lastPosition = trans.position;
		lastMousePos = Input.mousePosition;

		center = transform.position;

		zoomFinishedY = transform.position.y;
		state = State.ZoomedOut;
        isCameraDecelerating = false;
	}

    /// <summary>
    /// Restores the normal size without changing state.
    /// </summary>
    public void Reset() {
		zoomTime = 0;
		camera.orthographicSize = kNormalZoom;
    }

	/// <summary>
	/// Needs World.instance to exist by Start.
	/// </summary>
	void Start()
	{
		DialogConversation conversation = World.instance.conversation;
		conversation.RegisterForConversationBegin(OnConversationBegin);
		conversation.RegisterForConversationEnd(OnConversationEnded);
		conversation.RegisterForConversationCancelled(ReleaseCameraZoom);
	}

	/// <summary>
	/// While the world is not ready, velocity is held at 0 and nothing else runs. Zoom transitions
	/// return early, so they skip input and offset changes.
	/// </summary>
	void Update()
	{
		if(!World.instance.isReady) 
		{
			velocity = 0;
			return;
		}

		switch(state)
		{
			case State.ZoomedOut:
				break;
			case State.ZoomingOut:
				zoomTime -= Time.deltaTime * 2;

				if(zoomTime > 0)
				{
					// As zoomTime falls, the size moves toward zoomCurve's value at 0 between
					// kNormalZoom and targetZoom.
					camera.orthographicSize = Mathf.Lerp(kNormalZoom, targetZoom, zoomCurve.Evaluate(Mathf.Clamp01(zoomTime)));
				}
				else
				{
					zoomTime = 0;
					camera.orthographicSize = Mathf.Lerp(kNormalZoom, targetZoom, zoomCurve.Evaluate(Mathf.Clamp01(zoomTime)));
					Debug.Log("Finished Zooming out!");

					Vector3 pos = transform.position;
					pos.y = zoomStartY;
					transform.position = pos;
					state = State.ZoomedOut;
				}
				return;
			case State.ZoomedIn:
				break;
			case State.ZoomingIn:
				zoomTime += Time.deltaTime * 2;
				
				if(zoomTime < 1)
				{
					camera.orthographicSize = Mathf.Lerp(currentZoom, targetZoom, zoomCurve.Evaluate(Mathf.Clamp01(zoomTime)));
				}
				else
				{
					zoomTime = 1;
					camera.orthographicSize = Mathf.Lerp(currentZoom, targetZoom, zoomCurve.Evaluate(Mathf.Clamp01(zoomTime)));
					Debug.Log("Finished Zooming in!");
					
					Vector3 pos = transform.position;
					pos.y = zoomEndY;
					transform.position = pos;
					state = State.ZoomedIn;
				}
				return;
			default: break;
		}


		// With falloff 0.9, velocity is about 0.35 of its value after 10 frames without new drags.
		velocity *= falloff;
		
		// Handle input...
		if(!cameraLocked && Input.touchCount > 0)
		{
			Touch t = Input.GetTouch(0);
			
			if(t.phase == TouchPhase.Moved && !cameraLocked) {
				// The drag is taken as a fraction of screen width, multiplied by frame time over
				// 1/60 and then by 2.5 times the UI scale. For example, 20 px on a 1000-px screen
				// at 60 fps with scale 1 gives 0.02 * 1 * 2.5 = 0.05.
				velocity = t.deltaPosition.x/Screen.width;

                float s = UIDisplayInfo.Instance.Scale;
    
                float refDeltaTime = 1.0f / 60.0f;
                float deltaTime = Time.deltaTime;
                
                float d = deltaTime / refDeltaTime;
                velocity *= d;
                
                velocity *= (2.5f * s);
			}
		}

		// ZoomedIn falls through the switch to here, so its velocity is zeroed and the camera does
		// not scroll.
		if(state != State.ZoomedOut) 
		{
			velocity = 0;
		}

        if (ParallaxManager.Instance != null)
        {
            if (!cameraLocked || isCameraDecelerating)
            {
                ParallaxManager.Instance.Offset = ParallaxManager.Instance.Offset + velocity * m_internalSpeed;
            }
        }
	}

	void LateUpdate()
	{
		// Pans run before the state check, so they play in every state.
		if(targetMoveTime > 0) 
		{
			targetMoveTime -= Time.deltaTime * 2;
			ParallaxManager.Instance.Offset = Mathf.Lerp(targetOffsetEnd, targetOffsetStart, zoomCurve.Evaluate(Mathf.Clamp01(targetMoveTime)));
		}

		// In zoom states only Y is animated, so X movement, shakes and center are skipped.
		switch(state)
		{
			case State.ZoomedIn:
				return;
			case State.ZoomingIn:
				if(zoomTime < 1)
				{
					Vector3 pos = transform.position;
					pos.y = Mathf.Lerp(zoomStartY, zoomEndY, zoomCurve.Evaluate(Mathf.Clamp01(zoomTime)));
					transform.position = pos;
				}
				return;
			case State.ZoomingOut:
				// zoomTime falls here, so Y moves from zoomEndY back toward zoomStartY.
				if(zoomTime > 0)
				{
					Vector3 pos = transform.position;
					pos.y = Mathf.Lerp(zoomStartY, zoomEndY, zoomCurve.Evaluate(Mathf.Clamp01(zoomTime)));
					transform.position = pos;
				}
				return;
			default: break;
		}

		// Starts from the unshaken position, so shake offsets do not build up between frames.
		Vector3 currentPosition = lastPosition;

		float ramp = 1;

		// Within one unit of a bound and moving toward it, ramp is twice the remaining distance,
		// clamped. For example, 0.25 from maxX gives 0.5, 0.5 away or more gives 1, and at the
		// bound it gives 0. rampDownCurve maps ramp to a speed factor.
		if(velocity > 0 && currentPosition.x + 1 > maxX)
		{
			ramp = Mathf.Clamp01((maxX - currentPosition.x) * 2);
		} 
		else if(velocity < 0 && currentPosition.x - 1 < minX)
		{
			ramp = Mathf.Clamp01((currentPosition.x - minX) * 2);
		}

		currentPosition.x += (velocity * rampDownCurve.Evaluate(ramp)) * (Time.deltaTime);
        
        // ramp is 0 only at or past a bound while moving toward it, which ends the locked camera's
        // deceleration.
        if(ramp == 0) {
            isCameraDecelerating = false;
        }
		
		Vector3 pos2 = currentPosition + EvaluateShakes(); // applied, but doesn't get stored in last position...
		// Clamping after the shake offset keeps shakes from pushing the view past the bounds.
		pos2.x = Mathf.Clamp(pos2.x, minX, maxX);
		transform.position = pos2;
		lastPosition = currentPosition;

		center = (Vector2)transform.position;
	}

	/// <summary>
	/// Iterates backwards so RemoveAt does not skip entries. A finished effect's final offset is
	/// still added before it is removed.
	/// </summary>
	Vector3 EvaluateShakes()
	{
		Vector2 shake = Vector2.zero;

		for(int i = shakes.Count - 1; i >= 0; --i)
		{
			shake += shakes[i].Update(Time.deltaTime);

			if(shakes[i].isDone)
			{
				shakes.RemoveAt(i);
			}
		}

		return shake;
	}
	
	/// <summary>
	/// The largest background value is only checked for being nonzero. With no ParallaxSet, or all
	/// zero, m_internalSpeed stays unchanged.
	/// </summary>
	public void CalculateSpeed() {
		ParallaxSet[] sets = FindObjectsOfType<ParallaxSet>();
		if(sets.Length == 0)
		{
			return;
		}
		float largest = 0;
		for (int i = 0; i < sets.Length; i++) {
			float tmp = sets[i].FindLargestBG();
			if(tmp > largest)
			{
				largest = tmp;
			}
		}
		
		if(largest != 0)
		{
			this.m_internalSpeed = this.speed;
			this.m_internalSpeed *= Camera.main.aspect;
		}
	}

	/// <summary>
	/// Long lines mark the camera-centre limits, and shorter ones the visible edges.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Vector3 left = new Vector3(minX, 0, 0);
		Vector3 right = new Vector3(maxX, 0, 0);

		Gizmos.DrawLine(left + Vector3.up * -100, left + Vector3.up * 100);
		Gizmos.DrawLine(right + Vector3.up * -100, right + Vector3.up * 100);

		Vector3 camLeft = new Vector3(CameraLeftBound,0);
		Vector3 camRight = new Vector3(CameraRightBound,0);

		Gizmos.DrawLine(camLeft + Vector3.up * -50, camLeft + Vector3.up * 50);
		Gizmos.DrawLine(camRight + Vector3.up * -50, camRight + Vector3.up * 50);
	}

	/// <summary>
	/// strength is half the intensity times the curve at t/length. Finished runs the callback when
	/// t reaches length, and EvaluateShakes then removes the effect.
	/// </summary>
	private class ShakeEffect : IShakeEffect
	{
		public float t {get; protected set;}
		public bool isDone {get; protected set;}
		public float length {get; protected set;}
		public float intensity {get; protected set;}
		public Action callback {get; protected set;}
		public AnimationCurve curve {get; protected set;}

		protected float ratio {get; private set;}
		protected float strength {get { return (intensity / 2) * curve.Evaluate(ratio); }}

		public ShakeEffect(float l, float i, Action c)
		{
			length = l;
			intensity = i;
			callback = c;

			SetAnimationCurve(null);
		}
		
		public virtual Vector2 Update(float dt)
		{
			t += dt;
			ratio = t / length;

			if(t >= length)
			{
				Finished();
			}

			return Vector2.zero; //default/error
		}

		public void SetAnimationCurve(AnimationCurve newCurve)
		{
			if(newCurve == null)
			{
				curve = AnimationCurve.Linear(0, 1, 0, 1);
			}
			else
			{
				curve = newCurve;
			}
		}

		void Finished()
		{
			isDone = true;
			if(callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Marks the effect done without calling the callback.
		/// </summary>
		public void Stop()
		{
			isDone = true;
		}
	}

	private class BasicShakeEffect : GameCamera.ShakeEffect
	{
		public BasicShakeEffect(float l, float i, Action c) : base(l, i, c) {}

		public override Vector2 Update(float dt)
		{
			base.Update(dt);

			// The offset is scaled by dt, so its size follows the frame time.
			return UnityEngine.Random.insideUnitCircle * strength * dt;
		}
	}

	private class IntermittentShakeEffect : ShakeEffect
	{
		float shakeTime;
		float period;
		
		public IntermittentShakeEffect(float shake, float delay, float l, float i, Action c) : base(l, i, c)
		{
			shakeTime = shake;
			period = shakeTime + delay;
		}
		
		public override Vector2 Update(float dt)
		{
			base.Update(dt);
			
			// Shakes only during the first shakeTime of each period. For example, with shake 0.2
			// and delay 0.8, the period is 1, so t = 1.1 shakes and t = 1.5 is still.
			if((t % period) <= shakeTime)
			{
				return UnityEngine.Random.insideUnitCircle * strength * dt;
			}
			
			return Vector2.zero;
		}
	}

	private class DirectionalShakeEffect : GameCamera.ShakeEffect
	{
		public Direction direction;
		private float screenToWorldRatio;
		public DirectionalShakeEffect(Direction d, float l, float i, Action c) : base(l, i, c)
		{
			direction = d;
			// The world-per-pixel ratio is fixed from GameCamera.instance's size when the effect
			// is created.
			float worldUnits = GameCamera.instance.camera.orthographicSize * 2;
			float screenUnits = GameCamera.instance.camera.pixelHeight;
			
			screenToWorldRatio = worldUnits / screenUnits;
		}

		int s = 1;
		public override Vector2 Update(float dt)
		{
			base.Update(dt);
			// The sign flips every frame, so the offset alternates sides of the rest position.
			s *= -1;
			float distance = 0;
			distance = screenToWorldRatio * s * strength;
			Vector2 direct = Vector2.zero;
			if(direction == Direction.Horizontal)
			{
				direct = Vector2.right * distance;
			}
			else 
			{
				direct = Vector2.up * distance;
			}
			return direct;
		}
	}
}
