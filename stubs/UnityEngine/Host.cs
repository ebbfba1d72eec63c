// Stand-in for the Unity engine: the host side (internal, for the Player and tests). It keeps the
// scene's objects and runs Unity's player loop one frame at a time: Start, Update, coroutines,
// LateUpdate, OnGUI once per input event, then the objects destroyed during the frame go away.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Host
	{
		internal static double time_;
		internal static int frame_;
		/// <summary>Unity logs an exception thrown by a script and goes on; tests may rethrow instead.</summary>
		internal static Action<Exception> exceptionHandler_ = e => Console.WriteLine("Exception: " + e);

		private static readonly List<GameObject> objects_ = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours_ = new List<MonoBehaviour>();
		private static readonly List<Object> pendingDestroy_ = new List<Object>();
		private static readonly List<AsyncOperation> operations_ = new List<AsyncOperation>();
		private static readonly List<Event> events_ = new List<Event>();
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages_ = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static void RegisterGameObject(GameObject go) { objects_.Add(go); }
		internal static void RegisterBehaviour(MonoBehaviour mb) { behaviours_.Add(mb); }
		internal static void QueueDestroy(Object o) { pendingDestroy_.Add(o); }
		internal static void AddOperation(AsyncOperation op) { operations_.Add(op); }
		internal static void QueueEvent(Event e) { events_.Add(e); }

		/// <summary>Live GameObjects of the scene, in creation order.</summary>
		internal static List<GameObject> SceneObjects()
		{
			objects_.RemoveAll(go => go.destroyed_);
			return new List<GameObject>(objects_);
		}

		internal static void RunFrame(float deltaTime)
		{
			Time.deltaTime_ = deltaTime;
			time_ += deltaTime;
			++frame_;

			foreach (AsyncOperation op in operations_.ToArray())
			{
				if (op.step()) operations_.Remove(op);
			}

			List<MonoBehaviour> snapshot = new List<MonoBehaviour>(behaviours_);
			foreach (MonoBehaviour mb in snapshot)
			{
				if (!mb.started_ && isRunning(mb))
				{
					mb.started_ = true;
					Send(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in snapshot)
			{
				if (mb.started_ && isRunning(mb)) Send(mb, "Update");
			}
			foreach (MonoBehaviour mb in snapshot)
			{
				resumeCoroutines(mb);
			}
			foreach (MonoBehaviour mb in snapshot)
			{
				if (mb.started_ && isRunning(mb)) Send(mb, "LateUpdate");
			}
			foreach (Event e in events_.ToArray())
			{
				Event.current_ = e;
				foreach (MonoBehaviour mb in new List<MonoBehaviour>(behaviours_))
				{
					if (isRunning(mb)) Send(mb, "OnGUI");
				}
			}
			Event.current_ = null;
			events_.Clear();
			Input.ClearFrameEdges();
			FlushDestroyed();
		}

		/// <summary>Destroys what Object.Destroy queued (done at the end of each frame).</summary>
		internal static void FlushDestroyed()
		{
			while (pendingDestroy_.Count > 0)
			{
				Object[] batch = pendingDestroy_.ToArray();
				pendingDestroy_.Clear();
				foreach (Object o in batch)
				{
					if (!o.destroyed_) o.destroyNow();
				}
			}
			behaviours_.RemoveAll(mb => mb.destroyed_);
			objects_.RemoveAll(go => go.destroyed_);
		}

		/// <summary>Sends a message with arguments to every running behaviour that has it (e.g. OnApplicationFocus).</summary>
		internal static void SendToAll(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in new List<MonoBehaviour>(behaviours_))
			{
				if (isRunning(mb)) Send(mb, message, args);
			}
		}

		private static bool isRunning(MonoBehaviour mb)
		{
			return !mb.destroyed_ && mb.enabled && mb.gameObject_.activeInHierarchy;
		}

		private static void Send(MonoBehaviour mb, string message, params object[] args)
		{
			MethodInfo m = findMessage(mb.GetType(), message, args.Length);
			if (m == null) return;
			try
			{
				m.Invoke(mb, args.Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				exceptionHandler_(e.InnerException);
			}
		}

		private static MethodInfo findMessage(Type type, string message, int argCount)
		{
			message += "/" + argCount;
			Dictionary<string, MethodInfo> byName;
			if (!messages_.TryGetValue(type, out byName))
			{
				messages_[type] = byName = new Dictionary<string, MethodInfo>();
			}
			MethodInfo found;
			if (!byName.TryGetValue(message, out found))
			{
				string name = message.Split('/')[0];
				for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && m.GetParameters().Length == argCount) found = m;
					}
				}
				byName[message] = found;
			}
			return found;
		}

		private static void resumeCoroutines(MonoBehaviour mb)
		{
			if (mb.coroutines_.Count == 0) return;
			// A coroutine dies with its behaviour or when its GameObject is deactivated.
			if (mb.destroyed_ || !mb.gameObject_.activeInHierarchy)
			{
				mb.coroutines_.Clear();
				return;
			}
			foreach (Coroutine co in mb.coroutines_.ToArray())
			{
				if (co.lastStep_ == frame_) continue;
				object w = co.waitFor_;
				bool ready = w == null
					|| (w is Coroutine && ((Coroutine)w).finished_)
					|| (w is AsyncOperation && ((AsyncOperation)w).isDone)
					|| !(w is Coroutine || w is AsyncOperation);
				if (ready) StepCoroutine(co);
			}
			mb.coroutines_.RemoveAll(co => co.finished_);
		}

		/// <summary>Runs a coroutine up to its next yield; a yielded IEnumerator runs as a nested coroutine.</summary>
		internal static void StepCoroutine(Coroutine co)
		{
			co.lastStep_ = frame_;
			co.waitFor_ = null;
			while (co.stack_.Count > 0)
			{
				IEnumerator top = co.stack_.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					exceptionHandler_(e);
					co.stack_.Clear();
					break;
				}
				if (!more)
				{
					co.stack_.Pop();
					continue;
				}
				IEnumerator nested = top.Current as IEnumerator;
				if (nested != null)
				{
					co.stack_.Push(nested);
					continue;
				}
				co.waitFor_ = top.Current;
				return;
			}
			co.finished_ = true;
		}
	}
}
