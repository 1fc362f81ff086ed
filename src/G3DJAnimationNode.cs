/*
 * Keyframe playback state and animation data. G3DJAnimationState records an object's starting
 * local transform, snaps it to the first keyframe, and keeps a reference keyframe that the time
 * searches advance forward or backward. AlbetiaG3DJAnimation parses an animation id and per-bone
 * keyframe tracks from JSON, and returns a bone's keyframes by ID. G3DJAnimationNode only tags a
 * GameObject with a node ID string.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Albetia
{
    public class G3DJAnimationNode : MonoBehaviour
    {
        public string nodeID;
    }

    [System.Serializable]
    public class G3DJAnimationState
    {
        // object that attached to animation frame
        [SerializeField]
        private GameObject objectRef;
        [SerializeField]
        private List<AlbetiaG3DJAnimationKeyframe> frames;
        // initial information so we can reset back
        private Vector3 initialTranslation;
        private Vector3 initialScale;
        private Quaternion initialRotation;
        [SerializeField]
        private AlbetiaG3DJAnimationKeyframe lastReferenceFrame;

        public G3DJAnimationState(GameObject objRef,
                                  List<AlbetiaG3DJAnimationKeyframe> frames)
        {
            // With a null object every field stays default. Methods that check objectRef then do
            // nothing, and the frame searches return null or 0.
            if (objRef == null)
            {
                return;
            }
            objectRef = objRef;
            this.frames = frames;
            initialTranslation = objRef.transform.localPosition;
            initialScale = objRef.transform.localScale;
            initialRotation = objRef.transform.localRotation;

            // Requires at least one keyframe, since indexing an empty list throws
            // ArgumentOutOfRangeException.
            lastReferenceFrame = frames[0];
            // Only the channels the keyframe carries are applied; the other channels keep the
            // object's current values.
            if (lastReferenceFrame.HasTranslation == true)
            {
                objRef.transform.localPosition = lastReferenceFrame.Translation;
            }
            if (lastReferenceFrame.HasScale == true)
            {
                objRef.transform.localScale = lastReferenceFrame.Scale;
            }
            if (lastReferenceFrame.HasRotation == true)
            {
                objRef.transform.localRotation = lastReferenceFrame.Rotation;
            }
        }

        public GameObject AttachedObject
        {
            get
            {
                return objectRef;
            }
        }

        /// <summary>
        /// Restores the transform captured at construction, not the first keyframe's values as
        /// ResetAnimation does.
        /// </summary>
        public void Reset()
        {
            if (objectRef == null)
            {
                return;
            }
            objectRef.transform.localPosition = initialTranslation;
            objectRef.transform.localScale = initialScale;
            objectRef.transform.localRotation = initialRotation;
        }

        /// <summary>
        /// Returns to the first key, or to the last one for a backward take, which searches down
        /// from its reference.
        /// </summary>
        public void ResetAnimation(bool backward = false)
        {
            if (objectRef == null)
            {
                return;
            }
            // The backward start is the last list entry, which is the latest key only if the
            // frames are stored in time order.
            lastReferenceFrame = backward ? frames[frames.Count - 1] : frames[0];
            if (lastReferenceFrame.HasTranslation == true)
            {
                objectRef.transform.localPosition = lastReferenceFrame.Translation;
            }
            if (lastReferenceFrame.HasScale == true)
            {
                objectRef.transform.localScale = lastReferenceFrame.Scale;
            }
            if (lastReferenceFrame.HasRotation == true)
            {
                objectRef.transform.localRotation = lastReferenceFrame.Rotation;
            }
        }

        /// <summary>
        /// Returns the latest key later than the reference and no later than totalTime; otherwise
        /// the reference is kept. With keys at 0, 1 and 2 and reference 0, a time of 1.5 gives key
        /// 1. A later time of 0.5 still gives key 1, because the search never moves earlier.
        /// </summary>
        public AlbetiaG3DJAnimationKeyframe GetMaxFrame(float totalTime)
        {
            if (frames == null)
            {
                return null;
            }
            AlbetiaG3DJAnimationKeyframe ret = lastReferenceFrame;
            foreach (AlbetiaG3DJAnimationKeyframe frame in frames)
            {
                if (frame.KeyTime > ret.KeyTime && frame.KeyTime <= totalTime)
                {
                    ret = frame;
                }
            }
            lastReferenceFrame = ret;
            return ret;
        }

        /// <summary>
        /// The backward mirror: it returns the earliest key before the reference that is still at
        /// or after totalTime. With reference 2 and a time of 0.5, keys 0, 1 and 2 give key 1.
        /// </summary>
        public AlbetiaG3DJAnimationKeyframe GetMinFrame(float totalTime)
        {
            if (frames == null)
            {
                return null;
            }
            AlbetiaG3DJAnimationKeyframe ret = lastReferenceFrame;
            foreach (AlbetiaG3DJAnimationKeyframe frame in frames)
            {
                if (frame.KeyTime < ret.KeyTime && frame.KeyTime >= totalTime)
                {
                    ret = frame;
                }
            }
            lastReferenceFrame = ret;
            return ret;
        }

        /// <summary>
        /// Returns the largest KeyTime, which is the track's length. A null list gives 0, while an
        /// empty list gives negative infinity.
        /// </summary>
        public float GetMaxFrame()
        {
            if (frames == null)
            {
                return 0f;
            }
            float ret = float.NegativeInfinity;
            foreach (AlbetiaG3DJAnimationKeyframe frame in frames)
            {
                if (frame.KeyTime > ret)
                {
                    ret = frame.KeyTime;
                }
            }
            return ret;
        }
    }

    [System.Serializable]
    public class AlbetiaG3DJAnimation
    {
        [SerializeField]
        private string id;
        [SerializeField]
        private List<AlbetiaG3DJNodeAnimation> bones;

        public AlbetiaG3DJAnimation()
        {
            bones = new List<AlbetiaG3DJNodeAnimation>();
        }

        public void Parse(AlbetiaJSONValue json)
        {
            id = json.GetNode("id").GetString("NULL");
            // Bones are appended, so parsing twice into one instance duplicates the tracks.
            int size = json.GetNode("bones").Count();
            for (int i = 0; i < size; ++i)
            {
                AlbetiaG3DJNodeAnimation anim = new AlbetiaG3DJNodeAnimation();
                anim.Parse(json.GetNode("bones").GetNode(i));
                bones.Add(anim);
            }
        }

        public string ID
        {
            get
            {
                return id;
            }
        }

        public List<AlbetiaG3DJNodeAnimation> Bones
        {
            get
            {
                return bones;
            }
        }

        /// <summary>
        /// Returns the keyframes of the first bone whose ID matches, or null if none does.
        /// </summary>
        public List<AlbetiaG3DJAnimationKeyframe> GetFramesWithID(string boneID)
        {
            foreach (AlbetiaG3DJNodeAnimation bone in bones)
            {
                if (bone.ID == boneID)
                {
                    return bone.KeyFrames;
                }
            }
            return null;
        }
    }
}
