/*
 * Drive the plug-in's fades frame by frame through the stub engine and check the overlay that the
 * first Image found shows: its alpha, whether its CanvasGroup blocks input, and its texture's
 * first pixel. xUnit creates a fresh instance for each test, so the constructor runs before every
 * test. The stub engine's object list and level are static and shared, so the constructor first
 * reloads level 0 to clear what the last test left. It then adds a kept main camera only if no
 * earlier test has already made one.
 */
using BraviNia.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

class Game : MonoBehaviour
{
}

public class FadeSceneTransitionTests
{
	static readonly Color red = new Color ( 1, 0, 0 );
	bool completed;

	public FadeSceneTransitionTests()
	{
		Application.levels = new[] { "Title", "Stage" };
		// Reloading level 0 drops every object not marked kept, so a test starts without the
		// previous test's game objects.
		Application.LoadLevel ( 0 );
		if( Camera.main == null ) {
			var cameraGameObject = new GameObject ( "Main Camera" );
			cameraGameObject.AddComponent<Camera> ();
			UnityEngine.Object.DontDestroyOnLoad ( cameraGameObject );
		}
	}

	static Image Overlay => (Image)UnityEngine.Object.FindObjectOfType ( typeof( Image ) );

	static float Alpha => Overlay.canvasRenderer.GetAlpha ();

	static bool Blocked => Overlay.GetComponent<CanvasGroup> ().blocksRaycasts;

	static Color Pixel => ( (Texture2D)Overlay.material.mainTexture ).GetPixel ( 0, 0 );

	void Complete()
	{
		completed = true;
	}

	/// <summary>
	/// Each frame advances 0.25 s, so a 1 s fade is two frames from half alpha and four frames from
	/// full alpha, as the tests assert.
	/// </summary>
	static void Play( int frames )
	{
		for( int i = 0; i < frames; i++ ) {
			Application.PlayFrame ( 0.25f );
		}
	}

	[Fact]
	public void FadeOutCoversTheScreenAndBlocksInput()
	{
		FadeSceneTransition.FadeOut ( 1f, red, Complete );
		// Before any frame is played, the overlay is still fully transparent.
		Assert.Equal ( 0f, Alpha );
		Play ( 2 );
		Assert.Equal ( 0.5f, Alpha );
		Play ( 2 );
		Assert.Equal ( 1f, Alpha );
		Play ( 1 );
		Assert.True ( Blocked );
		Assert.Equal ( red, Pixel );
		// Alpha reaches 1 after four frames, but completion is only seen after the sixth.
		Assert.False ( completed );
		Play ( 1 );
		Assert.True ( completed );
		Assert.Equal ( 1f, Alpha );
		Assert.True ( Blocked );
	}

	[Fact]
	public void FadeInUncoversTheScreenAndReleasesInput()
	{
		// FadeIn without a callback is run as a coroutine of a Game object that is not kept, so
		// the next test's level reload removes it.
		new GameObject ( "game" ).AddComponent<Game> ().StartCoroutine ( FadeSceneTransition.FadeIn ( 1f, red ) );
		Assert.Equal ( 1f, Alpha );
		Assert.True ( Blocked );
		Play ( 2 );
		Assert.Equal ( 0.5f, Alpha );
		Play ( 3 );
		Assert.Equal ( 0f, Alpha );
		Assert.False ( Blocked );
	}

	[Fact]
	public void FadeAndLoadLevelByNameFadesInOnTheNewLevel()
	{
		FadeSceneTransition.FadeAndLoadLevel ( "Stage", 2f, red, Complete );
		// With a 2 s fade, alpha is 1 after five frames while level 0 is still loaded. Level 1
		// loads on the sixth frame, and the new level is fully uncovered after five more.
		Play ( 5 );
		Assert.Equal ( 1f, Alpha );
		Assert.Equal ( 0, Application.loadedLevel );
		Play ( 1 );
		Assert.Equal ( 1, Application.loadedLevel );
		Assert.Equal ( 1f, Alpha );
		Assert.Equal ( red, Pixel );
		Play ( 2 );
		Assert.Equal ( 0.5f, Alpha );
		Play ( 3 );
		Assert.Equal ( 0f, Alpha );
		Assert.False ( Blocked );
		Assert.False ( completed );
		Play ( 1 );
		Assert.True ( completed );
	}

