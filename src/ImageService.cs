/*
 * Downloads images as textures in coroutines and caches them by URL, so a later request for a
 * cached URL reuses that texture without downloading again. LoadImageAsynch puts the image on a
 * UITexture and can show a loading object until it is done. GetImageFromUrl only fills the cache,
 * then raises the static OnImageGotForUrl event with the URL so listeners can read it from
 * TextureDict. Failed or bogus downloads fall back to the default icon loaded in Awake.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EvbeDor;
using UnityExtensions;


public class ImageService : CSingleton

{
    public static event GalnovoAction OnImageGotForUrl;
    public delegate void ADImageUtilEventHandler(string imagePath);
    public delegate void ADImageUtilErrorEventHandler(string error);

    private Texture m_defaultTexture;
    /// <summary>
    /// Icon loads store entries under the absolute URL, while GetImageFromUrl stores them under the
    /// URL as given, so one image can end up under two keys.
    /// </summary>
    private Dictionary<string, Texture2D> textureDict = new Dictionary<string, Texture2D>();

    public Texture DefaultIcon { get { return m_defaultTexture; } }
    public Dictionary<string, Texture2D> TextureDict { get { return textureDict; } }
    private static readonly string m_defaultScreenShotFileName = LocalPath.DataPath + "currentScreenshot.png";

    void Awake()
    {
	    m_defaultTexture = Service.Get<AssetService>().LoadFromResource("SocialBar", "friend_icon") as Texture;
	}

    public string GetDefaultScreenShotPath()
    {
        return m_defaultScreenShotFileName;
    }


    public void GetImageFromUrl(string url, GalnovoAction callback = null)
    {
        this.StartTask(DownLoadImageCoroutine(url, callback));
    }



    /// <summary>
    /// A null or empty iconUri skips loading and invokes the callback at once.
    /// </summary>
    public void LoadImageAsynch(string iconUri, string iconVersion, UITexture texture,
        GameObject loadingSprite = null, bool setPixelPerfect = false, GalnovoAction callback = null)
    {
        if (!string.IsNullOrEmpty(iconUri))
        {
            if (loadingSprite != null)
                loadingSprite.SetActive(true);

            this.StartTask(IconCoroutine(iconUri,iconVersion, texture, loadingSprite, setPixelPerfect, callback));
        }
        else
        {
            callback.InvokeEvent();
        }
    }


    public void LoadImageAsynch(string iconUri,  UITexture texture,GameObject loadingSprite = null,
        bool setPixelPerfect = false, GalnovoAction callback = null)
    {
        LoadImageAsynch(iconUri, "NONE", texture, loadingSprite, setPixelPerfect, callback);
    }

    IEnumerator IconCoroutine(string url,string iconVersion, UITexture texture, GameObject loadingSprite,bool setPixelPerfect, GalnovoAction callback)
    {
        // A URL starting with "/" drops that slash and is appended to the live server base, so
        // "/img/a.png" becomes base + "img/a.png"; any other URL is used unchanged.
        D.Log("Loading New Image.....");
        // Start a download of the given URL - EvbeDorDomain.UrlGalnovoLiveServer
        string absoluteUrl = url.IndexOf("/") == 0 ? EvbeDorDomain.UrlGalnovoLiveServer + url.Substring(1, url.Length - 1) : url;
        // On a cache hit the stored texture is applied and the loading object hidden right away,
        // with no download.
        if (textureDict.Count != 0 && textureDict.ContainsKey(absoluteUrl))
        {
            texture.SetTexture(textureDict[absoluteUrl], setPixelPerfect);
            if (loadingSprite != null)
                loadingSprite.SetActive(false);
            callback.InvokeEvent();
            yield break;
        }
        WWW www = new WWW(absoluteUrl);
        yield return www;

        // If the download yields no texture, the target is left as it was but the callback still
        // runs. A bogus texture shows the default icon, not pixel-perfect, and is not cached.
        if (www.texture != null)
        {
            if (www.texture.isBogus())
            {
                texture.SetTexture(DefaultIcon, false);
                if (loadingSprite != null)
                    loadingSprite.SetActive(false);
                callback.InvokeEvent();
                yield break;
            }
            // Checked again because another request for the same URL may have cached it during the
            // download, and Add would throw on a duplicate key.
            if (textureDict.Count != 0 && textureDict.ContainsKey(absoluteUrl))
            {
                texture.SetTexture(textureDict[absoluteUrl], setPixelPerfect);
                if (loadingSprite != null)
                    loadingSprite.SetActive(false);
            }
            else
            {
                textureDict.Add(absoluteUrl, www.texture);
                texture.SetTexture(www.texture, setPixelPerfect);
                if (loadingSprite != null)
                    loadingSprite.SetActive(false);
            }
        }
            callback.InvokeEvent();
    }

    private IEnumerator IconCoroutine(string url, UITexture texture, GameObject loadingSprite, bool setPixelPerfect, GalnovoAction callback)
    {
        yield return this.StartTask(IconCoroutine(url, string.Empty, texture, loadingSprite, setPixelPerfect, callback));
        
    }


    /// <summary>
    /// An empty URL or a failed download caches the default icon under that URL, so listeners of
    /// the event still find an entry.
    /// </summary>
    IEnumerator DownLoadImageCoroutine(string url, GalnovoAction callback)
    {
        D.Log("Loading New Image.....");
        if (textureDict.Count != 0 && textureDict.ContainsKey(url))
        {
            OnImageGotForUrl.InvokeEvent(url);
			callback.InvokeEvent();
            yield break;
        }
        Texture2D tex = DefaultIcon as Texture2D;
        if (!string.IsNullOrEmpty(url))
        {
            // Start a download of the given URL
            WWW www = new WWW(url);

            // Wait for download to complete
            yield return www;
            if (www.texture != null && !www.texture.isBogus())
            {
                tex = www.texture;
            }
        }
		

        // Rechecked after the wait, since a concurrent request may have added the key; an existing
        // entry is overwritten.
        if (textureDict.Count != 0 && textureDict.ContainsKey(url))
        {
            textureDict[url] = tex;
        }
        else
        {
            textureDict.Add(url, tex);
        }
        
        // The event fires before the per-call callback.
        OnImageGotForUrl.InvokeEvent(url);
        callback.InvokeEvent();
    }
}
