/*
 * Keeps one executor GameObject per scene ID in a static registry, and for each scene object an
 * ActionList built from JSON. AddAction stores the list and subscribes OnCustomEvent to the
 * object's AlbetiaActionHeader, which then hands each raised event type to that object's list.
 * Clear turns off an object's list and drops every subscriber of its header.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Albetia {
	/**
	 * Gets added into the AR Component - Essentially executes the action once
	 * the header event has executed
	 */
	public class AlbetiaActionExecutor : MonoBehaviour {
		private static Dictionary<int, AlbetiaActionExecutor> execs = new Dictionary<int, AlbetiaActionExecutor>();

		public static AlbetiaActionExecutor FindNewExecutor(int sceneDatabaseID) {
			// An existing executor for the ID is returned, so a new GameObject is made only on the
			// first call for each ID.
			if (execs.ContainsKey(sceneDatabaseID))
				return execs[sceneDatabaseID];

			GameObject execObject = new GameObject("AlbetiaActionExecutor_" + sceneDatabaseID);
			AlbetiaActionExecutor exec = execObject.AddComponent<AlbetiaActionExecutor>();
			exec.sceneID = sceneDatabaseID;
			execs.Add(sceneDatabaseID, exec);

			return exec;
		}

		public int sceneID;

		// key = sceneObjectDatabaseID
		// value = action
		private Dictionary<int, ActionList> actions = new Dictionary<int, ActionList>();

		public void AddAction(AlbetiaActionHeader header, AlbetiaJSONValue action) {
			if (header == null || action == null || action.IsNullNode())
				return;

			if (!actions.ContainsKey(header.sceneObjectDatabaseID))
				actions.Add(header.sceneObjectDatabaseID, null);
		
			// A later AddAction for the same scene object replaces its list, so each object holds
			// one list at a time.
			actions[header.sceneObjectDatabaseID] = new ActionList(action);
			// The header keeps the callback once, however often AddAction is called on it.
			header.AddEventCallback(OnCustomEvent);
		}

		public void Clear(AlbetiaActionHeader header) {
			if (header == null)
				return;

			// The key stays with a null value, which OnCustomEvent treats as nothing to run;
			// header.Clear then removes all subscribers, not only this executor.
			if (actions.ContainsKey(header.sceneObjectDatabaseID))
				actions[header.sceneObjectDatabaseID] = null;

			header.Clear();
		}

		private void OnCustomEvent(int sceneObjectDatabaseID, AlbetiaActionGenerator.ActionHeaderEvent action) {
			if (!actions.ContainsKey(sceneObjectDatabaseID))
				return;

			if (actions[sceneObjectDatabaseID] == null)
				return;

			actions[sceneObjectDatabaseID].PerformAction(action);
		}
	}
}
