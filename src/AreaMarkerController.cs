/*
 * Keeps a flat scene marker centred on a point and scaled out to a distance; it starts hidden.
 */
using UnityEngine;

public class AreaMarkerController : MonoBehaviour {

    Transform myTransform;

	public static AreaMarkerController Instance() {
		return GameObject.Find("AreaMarker").GetComponent<AreaMarkerController>();
	}

	void Awake() {
		myTransform = transform;
        Hide(true);
	}

	public void SetOrigin(Vector3 origin) {
		origin.y = myTransform.position.y;
		myTransform.position = origin;
	}

    public void pointTo(Vector3 position)
    {
        SetDistance(Vector3.Distance(position, myTransform.position));
    }

	public void SetDistance(float distance) {
		Vector3 scale = myTransform.localScale;
		// Both horizontal axes get twice the distance, so distance 3 gives scale 6 on x and z.
		scale.x = scale.z = 2f * distance;
		myTransform.localScale = scale;
	}

	public void Hide(bool hide) {
		GetComponent<Renderer>().enabled = !hide;
	}

    public void SetColor(Color color) {
        // The current alpha is kept, so only the hue changes.
        color.a = GetComponent<Renderer>().material.GetColor("_TintColor").a;
        GetComponent<Renderer>().material.SetColor("_TintColor", color); 
    }
}
