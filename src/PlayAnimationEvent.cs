/*
 * Carries out the PlayAnimation scene event against every active scene. Execute reads two optional
 * fields of the message, animationName and sceneObjectID. Whether each one is null or present
 * picks one of four branches: animate every controller, animate every controller by name, or
 * animate the controller found under one scene object, either by name or otherwise. Nothing
 * happens when no scene is active.
 */
using System.Collections.Generic;
using UnityEngine;
using Albetia;

namespace Albetia
{
    public class PlayAnimationEvent : AlbetiaCustomEvent
    {
        public PlayAnimationEvent()
        {

        }

        /**
        * exectues the PlayAnimationEvent
        */
        public void Execute(AlbetiaJSON data)
        {
            List<AlbetiaSceneInstance> scenes = AlbetiaSceneManager.Instance.ActiveScenes;

            if (scenes.Count == 0)
            {
                return;
            }

            Debug.Log("Exectuting Event!");

            // Example: {"eventType":"PlayAnimation","animationName":"Walk"} takes the second
            // branch, because only sceneObjectID is a null node. The four conditions cover every
            // combination, so exactly one branch runs.
            if (data["animationName"].IsNullNode() && data["sceneObjectID"].IsNullNode())
            {
                // Play All Animations from all scenes
                foreach (AlbetiaSceneInstance sceneInstance in scenes)
                {
                    // This branch calls Animate with no arguments, so isLooping is not read.
                    GameObject gobj = sceneInstance.Parent;
                    // Because includeInactive is not passed, only controllers on active
                    // GameObjects are returned.
                    AlbetiaG3DJAnimationController[] list = gobj.GetComponentsInChildren<AlbetiaG3DJAnimationController>();

                    if (list != null && list.Length > 0)
                    {
                        for (int i = 0; i < list.Length; ++i)
                        {
                            Debug.Log("Animating!");
                            list[i].Animate();
                        }
                    }
                }
            }
            else if (!data["animationName"].IsNullNode() && data["sceneObjectID"].IsNullNode())
            {
                // Plays Animation with strict named.
                foreach (AlbetiaSceneInstance sceneInstance in scenes)
                {
                    GameObject gobj = sceneInstance.Parent;
                    AlbetiaG3DJAnimationController[] list = gobj.GetComponentsInChildren<AlbetiaG3DJAnimationController>();

                    if (list != null && list.Length > 0)
                    {
                        for (int i = 0; i < list.Length; ++i)
                        {
                            list[i].AnimateStrict(data["animationName"].GetString(), data["isLooping"].GetBool(true));
                        }
                    }
                }
            }
            else if (!data["animationName"].IsNullNode() && !data["sceneObjectID"].IsNullNode())
            {
                // Plays Animation with strict named. To a specific scene object.
                foreach (AlbetiaSceneInstance sceneInstance in scenes)
                {
                    // The id is looked up in every active scene, so a match in several scenes is
                    // animated in each, and scenes without it are skipped.
                    AlbetiaSceneObjectInstance sceneObject = sceneInstance.FindSceneObject(data["sceneObjectID"].GetInt());

                    if (sceneObject != null)
                    {
                        // Only the controller that FindInInstance returns is animated, not every
                        // controller under the scene object.
                        AlbetiaG3DJAnimationController animController = sceneObject.FindInInstance<AlbetiaG3DJAnimationController>();

                        if (animController != null)
                        {
                            animController.AnimateStrict(data["animationName"].GetString(), data["isLooping"].GetBool(true));
                        }
                    }
                }
            }
            else if (data["animationName"].IsNullNode() && !data["sceneObjectID"].IsNullNode())
            {
                // unstrict animation.
                foreach (AlbetiaSceneInstance sceneInstance in scenes)
                {
                    AlbetiaSceneObjectInstance sceneObject = sceneInstance.FindSceneObject(data["sceneObjectID"].GetInt());

                    if (sceneObject != null)
                    {
                        AlbetiaG3DJAnimationController animController = sceneObject.FindInInstance<AlbetiaG3DJAnimationController>();

                        if (animController != null)
                        {
                            // This branch is reached only when animationName is a null node, so
                            // the name passed is whatever GetString returns for that node when
                            // given "NULL".
                            animController.Animate(data["animationName"].GetString("NULL"), data["isLooping"].GetBool(true));
                        }
                    }
                }
            }
        }
    }
}
