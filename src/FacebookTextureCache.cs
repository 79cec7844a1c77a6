using System;
using UnityEngine;
using Facebook.Unity;

internal class FacebookTextureCache : Singleton<FacebookTextureCache> {
	
	/// <summary>
	///  Retrieve the specified texture, possibly from cache.
	/// </summary>
	/// <param name="getCached">unless true, cached texture will not be used</param>
	/// <param name="fbId">Facebook Id for the texture</param>
	/// <param name="callback">called to return the texture</param>
	public void GetPicture(bool getCached, string fbId, textureCallback callback) {
			if (getCached) {
					GetCachedPicture(fbId, callback);
			} else {
					GetFreshPicture(fbId, callback);
			}
	}

	/// <summary>
	///  Force reload of texture from facebook
	/// </summary>
	/// <param name="fbId">Facebook Id of texture to invalidate</param>
	public void InvalidateCache(string fbId) {
			// Removing the main key is enough to force a refetch: Load returns null when that key
			// is absent.
			Texture2DLoadSave.Delete(fbId);
	}

	/// <summary>
	///  Fetch a fresh copy of the texture from Facebook
	/// </summary>
	/// <param name="fbId">Facebook Id for image</param>
	/// <param name="callback">called to return the texture</param>
	private void GetFreshPicture(string fbId, textureCallback callback) {
			// Requests a 150x150 picture. The texture passed to the callback may be null if the
			// request fails.
			string graphPath = string.Format("/{0}/picture?width=150&height=150", fbId); 
			FB.API(graphPath, HttpMethod.GET, delegate (IGraphResult pictureResult) {
					Texture2D texture = pictureResult.Texture;
					if (callback != null) {
							callback(texture);
					}
			});
	}

	/// <summary>
	/// Fetch a texture from Facebook, using cached value
	/// </summary>
	/// <param name="fbId">Facebook Id for texture</param>
	/// <param name="callback">Called to return the texture</param>
	private void GetCachedPicture(string fbId, textureCallback callback) {
			DateTime timestamp;
			Texture2D texture = Texture2DLoadSave.Load(fbId, out timestamp);
			if (texture != null) {
					// Cached entries are served for up to 7 days. Older or missing entries are
					// refetched from Facebook.
					if (DateTime.Now - timestamp < TimeSpan.FromDays(7)) {
							if (callback != null) {
									callback(texture);
							}
							return;
					}
			}
			
			GetFreshPicture(fbId, delegate (Texture2D newTexture) {
					// Only non-null results are stored, so a failed fetch leaves any stale entry
					// in place.
					if (newTexture != null)
							Texture2DLoadSave.Save(newTexture, fbId);
					
					if (callback != null)
							callback(newTexture);
			});
	}

	/// <summary>
	///  Delegate used to return a texture.
	/// </summary>
	/// <param name="texture">Texture, may be null</param>
	public delegate void textureCallback(Texture2D texture);
}
