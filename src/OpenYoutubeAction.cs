using System;
using UnityEngine;

namespace Albetia
{
    [Serializable]
    public class OpenYoutubeAction : AlbetiaClickableAction
    {
        private string url;

        public OpenYoutubeAction(string newURL)
        {
            this.url = newURL;
        }

        /// <summary>
        /// Opens up the URL in the object. Make sure the object has attached HTMLTemplate
        /// </summary>
        public override void PerformAction()
        {
            Debug.Log("Opening URL: " + url);
            HTMLTemplate.Instance.EnableView();
            HTMLTemplate.Instance.ShowExternalView(url);
        }
    }
}
