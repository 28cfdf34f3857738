// Stand-in for the engine's Random (a seedable System.Random underneath) and LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Random
	{
		static int s_seed = Environment.TickCount;
		static System.Random s_random = new System.Random(s_seed);

		public static int seed
		{
			get { return s_seed; }
			set { s_seed = value; s_random = new System.Random(value); }
		}

		// 0 to 1, both inclusive.
		public static float value { get { return (float)(s_random.Next(0, 16777217) / 16777216.0); } }

		// Float range: max inclusive.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// Int range: max exclusive; an empty range gives min.
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return s_random.Next(min, max);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = s_random.NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(s_random.NextDouble());
				return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
			}
		}
	}

	public struct LayerMask
	{
		// The engine's built-in layers. The game's own layers live in the project settings, which
		// the first commit lacks, so each new name takes the next free user layer (8..31).
		static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};
		static int s_nextUserLayer = 8;

		int m_mask;

		public int value { get { return m_mask; } set { m_mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_layers)
			{
				int layer;
				if (s_layers.TryGetValue(layerName, out layer)) return layer;
				if (s_nextUserLayer > 31) return -1;
				s_layers[layerName] = s_nextUserLayer;
				return s_nextUserLayer++;
			}
		}

		public static string LayerToName(int layer)
		{
			lock (s_layers)
			{
				foreach (KeyValuePair<string, int> kv in s_layers) if (kv.Value == layer) return kv.Key;
			}
			return "";
		}
	}
}
