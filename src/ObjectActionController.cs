/*
 * Sets up a model's response to input from JSON. ObjectActionStates maps the "Event" name to an
 * input condition and the "Type" name to a trigger, each a new instance made from a static
 * prototype table. ObjectActionController keeps that pair and runs the trigger when a mouse event
 * matches the condition. Unknown names, and the onEmpty fallback passed when reading each name,
 * give the do-nothing pair, and so does a null JSON node.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Albetia {
	// gets attached to the model
	public class ObjectActionController : MonoBehaviour {
		[SerializeField]
		private ActionBaseEvent actionEvent;

		[SerializeField]
		private ActionBaseTrigger actionTrigger;

		private AlbetiaJSON rawJSON;

		public void Setup (AlbetiaJSON json) {
			rawJSON = json;

			// A null result means the JSON node itself is null; the empty event and trigger below
			// then make CheckAndPerformAction do nothing.
			ObjectActionStates.ActionStates states = ObjectActionStates.GetStates(rawJSON);

			if (states != null) {
				actionEvent = states.baseEvent;
				actionTrigger = states.baseTrigger;
				return;
			}
			
			actionEvent = new EventEmpty();
			actionTrigger = new ActionTriggerEmpty();
		}

		/// <summary>
		/// Expects actionEvent and actionTrigger to be set, as Setup does.
		/// </summary>
		public void CheckAndPerformAction(AlbetiaInputManager.AlbetiaMouseEvent touchEvent) {
			if (actionEvent.CheckActionAgainst(touchEvent)) {
				actionTrigger.PerformAction();
			}
		}
	}

	public class ObjectActionStates {
		public class ActionStates {
			public ActionBaseEvent baseEvent;
			public ActionBaseTrigger baseTrigger;
		}

		/// <summary>
		/// Key of the do-nothing event and trigger in both tables, and the fallback name passed
		/// when "Event" or "Type" is read.
		/// </summary>
		private const string NULL_KEY = "onEmpty";

		private static Dictionary<string, ActionBaseEvent> _EVENTS
			= new Dictionary<string, ActionBaseEvent>{
				{"onTap", new EventTouchOnce()},
				{"onSwipeLeft", new EventTouchLeft()},
				{"onSwipeRight", new EventTouchRight()},
				{"onSwipeUp", new EventTouchUp()},
				{"onSwipeDown", new EventTouchDown()},
				{NULL_KEY, new EventEmpty()}
			};

		private static Dictionary<string, ActionBaseTrigger> _ACTIONS
			= new Dictionary<string, ActionBaseTrigger>{
				{"externalURL", new ActionTriggerExternalUrl()},

				// list all the trigger events supported
				{"showSceneObject", new ActionTriggerShowSceneObj()},
				{"hideSceneObject", new ActionTriggerHideSceneObj()},
				{"toggleSceneObject", new ActionTriggerToggleSceneObj()},

				{"startAnimation", new ActionTriggerStartAnimation()},
				{"stopAnimation", new ActionTriggerStopAnimation()},
				{"pauseAnimation", new ActionTriggerPauseAnimation()},
				{"restartAnimation", new ActionTriggerRestartAnimation()},
				{"toggleAnimationDirection", new ActionTriggerToggleAnimationDirection()},
				
				{NULL_KEY, new ActionTriggerEmpty()}
			};

		public static ActionBaseEvent GetEvent(string key) {
			if (_EVENTS.ContainsKey(key))
				return _EVENTS[key].GetInstance();

			return _EVENTS[NULL_KEY].GetInstance();
		}

		/// <summary>
		/// Prototypes are never handed out: each call returns a new instance, and the whole JSON is
		/// passed so the trigger can read its own fields such as "SceneObject" or "URL".
		/// </summary>
		public static ActionBaseTrigger GetTrigger(string key, AlbetiaJSON json) {
			if (_ACTIONS.ContainsKey(key))
				return _ACTIONS[key].GetInstance(json);

			return _ACTIONS[NULL_KEY].GetInstance(json);
		}

		public static ActionStates GetStates(AlbetiaJSON json) {
			if (json.Current.IsNullNode())
				return null;

			ActionStates states = new ActionStates();

			states.baseEvent = GetEvent(json.GetNode("Event").GetString(NULL_KEY));
			// Example: Event "onTap" with Type "hideSceneObject" and SceneObject 7 gives
			// EventTouchOnce and ActionTriggerHideSceneObj(7), so a touch hides scene object 7.
			states.baseTrigger = GetTrigger(json.GetNode("Type").GetString(NULL_KEY), json);

			return states;
		}
	}
}
