/*
 * Draws an aiming arrow on the ground plane from a fixed origin toward a target and turns its
 * clamped length into a 0..1 power value. PointTo rotates the arrow, stretches the body, places
 * the head and pushes that value to the slider, so slider and extensionSprite must be assigned
 * before Awake runs. Two mapping methods convert between the arrow's length range and a world
 * distance range supplied by the caller.
 */
using UnityEngine;

public class ArrowController : MonoBehaviour {

    const float maxScale = 14.0f;
	Transform myTransform;
	Transform head, body;
	public float minDistance, maxDistance;
    public BocceShopConfig.BocceConfig bocce;
    public UISprite extensionSprite;
    float pointerScale;
    public float extensionSpriteHeight = 320;

    /// <summary>
    /// The bocce's powerExtend lengthens the top of the range: maxDistance 5 with powerExtend 0.2
    /// gives 6.
    /// </summary>
    public float realMaxDistance {
        get {
            if (bocce == null) return maxDistance;
            return maxDistance * (1+bocce.powerExtend);
        }
    }

    public Vector3 worldPosition(float minDistanceInWorld, float maxDistanceInWorld) 
    {
        Vector3 dir = pointingTo - origin;
        dir.Normalize();
        // Maps the 0..1 magnitude linearly into the world range along the aim direction; magnitude
        // 0.5 with range 2..10 lands 6 units out.
        return origin + dir * (this.magnitude * (maxDistanceInWorld - minDistanceInWorld) + minDistanceInWorld);
    }

    public Vector3 worldPositionToArrowPosition(Vector3 worldPosition, float minDistanceWorld, float maxDistanceWorld) {
        worldPosition.y = origin.y;
        Vector3 dir = worldPosition - origin;
        float currentWorldDistancePosition = Vector3.Distance(origin, worldPosition);
        // This inverse mapping does not clamp, so a world point outside the range gives a fraction
        // below 0 or above 1.
        float percentagePosition = (currentWorldDistancePosition - minDistanceWorld) / (maxDistanceWorld - minDistanceWorld);
        float localDistancePosition = percentagePosition * (realMaxDistance - minDistance) + minDistance;
        return origin + dir.normalized * localDistancePosition;
    }

	public static ArrowController Instance() {
		return GameObject.Find("Arrow").GetComponent<ArrowController>();
	}

	public Vector3 origin { get; private set; }
    public Vector3 pointingTo { get; private set; }
	public float magnitude {
		get {
			// Same normalization PointTo sends to the slider: minDistance 1, realMaxDistance 6 and
			// a target 3.5 away give 0.5.
			float distance = Mathf.Clamp(Vector3.Distance(pointingTo, origin), minDistance, realMaxDistance);
			return (distance - minDistance) / (realMaxDistance - minDistance);
		}
	}

	public void Hide(bool hide) {
		head.GetComponent<Renderer>().enabled = !hide;
		body.GetComponent<Renderer>().enabled = !hide;
        extensionSprite.cachedGameObject.SetActive(!hide);
	}

    public HitSlider slider;

    public void SetColor(Color color) {
        body.GetComponent<Renderer>().material.color = head.GetComponent<Renderer>().material.color = color;
    }

    public void SetOrigin(Vector3 origin) {
        this.origin = origin;
        // PointTo reads origin, so it must run after the assignment to rebuild the arrow toward
        // the same target from the new origin.
        this.PointTo(pointingTo);
        myTransform.position = origin;
    }

	void Awake() {
        BocceShopConfig.BocceConfig bocce = ScriptableObjectSingleton<BocceShopConfig>.instance.GetUsedBocce();
        pointerScale = bocce.lineLength;
		myTransform = transform;
		head = transform.Find("ArrowHead");
		body = transform.Find("ArrowBody");
        myTransform.position += new Vector3(0, 0, body.localScale.z * 0.5f);
        origin = myTransform.position;
		PointToIdle();
		Hide(true);
	}

	public void PointToIdle() {
		PointTo(origin - new Vector3(0, 0, minDistance));
	}

    public Vector3 IdlePosition() {
        return origin - new Vector3(0, 0, minDistance);
    } 

    public void PointTo(Vector3 point) {
        // The target keeps its own height; only the copy used for drawing is flattened to the
        // origin's height.
        pointingTo = point;
        point.y = origin.y;

        Vector3 dir = point - origin;
        // Vector3.Angle is unsigned, so the sign of x turns targets on the left into negative yaw.
        float rot = Vector3.Angle(Vector3.forward, dir) * Mathf.Sign(dir.x);
		myTransform.rotation = Quaternion.Euler(0, rot, 0);

        float distance = Mathf.Clamp(Vector3.Distance(point, origin), minDistance, realMaxDistance);

        Vector3 bodyScale = body.localScale;
        // The body is the length minus the head, centred at half its length so it starts at the
        // origin: distance 4 and head 0.5 give a body 3.5 long at z 1.75, with the head at 3.75.
        bodyScale.z = distance - head.localScale.z;
        body.localScale = bodyScale;

        Vector3 bodyPos = body.localPosition;
        bodyPos.z = bodyScale.z * 0.5f;
        body.localPosition = bodyPos;
        
        Vector3 headPos = head.localPosition;
        headPos.z = distance - head.localScale.z * 0.5f;
        head.localPosition = headPos;

        // The height depends only on the bocce lineLength read in Awake; 1.5 gives 480 at the
        // default 320.
        extensionSprite.height = Mathf.RoundToInt(extensionSpriteHeight * pointerScale);
        float magnitude = (distance - minDistance) / (realMaxDistance - minDistance);

        slider.UpdateSlider(magnitude);
	}

    public void HideExtension(bool hide) {
        extensionSprite.cachedGameObject.SetActive(!hide);
    }
}
