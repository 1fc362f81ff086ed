namespace Albetia
{
	public abstract class BaseAction
	{
		private AlbetiaActionGenerator.ActionHeaderEvent headerEvent;
		private float delayFactor;

		/// <summary>
		/// This is the implemented action you choose to do
		/// override this function when extending an Action
		/// to perform
		/// </summary>
		protected abstract void OnAction();

		/// <summary>
		/// Delay defaults to -1, the same value the factories use when Delay is absent.
		/// </summary>
		public BaseAction(AlbetiaActionGenerator.ActionHeaderEvent headerEvent, float delayFactor = -1)
		{
			this.headerEvent = headerEvent;
			this.delayFactor = delayFactor;
		}

		/// <summary>
		/// The component of the given type on a spawned scene object, or null when the object or the
		/// component is missing.
		/// </summary>
		protected static T FindOnSceneObject<T>(int sceneObjectID) where T : UnityEngine.Component
		{
			UnityEngine.GameObject sceneObject = AlbetiaSceneManager.Instance.FindSceneObject(sceneObjectID);

			return sceneObject != null ? sceneObject.GetComponent<T>() : null;
		}

		/// <summary>
		/// Gets the hash associated with the Event
		/// </summary>
		/// <value>The event.</value>
		public AlbetiaActionGenerator.ActionHeaderEvent Event
		{
			get
			{
				return this.headerEvent;
			}
		}

		/// <summary>
		/// Perform this Action if the event triggers it.
		/// </summary>
		/// <param name="externEvent">Event.</param>
		public void PerformAction(AlbetiaActionGenerator.ActionHeaderEvent externEvent)
		{
			// Only an action bound to this same event is scheduled. OnAction runs later through
			// the action manager with the stored delay.
			if (externEvent == this.headerEvent)
			{
				AlbetiaActionManager.Instance.AddTimedAction(new AlbetiaActionManager.OnActionCallback(this.OnAction), this.delayFactor);
			}
		}
	}
}
