// Plays the host's part, as Unity does for a game: a main camera, two levels, and frames played
// until each of the plug-in's jobs completes.
using System;
using System.Collections;
using BraviNia.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;

class Game : MonoBehaviour
{
}

static class Program
{
	/// <summary>
	/// Set by Done and cleared by Play before each job; Play's frame loop ends only once it is
	/// true.
	/// </summary>
	static bool done;

	static void Main()
	{
		Application.levels = new[] { "Title", "Stage" };
		var cameraGameObject = new GameObject ( "Main Camera" );
		var camera = cameraGameObject.AddComponent<Camera> ();
		camera.pixelWidth = 640;
		camera.pixelHeight = 480;
		// The stub's LoadLevel removes objects not marked kept, and PlayFrame drops coroutines
		// whose owner is gone, so keeping this object lets the Game coroutine survive level loads.
		UnityEngine.Object.DontDestroyOnLoad ( cameraGameObject );
		var game = cameraGameObject.AddComponent<Game> ();
		var red = new Color ( 1, 0, 0 );

		Play ( "FadeOut to red, 0.5 s", () => FadeSceneTransition.FadeOut ( 0.5f, red, Done ) );
		Play ( "FadeIn from red, 0.5 s, as a coroutine of the game", () => game.StartCoroutine ( Then ( FadeSceneTransition.FadeIn ( 0.5f, red ) ) ) );
		Play ( "FadeAndLoadLevel \"Stage\", blue, 1 s", () => FadeSceneTransition.FadeAndLoadLevel ( "Stage", 1f, new Color ( 0, 0, 1 ), Done ) );
		Play ( "FadeAndLoadLevel 0, green, 0.5 s", () => FadeSceneTransition.FadeAndLoadLevel ( 0, 0.5f, new Color ( 0, 1, 0 ), Done ) );
		Play ( "FadeAndLoadLevelManually, the game loads \"Stage\", white, 1 s",
			() => FadeSceneTransition.FadeAndLoadLevelManually ( 1f, Color.white, () => Application.LoadLevel ( "Stage" ), Done ) );
	}

	static void Done()
	{
		done = true;
	}

	/// <summary>
	/// FadeIn given as a coroutine takes no callback, so this wrapper passes each yielded value on
	/// unchanged and then calls Done when the fade ends.
	/// </summary>
	static IEnumerator Then( IEnumerator fade )
	{
		while( fade.MoveNext () ) {
			yield return fade.Current;
		}
		Done ();
	}

	static void Play( string job, Action start )
	{
		Console.WriteLine ( job );
		done = false;
		start ();
		while( !done ) {
			// The overlay is read after each 0.125 s frame, so a 0.5 s fade prints about four
			// lines.
			Application.PlayFrame ( 0.125f );
			// The fade overlay is assumed to be the first Image among live objects.
			var overlay = (Image)UnityEngine.Object.FindObjectOfType ( typeof( Image ) );
			Console.WriteLine ( "  level {0}  alpha {1:F3}  colour {2}  input blocked {3}", Application.loadedLevel, overlay.canvasRenderer.GetAlpha (),
				( (Texture2D)overlay.material.mainTexture ).GetPixel ( 0, 0 ), overlay.GetComponent<CanvasGroup> ().blocksRaycasts );
		}
	}
}
