/*
 * Shows a question with four answers that follows the tracked marker. Each OnCustomApp message
 * sets the texts, font sizes, panel transform and visibility. Taps cast a ray into the scene and
 * press every touchable object it hits. When a marker is found the object is placed under that
 * marker, and when the marker is lost it is moved far away.
 */
using UnityEngine;
using UnityEngine.UI;
using Albetia;

public class TemplateQuestionListener : MonoBehaviour
{
	public Text question;
	public Text answer1;
	public Text answer2;
	public Text answer3;
	public Text answer4;
	/// <summary>
	/// This panel is moved by SetTransform and shown or hidden by SetHide. It is separate from the
	/// object that holds this component.
	/// </summary>
	public GameObject parent;

	private void Start()
	{
		UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnCustomApp, (json) =>
		{
			// SetText runs first, so an invalid Base64 value throws there and the size, transform
			// and visibility updates for that message are skipped.
			SetText(json);

			SetTextSize(json);

			SetTransform(json);

			SetHide(json);
		});

		AlbetiaInputManager.Instance.onMouseInputEvent += (touch) =>
		{
			Ray ray = Camera.main.ScreenPointToRay(touch);

			// Collects every hit within 100000 units, not only the nearest, so each touchable
			// object along the ray gets DoTouchDown.
			RaycastHit[] result = Physics.RaycastAll(ray, 100000);

			if (result == null)
			{
				return;
			}

			foreach (RaycastHit hit in result)
			{
				QuasatroTouchable t = hit.transform.gameObject.GetComponent<QuasatroTouchable>();

				if (t != null)
				{
					t.DoTouchDown();
				}
			}
		};

		// Removing the handler before adding it keeps the subscription single if Start runs again.
		AlbetiaSceneManager.Instance.onMarkerFound -= OnMarkerFound;
		AlbetiaSceneManager.Instance.onMarkerFound += OnMarkerFound;

		AlbetiaSceneManager.Instance.onMarkerLost -= OnMarkerLost;
		AlbetiaSceneManager.Instance.onMarkerLost += OnMarkerLost;

		// Stays detached until a marker is found.
		Detach();
	}

	private void OnMarkerFound(AlbetiaSceneInstance inst)
	{
		Attach(inst.Parent);
	}

	private void OnMarkerLost(AlbetiaSceneInstance inst)
	{
		Detach();
	}

	private void Detach()
	{
		gameObject.transform.parent = null;
		// Moves the object to height 10000 instead of deactivating it.
		gameObject.transform.position = new Vector3(0, 10000, 0);

		gameObject.transform.rotation = Quaternion.identity;
		gameObject.transform.localScale = Vector3.one;
	}

	private void Attach(GameObject par)
	{
		if (par == null)
		{
			return;
		}

		// The world transform is reset, then the object is parented with worldPositionStays false.
		// It ends up at the marker's origin with identity local rotation and unit local scale.
		gameObject.transform.parent = null;

		gameObject.transform.position = Vector3.zero;
		gameObject.transform.rotation = Quaternion.identity;
		gameObject.transform.localScale = Vector3.one;;

		gameObject.transform.SetParent(par.transform, false);
	}

	//<summary>
	//Sets the text of the generated template question based off the custom app JSON (AR Interaction) that has been sent through
	//</summary>
	private void SetText(AlbetiaJSON json)
	{
		// Resets all touchables before new answers appear.
		QuasatroTouchable.ResetAll();

		// Each value is Base64 text decoded as ASCII, so bytes above 127 appear as '?'. A missing
		// node shows "NO DATA".
		string _question = json["question"].IsNullNode() ? 
		  "NO DATA": System.Text.Encoding.ASCII.GetString(System.Convert.FromBase64String(json["question"].GetString()));

		string _answer1 = json["answer1"].IsNullNode() ? 
		  "NO DATA" : System.Text.Encoding.ASCII.GetString(System.Convert.FromBase64String(json["answer1"].GetString()));

		string _answer2 = json["answer2"].IsNullNode() ? 
		  "NO DATA" : System.Text.Encoding.ASCII.GetString(System.Convert.FromBase64String(json["answer2"].GetString()));

		string _answer3 = json["answer3"].IsNullNode() ? 
		  "NO DATA" : System.Text.Encoding.ASCII.GetString(System.Convert.FromBase64String(json["answer3"].GetString()));

		string _answer4 = json["answer4"].IsNullNode() ? 
		  "NO DATA" : System.Text.Encoding.ASCII.GetString(System.Convert.FromBase64String(json["answer4"].GetString()));

		question.text = _question;
		answer1.text = _answer1;
		answer2.text = _answer2;
		answer3.text = _answer3;
		answer4.text = _answer4;
	}

	//<summary>
	//Sets the boolean hide if the JSON is set on the custom application of AR Interaction
	//</summary>
	private void SetHide(AlbetiaJSON json)
	{
		// A missing isHidden hides the panel. SetActive is called only when the state must change;
		// for example, an active panel with hide true is switched off.
		bool hide = json["isHidden"].GetBool(true);

		if (parent.activeInHierarchy == hide)
		{
			parent.SetActive(!hide);
		}
	}

	//<summary>
	//Sets the text size of the question and each answer based off the JSON
	//</summary>
	private void SetTextSize(AlbetiaJSON json)
	{
		// Missing sizes give 10 for the question and 7 for each answer.
		int questionSize = json["questionSize"].GetInt(10);
		int answer1Size = json["answer1Size"].GetInt(7);
		int answer2Size = json["answer2Size"].GetInt(7);
		int answer3Size = json["answer3Size"].GetInt(7);
		int answer4Size = json["answer4Size"].GetInt(7);

		question.fontSize = questionSize;
		answer1.fontSize = answer1Size;
		answer2.fontSize = answer2Size;
		answer3.fontSize = answer3Size;
		answer4.fontSize = answer4Size;
	}

	//<summary>
	//Sets the location, rotation and scaling of the 3D text object within the AR client
	//</summary>
	private void SetTransform(AlbetiaJSON json)
	{
		if (json["Transform"].IsNullNode() || parent == null)
		{
			return;
		}

		// Transform holds ten numbers: position at 0 to 2, quaternion x, y, z, w at 3 to 6, and
		// scale at 7 to 9. Missing entries give a zero position, an identity rotation and a scale
		// of one.
		float posx = json["Transform"][0].GetFloat(0f);
		float posy = json["Transform"][1].GetFloat(0f);
		float posz = json["Transform"][2].GetFloat(0f);

		float rotx = json["Transform"][3].GetFloat(0f);
		float roty = json["Transform"][4].GetFloat(0f);
		float rotz = json["Transform"][5].GetFloat(0f);

		float rotw = json["Transform"][6].GetFloat(1f);
		float scalex = json["Transform"][7].GetFloat(1f);
		float scaley = json["Transform"][8].GetFloat(1f);
		float scalez = json["Transform"][9].GetFloat(1f);

		Vector3 pos = new Vector3(posx, posy, posz);
		Quaternion rot = new Quaternion(rotx, roty, rotz, rotw);
		Vector3 scalexyz = new Vector3(scalex, scaley, scalez);
		

		// These are local values, relative to the panel's own parent.
		parent.transform.localPosition = pos;
		parent.transform.localRotation = rot;
		parent.transform.localScale = scalexyz;
	}
}
