/*
 * Supplies a new ObjectButton on each NewObject call, for use as a stream factory.
 */
using UnityEngine;

namespace Albetia
{
	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class ObjectButtonFactory : StreamFactory
	{
		public override StreamObject NewObject()
		{
			return new ObjectButton();
		}
	}
}
