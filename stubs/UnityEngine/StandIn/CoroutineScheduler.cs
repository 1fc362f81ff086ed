// Part of the engine stand-in (no Unity counterpart): runs MonoBehaviour coroutines after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	internal static class CoroutineScheduler
	{
		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				// Unity throws a NullReferenceException for a null routine, whereas this stub logs
				// an error and returns null.
				Debug.LogError("StartCoroutine: the routine is null.");
				return null;
			}
			if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine();
			coroutine.m_Owner = owner;
			coroutine.m_Stack.Push(routine);
			s_Running.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine coroutine in s_Running)
			{
				if (ReferenceEquals(coroutine.m_Owner, owner))
				{
					coroutine.m_Done = true;
				}
			}
		}

		internal static void Clear()
		{
			foreach (Coroutine coroutine in s_Running)
			{
				coroutine.m_Done = true;
			}
			s_Running.Clear();
		}

		static bool IsReady(Coroutine coroutine)
		{
			if (coroutine.m_WaitCoroutine != null)
			{
				return coroutine.m_WaitCoroutine.m_Done;
			}
			if (coroutine.m_WaitOperation != null)
			{
				return coroutine.m_WaitOperation.isDone;
			}
			return Engine.s_FrameCount > coroutine.m_WaitFrame && Engine.s_Time + 1e-6 >= coroutine.m_WaitUntilTime;
		}

		// After Update: resumes every coroutine whose wait is over (those started meanwhile wait for the next frame).
		internal static void ResumeAll()
		{
			foreach (Coroutine coroutine in s_Running.ToArray())
			{
				if (coroutine.m_Done)
				{
					continue;
				}
				if (coroutine.m_Owner.m_Destroyed)
				{
					coroutine.m_Done = true;
					continue;
				}
				if (IsReady(coroutine))
				{
					Step(coroutine);
				}
			}
			s_Running.RemoveAll(c => c.m_Done);
		}

		// Runs the coroutine up to its next wait.
		static void Step(Coroutine coroutine)
		{
			coroutine.m_WaitCoroutine = null;
			coroutine.m_WaitOperation = null;
			coroutine.m_WaitUntilTime = double.NegativeInfinity;
			coroutine.m_WaitFrame = int.MinValue;
			while (!coroutine.m_Done)
			{
				if (coroutine.m_Stack.Count == 0)
				{
					coroutine.m_Done = true;
					return;
				}
				IEnumerator top = coroutine.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					coroutine.m_Done = true;
					return;
				}
				if (coroutine.m_Done)
				{
					return;
				}
				if (!moved)
				{
					coroutine.m_Stack.Pop();
					continue;
				}
				object yielded = top.Current;
				WaitForSeconds seconds = yielded as WaitForSeconds;
				if (seconds != null)
				{
					coroutine.m_WaitUntilTime = Engine.s_Time + seconds.m_Seconds;
					return;
				}
				Coroutine other = yielded as Coroutine;
				if (other != null)
				{
					coroutine.m_WaitCoroutine = other;
					return;
				}
				AsyncOperation operation = yielded as AsyncOperation;
				if (operation != null)
				{
					coroutine.m_WaitOperation = operation;
					return;
				}
				IEnumerator nested = yielded as IEnumerator;
				if (nested != null)
				{
					coroutine.m_Stack.Push(nested);
					continue;
				}
				// null or any other value: the next frame.
				coroutine.m_WaitFrame = Engine.s_FrameCount;
				return;
			}
		}
	}
}
