/*
 * Carries pending fade-in settings across a level load and starts the fade in once the new level
 * has loaded.
 */
using System;
using UnityEngine;

namespace BraviNia.UnityPlugins
{
	internal class FadeState : MonoBehaviour
	{
		public float FadeDuration;
		public Color FadeColor = Color.black;
		public Action FadeInCompletion;

		void OnLevelWasLoaded( int level )
		{
			if( FadeDuration > 0 ) {
				var canvas = FadeSceneTransition.GetFadeCanvas ();
				canvas.FadeIn ( FadeDuration, FadeColor, FadeInCompletion );
				// Cleared so later loads without new settings do not fade again.
				FadeDuration = 0;
				FadeColor = Color.black;
				FadeInCompletion = null;
			}
		}
	}
}
