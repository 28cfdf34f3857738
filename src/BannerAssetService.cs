// Shows the banner pictures of gacha and inbox mail, read from the banner folder on the device.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityExtensions;
using EvbeDor;

/// <summary>
/// A banner is LocalPath.BannerPath/category/fileName (a PNG or JPEG). Once read it is kept by
/// category and banner name, so showing it again costs nothing. A missing or unreadable file
/// leaves the texture as it was.
/// </summary>
public class BannerAssetService : CSingleton
{
	private Dictionary<string, Texture2D> m_banners = new Dictionary<string, Texture2D>();

	public void SetBannerTexture(UITexture texture, string bannerName, string category, string fileName)
	{
		Texture2D banner;
		if (m_banners.TryGetValue(category + "/" + bannerName, out banner) && banner != null)
		{
			texture.SetTexture(banner);
			return;
		}
		StartCoroutine(LoadBanner(texture, category + "/" + bannerName, LocalPath.BannerPath + category + "/" + fileName));
	}

	private IEnumerator LoadBanner(UITexture texture, string key, string path)
	{
		if (!File.Exists(path))
		{
			D.Warn("Banner not found: " + path);
			yield break;
		}
		WWW www = new WWW("file://" + path);
		yield return www;
		Texture2D banner = www.texture;
		if (!string.IsNullOrEmpty(www.error) || banner.isBogus())
		{
			D.Warn("Banner is not a picture: " + path);
			yield break;
		}
		m_banners[key] = banner;
		if (texture != null)
		{
			texture.SetTexture(banner);
		}
	}
}