	[Fact]
	public void FadeAndLoadLevelByIndexFadesInOnTheNewLevelOnce()
	{
		// With default arguments, level 1 loads on the fourth frame and the screen is clear three
		// frames later.
		FadeSceneTransition.FadeAndLoadLevel ( 1 );
		Play ( 3 );
		Assert.Equal ( 0, Application.loadedLevel );
		Play ( 1 );
		Assert.Equal ( 1, Application.loadedLevel );
		Assert.Equal ( 1f, Alpha );
		Play ( 3 );
		Assert.Equal ( 0f, Alpha );
		Assert.False ( Blocked );
		// A later load must find no fade canvas, so the fade-in runs only after the load the
		// plug-in made.
		Application.LoadLevel ( 0 );
		Assert.Null ( UnityEngine.Object.FindObjectOfType ( typeof( FadeCanvas ) ) );
	}

	[Fact]
	public void FadeAndLoadLevelManuallyRunsTheActionAfterTheFadeOut()
	{
		float alphaAtAction = -1;
		FadeSceneTransition.FadeAndLoadLevelManually ( () => {
			alphaAtAction = Alpha;
			Application.LoadLevel ( "Stage" );
		} );
		Play ( 3 );
		// The action has not run after three frames; on the fourth it sees alpha 1.
		Assert.Equal ( -1, alphaAtAction );
		Play ( 1 );
		Assert.Equal ( 1f, alphaAtAction );
		Assert.Equal ( 1, Application.loadedLevel );
		Play ( 1 );
		Assert.Equal ( 0.5f, Alpha );
	}

	[Fact]
	public void ADurationOfZeroOrLessJumpsToTheTarget()
	{
		// A duration of 0 or -1 reaches full or zero alpha within one frame.
		FadeSceneTransition.FadeOut ( 0f, red, Complete );
		Play ( 1 );
		Assert.Equal ( 1f, Alpha );
		FadeSceneTransition.FadeIn ( -1f, red, Complete );
		Play ( 1 );
		Assert.Equal ( 0f, Alpha );
	}

	[Fact]
	public void ASecondFadeReusesTheCanvasAndRebuildsTheTextureOnlyForAnotherColour()
	{
		FadeSceneTransition.FadeOut ( 0f, red, null );
		var overlay = Overlay;
		var texture = overlay.material.mainTexture;
		var sprite = overlay.sprite;
		FadeSceneTransition.FadeIn ( 0f, red, null );
		Assert.Same ( overlay, Overlay );
		Assert.Same ( texture, overlay.material.mainTexture );
		FadeSceneTransition.FadeOut ( 0f, Color.white, null );
		Assert.Same ( overlay, Overlay );
		Assert.NotSame ( texture, overlay.material.mainTexture );
		// The stub's == makes destroyed objects equal null, so this checks that the old texture
		// and sprite were passed to Destroy.
		Assert.True ( texture == null && sprite == null );
		Assert.Equal ( Color.white, Pixel );
	}

	[Fact]
	public void FadeAndLoadLevelManuallyWithANullActionDoesNothing()
	{
		FadeSceneTransition.FadeAndLoadLevelManually ( 1f, red, null, Complete );
		// With no action, no canvas is made, and none appears after a level load either.
		Assert.Null ( UnityEngine.Object.FindObjectOfType ( typeof( FadeCanvas ) ) );
		Application.LoadLevel ( 1 );
		Assert.Null ( UnityEngine.Object.FindObjectOfType ( typeof( FadeCanvas ) ) );
	}
}
