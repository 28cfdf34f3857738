// Stand-in for the engine's side of UnitySendMessage: native plugins message a GameObject, delivered on the main thread at the next frame.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	internal static class NativeMessages
	{
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		delegate void MessageHandler(string obj, string method, string msg);

		[DllImport("__Internal")]
		static extern void UnityStandIn_SetMessageHandler(MessageHandler handler);

		// Kept in a static field so the collector never frees the callback that native code holds.
		static readonly MessageHandler s_handler = Receive;
		static readonly List<string[]> s_queue = new List<string[]>();

		// Hands the callback to the native library; without the library plugins cannot call, so nothing is needed.
		internal static void Register()
		{
			try
			{
				UnityStandIn_SetMessageHandler(s_handler);
			}
			catch (DllNotFoundException)
			{
			}
			catch (EntryPointNotFoundException)
			{
			}
		}

		// Any thread: the message waits for the next frame.
		static void Receive(string obj, string method, string msg)
		{
			lock (s_queue)
				s_queue.Add(new string[] { obj, method, msg });
		}

		// Start of a frame: the messages that came before it, in order, as GameObject.Find(obj).SendMessage(method, msg).
		internal static void Deliver()
		{
			string[][] due;
			lock (s_queue)
			{
				if (s_queue.Count == 0) return;
				due = s_queue.ToArray();
				s_queue.Clear();
			}
			foreach (string[] m in due)
			{
				GameObject go = GameObject.Find(m[0]);
				if (go == null) Debug.LogWarning("SendMessage: object " + m[0] + " not found!");
				else go.SendMessage(m[1], m[2]);
			}
		}

		internal static void Clear()
		{
			lock (s_queue)
				s_queue.Clear();
		}
	}
}
