/*
 * Static entry points that find or create one hidden fade canvas and run fades on it, including
 * fade-out, load and fade-in sequences. In a sequence, half the duration goes to the fade out.
 * When that finishes, the fade-in settings are stored in a persistent FadeState before the level
 * loads or the caller's action runs. FadeState then starts the fade in after the next level load.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BraviNia.UnityPlugins
{
	public static class FadeSceneTransition
	{
		public static void FadeAndLoadLevel( string levelName, float duration, Color color, Action completion )
		{
			// With the default duration of 1, the fade out and the later fade in each take 0.5
			// seconds.
			GetFadeCanvas ().FadeOut ( duration / 2f, color, () => {
				SetFadeState ( duration / 2f, color, completion );
				Application.LoadLevel ( levelName );
			} );
		}

		public static void FadeAndLoadLevel( string levelName )
		{
			FadeAndLoadLevel ( levelName, 1f, Color.black, null );
		}

		public static void FadeAndLoadLevel( int levelIndex, float duration, Color color, Action completion )
		{
			GetFadeCanvas ().FadeOut ( duration / 2f, color, () => {
				SetFadeState ( duration / 2f, color, completion );
				Application.LoadLevel ( levelIndex );
			} );
		}

		public static void FadeAndLoadLevel( int levelIndex )
		{
			FadeAndLoadLevel ( levelIndex, 1f, Color.black, null );
		}

		public static void FadeAndLoadLevelManually( float duration, Color color, Action action, Action completion )
		{
			// A null action returns at once, with no fade.
			if( action == null ) {
				return;
			}
			GetFadeCanvas ().FadeOut ( duration / 2f, color, () => {
				// State is stored before action() so a level the action loads gets faded in; if
				// nothing loads, the fade in waits for some later load.
				SetFadeState ( duration / 2f, color, completion );
				action ();
			} );
		}

		public static void FadeAndLoadLevelManually( Action action )
		{
			FadeAndLoadLevelManually ( 1f, Color.black, action, null );
		}

		public static IEnumerator FadeIn( float duration, Color color )
		{
			return GetFadeCanvas().FadeIn ( duration, color );
		}

		public static void FadeIn( float duration, Color color, Action completion )
		{
			GetFadeCanvas().FadeIn ( duration, color, completion );
		}

		public static IEnumerator FadeOut( float duration, Color color )
		{
			return GetFadeCanvas().FadeOut ( duration, color );
		}

		public static void FadeOut( float duration, Color color, Action completion )
		{
			GetFadeCanvas().FadeOut ( duration, color, completion );
		}

		internal static FadeCanvas GetFadeCanvas()
		{
			// Reuses a FadeCanvas already in the scene. A created one is hidden from the hierarchy
			// but not kept across loads, so the new scene builds its own.
			var fadeCanvas = (FadeCanvas)UnityEngine.Object.FindObjectOfType ( typeof( FadeCanvas ) );

			if( fadeCanvas == null ) {
				var canvasGameObject = SetupCanvas ();
				canvasGameObject.hideFlags = HideFlags.HideInHierarchy;
				fadeCanvas = canvasGameObject.GetComponent<FadeCanvas> ();
			}

			return fadeCanvas;
		}

		internal static void SetFadeState( float duration, Color color, Action completion )
		{	
			// DontDestroyOnLoad keeps this single FadeState alive through the load so its
			// OnLevelWasLoaded can run.
			var fadeState = (FadeState)UnityEngine.Object.FindObjectOfType ( typeof( FadeState ) );

			if( fadeState == null ) {
				var stateGameObject = new GameObject ( "FadeSceneTransitionState" );
				fadeState = stateGameObject.AddComponent<FadeState> ();
				stateGameObject.hideFlags = HideFlags.HideInHierarchy;
				UnityEngine.Object.DontDestroyOnLoad ( stateGameObject );
			}

			fadeState.FadeDuration = duration;
			fadeState.FadeColor = color;
			// A second call before the load replaces the pending settings and callback.
			fadeState.FadeInCompletion = completion;
		}

		static GameObject SetupCanvas()
		{
			var canvasGameObject = new GameObject ( "FadeSceneTransitionCanvas" );
			var canvas = canvasGameObject.AddComponent<Canvas> ();
			canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			canvas.pixelPerfect = false;
			// Int16.MaxValue (32767) puts this canvas above canvases with a lower sorting order.
			canvas.sortingOrder = Int16.MaxValue;
			var scaler = canvasGameObject.AddComponent<CanvasScaler> ();
			// Constant pixel size at factor 1 keeps canvas units equal to screen pixels, matching
			// the overlay's camera-pixel scale.
			scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
			scaler.scaleFactor = 1.0f;
			scaler.referencePixelsPerUnit = 100;
			var raycaster = canvasGameObject.AddComponent<GraphicRaycaster> ();
			raycaster.ignoreReversedGraphics = true;
			raycaster.blockingObjects = GraphicRaycaster.BlockingObjects.None;
			canvasGameObject.AddComponent<FadeCanvas> ();
			return canvasGameObject;
		}
	}
}
