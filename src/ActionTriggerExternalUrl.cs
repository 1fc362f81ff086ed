/*
 * Trigger that passes a stored URL to HTMLTemplate's ShowView, with the URL read from the JSON
 * field "URL".
 */
using System;
using UnityEngine;

namespace Albetia {
	[Serializable]
	public class ActionTriggerExternalUrl : ActionBaseTrigger {
		[SerializeField]
		private string externalURL;

		public ActionTriggerExternalUrl(string url) {
			externalURL = url;
		}

		public ActionTriggerExternalUrl() {
			externalURL = null;
		}

		public override void PerformAction() {
			// A null URL, as the parameterless constructor sets, makes the action do nothing.
			if (externalURL == null)
				return;

			HTMLTemplate.Instance.ShowView(externalURL);
		}

		public override ActionBaseTrigger GetInstance(AlbetiaJSON json) {
			return new ActionTriggerExternalUrl(json.GetNode("URL").GetString(null));
		}

		public override ActionBaseTrigger Copy() {
			return new ActionTriggerExternalUrl(this.externalURL);
		}
	}
}
