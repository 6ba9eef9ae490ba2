/*
 * Draws one full-screen color overlay on this object's Canvas and animates its alpha in
 * coroutines. A coroutine is either returned for the caller to run or started here with a
 * completion callback. The overlay is built on the first fade and reused after that. Its color is
 * kept in a one-pixel texture, which is rebuilt only when a fade asks for a different color.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BraviNia.UnityPlugins
{
	public class FadeCanvas : MonoBehaviour
	{
		Image overlayImage;

		public IEnumerator FadeIn( float duration, Color color )
		{
			return Fade ( duration, color, false, null );
		}

		public IEnumerator FadeOut( float duration, Color color )
		{
			return Fade ( duration, color, true, null );
		}

		public void FadeIn( float duration, Color color, Action completion )
		{
			StartCoroutine ( Fade ( duration, color, false, completion ) );
		}

		public void FadeOut( float duration, Color color, Action completion )
		{
			StartCoroutine ( Fade ( duration, color, true, completion ) );
		}

		/// <summary>
		/// With fadeOut set to true, it fades out (alpha 0 to 1); set to false, it fades in (alpha 1
		/// to 0). The completion callback runs one frame after the final alpha is applied.
		/// </summary>
		IEnumerator Fade( float duration, Color color, bool fadeOut, Action completion )
		{
			float t = 0f;

			int from = fadeOut ? 0 : 1;
			int to = fadeOut ? 1 : 0;

			if( overlayImage == null ) {
				SetupOverlay ( color );
			} else {
				// The color is read back from the texture pixel, not from Image.color, which
				// SetupOverlay fixes at white.
				Color currColor = ((Texture2D)overlayImage.material.mainTexture).GetPixel ( 0, 0 );
				if( !currColor.Equals ( color ) ) {
					Destroy ( overlayImage.sprite );
					Destroy ( overlayImage.material.mainTexture );
					var bgTex = new Texture2D ( 1, 1 );
					bgTex.SetPixel ( 0, 0, color );
					bgTex.Apply ();
					var rect = new Rect ( 0, 0, bgTex.width, bgTex.height );
					var sprite = Sprite.Create ( bgTex, rect, new Vector2 ( 0.5f, 0.5f ), 1f );
					overlayImage.material.mainTexture = bgTex;
					overlayImage.sprite = sprite;
				}
			}

			// Starting at the opposite fade's end alpha means a fade in always begins fully
			// covered, even on a freshly built overlay.
			overlayImage.canvasRenderer.SetAlpha ( from );
			// Input under the overlay is blocked for the whole fade.
			overlayImage.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;

			yield return new WaitForEndOfFrame ();

			while( t < duration ) {
				t += Time.deltaTime;
				// InverseLerp maps progress p = t/duration to alpha, clamped to 0..1. With
				// duration 2 and t 0.5, p is 0.25: a fade out (0 to 1) gives alpha 0.25 and a fade
				// in (1 to 0) gives 0.75.
				overlayImage.canvasRenderer.SetAlpha ( Mathf.InverseLerp ( from, to, t / duration ) );
				yield return new WaitForEndOfFrame ();
			}

			// A zero or negative duration skips the loop, so the end alpha is set here.
			overlayImage.canvasRenderer.SetAlpha ( to );
			// Input stays blocked while a fade out leaves the screen covered, and is released
			// after a fade in.
			overlayImage.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = fadeOut;

			yield return new WaitForEndOfFrame ();

			if( completion != null ) {
				completion ();
			}
		}

		void SetupOverlay( Color color )
		{
			var overlayTex = new Texture2D ( 1, 1 );
			overlayTex.SetPixel ( 0, 0, color );
			overlayTex.Apply ();

			var overlayGameObject = new GameObject ( "overlay" );
			var overlayRect = new Rect ( 0, 0, overlayTex.width, overlayTex.height );
			var overlaySprite = Sprite.Create ( overlayTex, overlayRect, new Vector2 ( 0.5f, 0.5f ), 1f );
			overlayImage = overlayGameObject.AddComponent<Image> ();
			overlayImage.material.mainTexture = overlayTex;
			overlayImage.sprite = overlaySprite;
			overlayImage.color = Color.white;
			overlayImage.canvasRenderer.SetAlpha ( 0f );
			var camera = Camera.main;
			int screenWidth = camera.pixelWidth;
			int screenHeight = camera.pixelHeight;
			// Scaled by the main camera's pixel size to stretch over the screen, so Camera.main
			// must exist when the first fade starts.
			overlayGameObject.transform.localScale = new Vector3 ( screenWidth, screenHeight, 1 );
			// Needs a Canvas on this same object, which SetupCanvas adds; as the last sibling it
			// draws above the other children.
			overlayGameObject.transform.SetParent ( GetComponent<Canvas> ().transform, false );
			overlayGameObject.transform.SetAsLastSibling ();
			var group = overlayGameObject.AddComponent<CanvasGroup> ();
			group.blocksRaycasts = false;
		}
	}
}
