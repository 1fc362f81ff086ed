/*
 * Serializable base for click actions; the base PerformAction only logs that a subclass must
 * override it.
 */
using System;
using UnityEngine;

namespace Albetia
{
    [Serializable]
    public class AlbetiaClickableAction
    {
        public virtual void PerformAction()
        {
            Debug.Log("AlbetiaClickableAction:PerformAction: Requires Override");
        }
    }
}
