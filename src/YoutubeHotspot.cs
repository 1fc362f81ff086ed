/*
 * A hotspot that shows a child YoutubePlayer when touched. PerformUpdate puts defaultTex on the
 * renderer's material once and sets isSet. From then on, each frame resets the color to white,
 * while PerformAction tints it blue. BaseHotspot.Update runs PerformUpdate before its touch loop,
 * so the blue from a touch lasts only until the next frame's reset.
 */
using UnityEngine;

namespace Albetia
{
    public class YoutubeHotspot : BaseHotspot
    {
        private YoutubePlayer attachedPlayer = null;
        private bool isSet = false;

        public override void PerformAction()
        {
            if (isSet)
            {
                Renderer r = this.GetComponent<Renderer>();

                if (r != null && r.material != null)
                {
                    r.material.color = Color.blue;
                }
            }

            if (attachedPlayer != null)
            {
                attachedPlayer.Show();
            }
        }

        public override void PerformSetup()
        {
            
        }

        // Update is called once per frame
        public override void PerformUpdate ()
        {
            if (isSet)
            {
                Renderer r = this.GetComponent<Renderer>();

                if (r != null && r.material != null)
                {
                    r.material.color = Color.white;
                }

                return;
            }

            // With no defaultTex, isSet stays false, so touches never tint the material and this
            // check repeats every frame.
            if (defaultTex != null)
            {
                Renderer r = this.GetComponent<Renderer>();

                if (r != null && r.material != null)
                {
                    r.material.mainTexture = defaultTex;
                    isSet = true;
                }
            }
        }

        public void SetupYoutubePlayer(string url, string name)
        {
            // Only the first call creates a player; later calls keep the first URL and name.
            if (attachedPlayer != null)
            {
                return;
            }

            GameObject obj = new GameObject(this.gameObject.name + "_PLAYER");
            YoutubePlayer player = obj.AddComponent<YoutubePlayer>();

            player.enabled = true;
            player.CurrentURL = url;
            player.CurrentName = name;

            attachedPlayer = player;

            obj.transform.parent = this.gameObject.transform;
        }
    }
}
