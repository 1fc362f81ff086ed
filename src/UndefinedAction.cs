namespace Albetia {
	public class UndefinedAction : BaseAction {
		/// <summary>
		/// Takes the base default delay of -1 because no JSON is read.
		/// </summary>
		public UndefinedAction (AlbetiaActionGenerator.ActionHeaderEvent aEvent) : base(aEvent)
		{

		}

		protected override void OnAction ()
		{
			// Does nothing at all. Used only as a filler for non-existing actions
			// Or actions we don't have implementations for (invisBox, ... )
		}
	}
}
