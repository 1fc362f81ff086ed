/*
 * Component that eases an object's local scale each frame toward either its recorded original
 * scale or zero; Setup must record the original before ScaleUp, ScaleDown or ToggleScale choose
 * the target.
 */
using UnityEngine;

public class AlbetiaBasicAnimator : MonoBehaviour {
	public enum BasicAnimationType {
		SCALE_UP,
		SCALE_DOWN
	};

	public BasicAnimationType animType;
	public Vector3 originalPosition;
	public Quaternion originalRotation;
	public Vector3 originalScale;

	public float speed = 5.0f;

	void Update () {
		if (animType == BasicAnimationType.SCALE_UP) {
			// t is smoothDeltaTime*speed, so each frame closes that fraction of the gap: at speed
			// 5 and 0.02 s, t is 0.1 and a scale of 1 heading to zero goes 0.9, 0.81 and so on.
			transform.localScale = Vector3.Lerp(transform.localScale, originalScale, Time.smoothDeltaTime * speed);
		}

		if (animType == BasicAnimationType.SCALE_DOWN) {
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.smoothDeltaTime * speed);
		}
	}
	
	public void Setup() {
		originalPosition = transform.position;
		originalRotation = transform.rotation;
		originalScale = transform.localScale;
	}

	public void ScaleUp(bool reset = true) {
		animType = BasicAnimationType.SCALE_UP;

		if (reset)
			transform.localScale = Vector3.zero;
	}

	public void ScaleDown(bool reset = true) {
		animType = BasicAnimationType.SCALE_DOWN;

		if (reset)
			transform.localScale = originalScale;
	}

	public void ToggleScale() {
		if (animType == BasicAnimationType.SCALE_DOWN) {
			ScaleUp(false);
			return;
		}

		if (animType == BasicAnimationType.SCALE_UP) {
			ScaleDown(false);
		}
	}
}
