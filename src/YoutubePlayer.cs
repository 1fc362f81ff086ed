/*
 * Holds a URL and a name, both starting as the NO_URL marker, and shows or hides that URL in the
 * shared HTMLTemplate view.
 */
using UnityEngine;

namespace Albetia
{
	public class YoutubePlayer : MonoBehaviour
	{
		public const string NO_URL = "NULL";

		private string currentURL = NO_URL;
		private string currentName = NO_URL;

		public YoutubePlayer()
		{

		}

		public void Show()
		{
			HTMLTemplate.Instance.EnableView ();
			// Shows whatever currentURL holds, including NO_URL if none was set.
			HTMLTemplate.Instance.ShowView (currentURL);
		}

		public void Hide()
		{
			// The shared view is hidden only while it still shows this player's URL, so a page
			// opened by another player stays visible.
			if (HTMLTemplate.Instance.CurrentURL == currentURL)
			{
				HTMLTemplate.Instance.HideView ();
			}
		}

		public string CurrentURL
		{
			get { return this.currentURL; }
			set { currentURL = value; }
		}

		public string CurrentName
		{
			get { return this.currentName; }
			set { currentName = value; }
		}
	}
}
