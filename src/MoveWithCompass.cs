/*
 * Rotates this object to follow the device's orientation, anchored to the compass. Each frame it
 * builds an attitude from the gyroscope or, if there is none, from the accelerometer tilt. When a
 * new compass reading arrives, it computes a compass orientation and the correction that maps the
 * attitude onto it. The applied correction eases toward that target, or jumps to it beyond 30
 * degrees, and multiplies the attitude.
 */
using UnityEngine;
 
public class MoveWithCompass : MonoBehaviour 
{
	private double _lastCompassUpdateTime; 
	bool setInitial;
	Vector3 gravity;
	Quaternion deviceAttitude;
	Quaternion _correction = Quaternion.identity; 
	Quaternion _targetCorrection = Quaternion.identity; 
	Quaternion _compassOrientation = Quaternion.identity; 
	/// <summary>
	/// A per-frame fraction rather than seconds: 0.01 closes 1% of the gap each frame, about 45%
	/// after 60 frames.
	/// </summary>
	float compassSmoothTime = 0.01f;

	void Start ()
	{
		UnityEngine.Input.gyro.enabled = true; 
		UnityEngine.Input.compass.enabled = true; 
    }

    void Update() 
    {
        // Runs only on the first Update, because the flag is flipped right after.
        if (setInitial == false)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation,
                                                 Quaternion.Euler(0, UnityEngine.Input.compass.trueHeading, 0),
                                                 Time.deltaTime * 5f);
            setInitial = !setInitial;
        }
		if(UnityEngine.SystemInfo.supportsGyroscope)
		{
			deviceAttitude =  Quaternion.Euler(90,0,0) * UnityEngine.Input.gyro.attitude * Quaternion.Euler(0, 0, 180);
		}
		else
		{
			deviceAttitude =  Quaternion.Euler(90, 0, 0) * Quaternion.Euler(this.accelerometerAttitude(Input.acceleration)) * this.postMultiplicationMatrix();
		}
		// The target correction changes only on new compass timestamps; between readings only the
		// easing runs.
		if(UnityEngine.Input.compass.timestamp > this._lastCompassUpdateTime)
		{
			this._lastCompassUpdateTime = UnityEngine.Input.compass.timestamp; 
			// Without a gyroscope its gravity is zero, so the accelerometer gives the down vector.
			this.gravity = (UnityEngine.SystemInfo.supportsGyroscope ? UnityEngine.Input.gyro.gravity : UnityEngine.Input.acceleration).normalized; 
			// Removing the magnetic vector's component along gravity leaves its horizontal part.
			// For example, raw (0,1,1) with gravity (0,0,-1) becomes (0,1,0).
			this._compassOrientation = Quaternion.Euler(180,0,0) * Quaternion.Inverse(Quaternion.LookRotation((UnityEngine.Input.compass.rawVector - Vector3.Dot(gravity, UnityEngine.Input.compass.rawVector) * gravity),-gravity))*Quaternion.Euler(0,0,180); 
			this._targetCorrection = this._compassOrientation * Quaternion.Inverse(this.deviceAttitude); 
		}

		//work around killing the rotation. 
		if(Quaternion.Angle(_correction,_targetCorrection) > 30)
		{
			_correction = _targetCorrection; 
		}
		else 
		{
			_correction = Quaternion.Slerp(_correction, _targetCorrection, this.compassSmoothTime); 
		}

        transform.rotation = _correction * deviceAttitude;
    }

    Vector3 accelerometerAttitude(Vector3 acceleration)
	{
		// Pitch comes from atan2(z, y) and roll from atan2(x, horizontal magnitude), both in
		// degrees; yaw stays 0. For example, acceleration (0,-1,0) gives (0,0,0).
		return new Vector3(-1*(Mathf.Atan2 (acceleration.z, acceleration.y) * 180 / Mathf.PI)+180, 0, -1*(Mathf.Atan2 (acceleration.x, Mathf.Sqrt (Mathf.Pow (acceleration.y, 2) + Mathf.Pow (acceleration.z, 2))) * 180 / Mathf.PI)); 
	}

	Quaternion postMultiplicationMatrix()
	{
		return Quaternion.Euler(0,0,180); 
	}
}
