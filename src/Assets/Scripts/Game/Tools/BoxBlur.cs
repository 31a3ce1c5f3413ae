/*
 * Blurs the rendered image: it downsamples by DownRes, then blits through BlurMaterial Iterations
 * times, swapping between temporary render textures.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class BoxBlur : MonoBehaviour {

	public Material BlurMaterial;

	[Range(0.0f, 10.0f)]
	public int Iterations;

	[Range(0.0f,4.0f)]
	public int DownRes = 0;

	void OnRenderImage (RenderTexture src, RenderTexture dst) {
		// Shifting right halves the size DownRes times, for example 1920 >> 2 = 480.
		var rtW = src.width >> DownRes;
		var rtH = src.height >> DownRes;
		
		var temporaryTexture = RenderTexture.GetTemporary(rtW, rtH);
		Graphics.Blit(src, temporaryTexture);
		
		for (int i= 0; i < Iterations; i++) {
			var newTempTexture = RenderTexture.GetTemporary(rtW, rtH);
			Graphics.Blit(temporaryTexture, newTempTexture, BlurMaterial);
			// The previous texture is released only after it has been read, so each pass holds at
			// most two temporaries.
			RenderTexture.ReleaseTemporary(temporaryTexture);
			temporaryTexture = newTempTexture;
		}
		
		Graphics.Blit(temporaryTexture, dst);
		RenderTexture.ReleaseTemporary(temporaryTexture);
	}
}
