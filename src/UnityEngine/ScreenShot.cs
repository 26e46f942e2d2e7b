namespace UnityEngine
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;

	public class ScreenShot : MonoSingleton<ScreenShot>
	{
		// Save Screen Texture to Png file
		public void TakeShot(string sz_path, bool bLandscape, Action<Texture2D> onComplete)
		{
			// An empty or null path reports null to the callback at once, and no capture is
			// started.
			if (sz_path == null || sz_path == "")
			{
				if (onComplete != null)
				{
					onComplete(null);
				}
				return;
			}

			if (File.Exists(sz_path))
			{
				File.Delete(sz_path);
			}

			StartCoroutine(TakeShotAsync(sz_path, bLandscape, onComplete));
		}

		public void TakeShotWithTransform(string sz_path, Transform trans, Action<Texture2D> onComplete)
		{
		}

		private IEnumerator TakeShotAsync(string sz_path, bool bLandscape, Action<Texture2D> onComplete)
		{
			// Reading the screen must wait until the frame has finished rendering, so the capture
			// happens in a coroutine after this yield.
			yield return new WaitForEndOfFrame();

			var texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			// Read screen contents into the texture
			texture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0, true);
			texture.Apply();

			if (!bLandscape)
			{
				//reverse render
				Texture2D tempText = new Texture2D(Screen.height, Screen.width, TextureFormat.RGB24, false);

				for ( int i = 0; i < texture.height; ++i )
				{
					for ( int j = 0; j < texture.width; ++j )
					{
						// Rotates the image a quarter turn into a texture with swapped sides:
						// source pixel (j, i) of a width-W image lands at (i, W-1-j), e.g. with
						// W=4, (0,0) goes to (0,3).
						tempText.SetPixel(i, tempText.height - j - 1, texture.GetPixel(j, i));
					}
				}

				tempText.Apply();
				File.WriteAllBytes(sz_path, tempText.EncodeToPNG());
				DestroyImmediate(tempText);
			}
			else
			{
				File.WriteAllBytes(sz_path, texture.EncodeToPNG());
			}

			if (onComplete != null)
			{
				// The callback gets the unrotated capture even when the rotated copy was saved,
				// and that texture is not destroyed here.
				onComplete(texture);
			}
		}
	}
}
