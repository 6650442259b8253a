// Stand-in for the rest of the engine (UnityEngine) that the project calls: logging, resources,
// settings, input, meshes, camera, animator, attributes. GUI, Gizmos and Physics draw and hit
// nothing: the renderer and physics are not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() { return Environment.StackTrace; }
	}

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>Reads Resources/name.json or Resources/name.txt beside the program.</summary>
		public static Object Load(string path)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			string file = new[] { ".json", ".txt" }.Select(e => Path.Combine(folder, path + e)).FirstOrDefault(File.Exists);
			return file == null ? null : new TextAsset() { name = path, text = File.ReadAllText(file) };
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in this in-memory dictionary and are lost when the process ends.
		/// Unity's PlayerPrefs writes them to persistent storage.
		/// </summary>
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

		public static void SetInt(string key, int value) { ints[key] = value; }
		public static int GetInt(string key, int defaultValue) { int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	/// <summary>The touches are what a host or test sets.</summary>
	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static float dpi = 0f;
	}

	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];

		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
		public int vertexCount { get { return _vertices.Length; } }
		/// <summary>
		/// Does nothing here. Unity recomputes the mesh's bounding box from its vertices.
		/// </summary>
		public void RecalculateBounds() { }
	}

	public sealed class MeshFilter : Component
	{
		Mesh instance;

		public Mesh sharedMesh { get; set; }

		/// <summary>The first read copies the shared mesh; the copy is this filter's own from then on.</summary>
		public Mesh mesh
		{
			get
			{
				if (instance == null || !ReferenceEquals(sharedMesh, instance))
				{
					instance = new Mesh() { name = sharedMesh.name + " (Instance)", vertices = sharedMesh.vertices, normals = sharedMesh.normals };
					sharedMesh = instance;
				}
				return instance;
			}
		}
	}

	public sealed class SkinnedMeshRenderer : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public sealed class Camera : Component
	{
		/// <summary>
		/// Returns the first Camera on any active object, whatever its tag or enabled state.
		/// Unity's Camera.main returns the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
	}

	public sealed class Animator : Component
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
	}

	public static class Physics
	{
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public static class GUI
	{
		public static Color color;
	}

	public static class GUILayout
	{
		public static void Label(string text) { }
		public static void Space(float pixels) { }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class MultilineAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
