// A stand-in for the Unity engine (UnityEngine and UnityEngine.UI), not the engine: only the
// members src/ calls, plus the host's frame call, level list, camera size and a few readers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None, HideInHierarchy }

	public enum RenderMode { ScreenSpaceOverlay }

	public class Object
	{
		internal static List<GameObject> live = new List<GameObject> ();

		public HideFlags hideFlags;
		bool destroyed;

		public static Object FindObjectOfType( Type type )
		{
			return live.SelectMany ( g => g.components ).FirstOrDefault ( type.IsInstanceOfType );
		}

		public static void DontDestroyOnLoad( Object target )
		{
			( ( target as Component )?.gameObject ?? (GameObject)target ).kept = true;
		}

		/// <summary>
		/// Destroy here only sets the flag and leaves a GameObject in the live list; Unity removes
		/// destroyed objects after the current frame's update.
		/// </summary>
		public static void Destroy( Object obj )
		{
			obj.destroyed = true;
		}

		/// <summary>As in the engine, a destroyed object compares equal to null.</summary>
		public static bool operator ==( Object a, Object b )
		{
			return a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals ( a, b );
		}

		public static bool operator !=( Object a, Object b )
		{
			return !( a == b );
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component> ();
		internal bool kept;

		/// <summary>
		/// The name is ignored in this stub, unlike in Unity.
		/// </summary>
		public GameObject( string name )
		{
			transform = AddComponent<Transform> ();
			live.Add ( this );
		}

		public Transform transform { get; }

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add ( component );
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T> ().FirstOrDefault ();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T> ();
		}
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine( IEnumerator routine )
		{
			// This stub returns void where Unity returns a Coroutine.
			if( routine.MoveNext () ) {
				Application.running.Add ( ( this, routine ) );
			}
		}
	}

	public class Transform : Component
	{
		List<Transform> children = new List<Transform> ();

		public Transform parent { get; private set; }

		public Vector3 localScale = new Vector3 ( 1, 1, 1 );

		/// <summary>
		/// worldPositionStays is ignored in this stub; Unity adjusts the local transform to keep
		/// the world position.
		/// </summary>
		public void SetParent( Transform newParent, bool worldPositionStays )
		{
			parent?.children.Remove ( this );
			parent = newParent;
			parent.children.Add ( this );
		}

		public void SetAsLastSibling()
		{
			parent.children.Remove ( this );
			parent.children.Add ( this );
		}
	}

	public class Camera : Component
	{
		/// <summary>
		/// This returns the first Camera found, where Unity returns the first enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main => (Camera)FindObjectOfType ( typeof( Camera ) );

		/// <summary>Set by the host to the size of the screen it draws to.</summary>
		public int pixelWidth, pixelHeight;
	}

	public class Canvas : Component
	{
		public RenderMode renderMode;
		public bool pixelPerfect;
		public int sortingOrder;
	}

	public class CanvasGroup : Component
	{
		public bool blocksRaycasts = true;
	}

	public class CanvasRenderer
	{
		float alpha = 1;

		public void SetAlpha( float alpha )
		{
			this.alpha = alpha;
		}

		public float GetAlpha()
		{
			return alpha;
		}
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D( int width, int height )
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public void SetPixel( int x, int y, Color color )
		{
			pixels[y * width + x] = color;
		}

		public Color GetPixel( int x, int y )
		{
			return pixels[y * width + x];
		}

		/// <summary>Uploads the pixels to the graphics card; there is none here.</summary>
		public void Apply()
		{
		}
	}

	public class Material
	{
		public Texture mainTexture;
	}

	public class Sprite : Object
	{
		/// <summary>
		/// The arguments are ignored, so this sprite refers to no texture, unlike Unity's.
		/// </summary>
		public static Sprite Create( Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit )
		{
			return new Sprite ();
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect( float x, float y, float width, float height )
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2( float x, float y )
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3( float x, float y, float z )
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color( float r, float g, float b, float a = 1 )
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black => new Color ( 0, 0, 0 );
		public static Color white => new Color ( 1, 1, 1 );

		public override string ToString()
		{
			return $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
		}
	}

	public static class Mathf
	{
		public static float InverseLerp( float a, float b, float value )
		{
			return a == b ? 0 : Math.Max ( 0, Math.Min ( 1, ( value - a ) / ( b - a ) ) );
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public class WaitForEndOfFrame
	{
	}

	public static class Application
	{
		internal static List<(MonoBehaviour owner, IEnumerator routine)> running = new List<(MonoBehaviour, IEnumerator)> ();

		/// <summary>The host's levels in build order.</summary>
		public static string[] levels = new string[0];

		public static int loadedLevel { get; private set; }

		/// <summary>The host plays one frame: every running coroutine resumes once.</summary>
		public static void PlayFrame( float deltaTime )
		{
			Time.deltaTime = deltaTime;
			foreach( var coroutine in running.ToList () ) {
				// Every yielded value, WaitForEndOfFrame included, simply resumes on the next
				// PlayFrame; Unity resumes end-of-frame waits later in the same frame.
				if( !Object.live.Contains ( coroutine.owner.gameObject ) || !coroutine.routine.MoveNext () ) {
					running.Remove ( coroutine );
				}
			}
		}

		public static void LoadLevel( string name )
		{
			LoadLevel ( Array.IndexOf ( levels, name ) );
		}

		public static void LoadLevel( int index )
		{
			loadedLevel = index;
			Object.live.RemoveAll ( g => !g.kept );
			foreach( var behaviour in Object.live.SelectMany ( g => g.components ).OfType<MonoBehaviour> ().ToList () ) {
				behaviour.GetType ().GetMethod ( "OnLevelWasLoaded", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic )
					?.Invoke ( behaviour, new object[] { index } );
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
		public Material material { get; } = new Material ();
		public CanvasRenderer canvasRenderer { get; } = new CanvasRenderer ();
	}

	public class CanvasScaler : Component
	{
		public enum ScaleMode { ConstantPixelSize }

		public ScaleMode uiScaleMode;
		public float scaleFactor = 1;
		public float referencePixelsPerUnit = 100;
	}

	public class GraphicRaycaster : Component
	{
		public enum BlockingObjects { None }

		public bool ignoreReversedGraphics = true;
		public BlockingObjects blockingObjects;
	}
}
