/*
 * Turns action JSON into BaseAction objects: the "OnEvent" string is matched to an
 * ActionHeaderEvent, and a factory is chosen by the action's "Type". The factory table is static
 * and shared, and AddCustomAction adds or replaces entries, so it has to run before GenerateAction
 * for a custom type to be found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Albetia {
	public class AlbetiaActionGenerator {
		private const string _UNDEFINEDACTION = "Undefined";
	    public enum ActionHeaderEvent {
	        OnVisible,
	        OnInvisible,
	        OnLoaded,
	        OnTap,
	        OnSwipeLeft,
	        OnSwipeRight,
	        OnSwipeUp,
	        OnSwipeDown,
			OnTapDown,
			OnTapUp,
	        Undefined
	    };

	    /// <summary>
	    /// Filled on the first non-empty lookup in GetEventFromString and reused after that.
	    /// </summary>
	    private static ActionHeaderEvent[] enumNames = null;

	    private static Dictionary<string, BaseActionFactory> factories
			= new Dictionary<string, BaseActionFactory>()
            {
                {_UNDEFINEDACTION, new UndefinedActionFactory()},

                {"ShowObject", new ShowObjectActionFactory()},
                {"HideObject", new HideObjectActionFactory()},
                {"ToggleObject", new ToggleObjectActionFactory()},

                {"SetAnimationState", new SetAnimationStateActionFactory()},

                {"SetVideoState", new SetVideoStateActionFactory()},
                {"ToggleVideo", new ToggleVideoActionFactory()},

                {"StartAnimation", new StartAnimationActionFactory()},
                {"StopAnimation", new StopAnimationActionFactory()},
                {"PauseAnimation", new PauseAnimationActionFactory()},
                {"ResumeAnimation", new ResumeAnimationActionFactory()},
                {"ToggleAnimation", new ToggleAnimationActionFactory()},

                {"StartVideo", new StartVideoActionFactory()},
                {"StopVideo", new StopVideoActionFactory()},
                {"PauseVideo", new PauseVideoActionFactory()},
                {"ResumeVideo", new ResumeVideoActionFactory()},

                {"VisitExternalURL", new VisitExternalURLActionFactory()}
            };

		/// <summary>
		/// A null factory is ignored; an existing key is replaced only when overrideExisting is
		/// true, which also lets the "Undefined" fallback be replaced.
		/// </summary>
		public static void AddCustomAction(string key, BaseActionFactory factory, bool overrideExisting = false) {
			if (factory == null)
				return;

			if (factories.ContainsKey(key)) {
				if (!overrideExisting)
					return;

				factories[key] = factory;
			} else {
				factories.Add(key, factory);
			}
		}

	    public static BaseAction GenerateAction(AlbetiaJSONValue json) {
	        ActionHeaderEvent headerEvent = GetEventFromString(json.GetNode("OnEvent").GetString());

	        // An unrecognised event goes to the fallback factory without the action type being
	        // read, and the event passed along is Undefined.
	        if (headerEvent == ActionHeaderEvent.Undefined)
	            return factories[_UNDEFINEDACTION].GenerateAction(headerEvent, json.GetNode("Action"));

	        // The Undefined key is the fallback type, so such an action also reaches the fallback
	        // factory. Example: OnEvent "OnTap" with Type "ShowObject" goes to
	        // ShowObjectActionFactory with OnTap, while Type "Spin" goes to the Undefined factory.
	        string actionType = json.GetNode("Action").GetNode("Type").GetString(_UNDEFINEDACTION);

	        if (!factories.ContainsKey(actionType))
	            return factories[_UNDEFINEDACTION].GenerateAction(headerEvent, json.GetNode("Action"));

	        return factories[actionType].GenerateAction(headerEvent, json.GetNode("Action"));
	    }

	    public static ActionHeaderEvent GetEventFromString(string actionEvent) {
	        if (string.IsNullOrEmpty(actionEvent))
	            return ActionHeaderEvent.Undefined;

	        if (enumNames == null)
	            enumNames = (ActionHeaderEvent[]) Enum.GetValues(typeof(ActionHeaderEvent));

	        foreach (ActionHeaderEvent eventName in enumNames) {
	            // Exact, case-sensitive match on the enum names: "OnTap" gives OnTap, "ontap"
	            // gives Undefined, and so does "Undefined" itself.
	            if (eventName.ToString().CompareTo(actionEvent) == 0)
	                return eventName;
	        }

	        return ActionHeaderEvent.Undefined;
	    }
	}
}
