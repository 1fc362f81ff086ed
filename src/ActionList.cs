using System.Collections.Generic;

namespace Albetia
{
	public class ActionList
	{
		// holds list of available actions
		private List<BaseAction> actions = new List<BaseAction>();

		/// <summary>
		/// Creates an Action List, which is a list of
		/// related Actions we can use to perform actions related
		/// to clicking a button or UX interaction on a mobile screen.
		/// For the most part, we only use Selectors - however this is
		/// done so in case we need to change something in the future
		/// </summary>
		/// <param name="json">Json.</param>
		public ActionList(AlbetiaJSONValue json)
		{
			// this instance may be null, this would mean there's no actions that
			// need to be stored
			if (json.IsNullNode())
			{
				// A null node leaves the list empty, so PerformAction then does nothing.
				return;
			}

			int length = json.Count ();

			// iterate and store and actions we can use
			for (int i = 0; i < length; i++)
			{
				// Each JSON element yields exactly one action, kept in JSON order.
				this.actions.Add(AlbetiaActionGenerator.GenerateAction(json.GetNode(i)));
			}
		}

		/// <summary>
		/// Called when we would like to perform the action associated with this
		/// action list.
		/// </summary>
		public void PerformAction(AlbetiaActionGenerator.ActionHeaderEvent headerEvent)
		{
			// Every action receives the event and decides for itself whether to fire.
			foreach (BaseAction action in this.actions)
			{
				// perform this action
				action.PerformAction(headerEvent);
			}
		}
	}
}
