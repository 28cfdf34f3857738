// Stands in for iTween's iTweenPath: a named list of points that GetPath finds by name.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	static readonly List<iTweenPath> s_paths = new List<iTweenPath>();

	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	void Awake()
	{
		s_paths.Add(this);
	}

	void OnDestroy()
	{
		s_paths.Remove(this);
	}

	// The nodes of the path of that name (any casing), or null when there is none.
	public static Vector3[] GetPath(string requestedName)
	{
		foreach (iTweenPath path in s_paths)
			if (path != null && string.Equals(path.pathName, requestedName, StringComparison.OrdinalIgnoreCase))
				return path.nodes.ToArray();
		return null;
	}
}
