// Stand-in for UnityEngine.Object: the engine's null test, instance id, Destroy, DontDestroyOnLoad, FindObjectOfType, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal string m_name;
		internal bool m_destroyed;

		public string name
		{
			get
			{
				Component c = this as Component;
				return (object)c != null && (object)c.m_gameObject != null ? c.m_gameObject.m_name : m_name;
			}
			set
			{
				Component c = this as Component;
				if ((object)c != null && (object)c.m_gameObject != null) c.m_gameObject.m_name = value;
				else m_name = value;
			}
		}

		// An object is alive until its destruction takes effect; a component made with `new` instead
		// of AddComponent never lives, as in the engine.
		internal static bool Alive(Object o)
		{
			if (ReferenceEquals(o, null) || o.m_destroyed) return false;
			Component c = o as Component;
			return (object)c == null || (object)c.m_gameObject != null;
		}

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(b, null)) return !Alive(a);
			if (ReferenceEquals(a, null)) return !Alive(b);
			return false;
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return Alive(o);
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return RuntimeHelpers.GetHashCode(this);
		}

		public int GetInstanceID()
		{
			// Ids come from RuntimeHelpers.GetHashCode, which need not be unique, so two objects
			// can share an id here, unlike the engine, where each object gets its own instance id.
			return RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj)
		{
			EngineLoop.ScheduleDestroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			EngineLoop.ScheduleDestroy(obj, 0f);
		}

		public static void DestroyObject(Object obj, float t)
		{
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			EngineLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).m_gameObject;
			// The flag is set on any GameObject, root or child, with no check, unlike the engine,
			// which keeps only root objects through a load and warns for the others.
			if ((object)go != null) go.m_keepOnLoad = true;
		}

		// First live object of the type on an active GameObject (components, or the GameObject itself).
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in EngineLoop.s_objects.ToArray())
			{
				if (!Alive(go) || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) return go;
				foreach (Component c in go.m_components)
					if (Alive(c) && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, true, position, rotation);
		}
	}

	// Copies a GameObject tree with its components. Fields are copied the way the engine's serializer
	// does: for game scripts the public and [SerializeField] fields of serializable types (arrays and
	// lists get fresh copies, [Serializable] classes are copied deep), while fields of other types and
	// private state start from the script's own initial values. Stand-ins of engine and library
	// components (assemblies UnityEngine and ThirdParty) keep all their state in plain fields, so every
	// field of theirs is copied. References to objects inside the copied tree are turned to the copies.
	// Awake and OnEnable run on the copies once the whole tree is built.
	static class Cloner
	{
		static readonly HashSet<string> s_copyAll = new HashSet<string> { "UnityEngine", "ThirdParty" };
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (!Object.Alive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject source = (object)comp != null ? comp.m_gameObject : original as GameObject;
			if ((object)source == null)
			{
				// Objects that are neither a GameObject nor a Component get a memberwise copy, so
				// their arrays, lists and other reference fields stay shared with the original,
				// unlike the engine, which clones them through serialization into fresh copies.
				Object copy = original.ShallowCopy();
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject root = CopyTree(source, null, map, sources);
			root.m_name = source.m_name + "(Clone)";
			root.m_transform.m_localScale = source.m_transform.lossyScale;
			root.m_transform.m_localRotation = placed ? rotation : source.m_transform.rotation;
			root.m_transform.m_localPosition = placed ? position : source.m_transform.position;
			foreach (Component c in sources)
				CopyFields(c, map[c], c.GetType(), map, 0);
			if (root.activeInHierarchy) EngineLoop.ActivationChanged(root, true);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> sources)
		{
			GameObject go = new GameObject(src.m_name);
			map[src] = go;
			go.m_activeSelf = src.m_activeSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			Transform t = go.m_transform, st = src.m_transform;
			map[st] = t;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			if ((object)parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			foreach (Component c in src.m_components.ToArray())
			{
				if (c is Transform) continue;
				Component copy = EngineLoop.Attach(go, c.GetType());
				Behaviour b = c as Behaviour;
				if ((object)b != null) ((Behaviour)copy).m_enabled = b.m_enabled;
				map[c] = copy;
				sources.Add(c);
			}
			foreach (Transform child in st.m_children.ToArray())
				CopyTree(child.m_gameObject, t, map, sources);
			return go;
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
		{
			for (Type k = type; k != null && k != typeof(object) && k != typeof(Object) && k != typeof(Component)
				&& k != typeof(Behaviour) && k != typeof(MonoBehaviour); k = k.BaseType)
			{
				bool all = CopiesAll(k);
				foreach (FieldInfo f in k.GetFields(Fields))
				{
					if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!all && (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) || !Serialized(f.FieldType))) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
				}
			}
		}

		static bool CopiesAll(Type t)
		{
			return s_copyAll.Contains(t.Assembly.GetName().Name);
		}

		static bool Serialized(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			return IsSerializableClass(t);
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
				&& t.Assembly != typeof(object).Assembly;
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			// A null array, list or [Serializable] class field stays null in the copy here, unlike
			// the engine's serializer, which fills such a field with an empty array or list or a
			// new instance.
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Object || v is Delegate) return v;
			Array a = v as Array;
			if (a != null && a.Rank == 1)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return n;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CopyValue(e, map, depth));
				return n;
			}
			IDictionary d = v as IDictionary;
			if (d != null)
			{
				IDictionary n = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in d) n[CopyValue(e.Key, map, depth)] = CopyValue(e.Value, map, depth);
				return n;
			}
			// [Serializable] classes of the game, and the inner state objects of stand-in components.
			if ((IsSerializableClass(t) || CopiesAll(t)) && depth < 7)
			{
				object n = RuntimeHelpers.GetUninitializedObject(t);
				ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor != null && !CopiesAll(t)) ctor.Invoke(n, null);
				map[v] = n;
				CopyFields(v, n, t, map, depth + 1);
				return n;
			}
			return v;
		}
	}
}
