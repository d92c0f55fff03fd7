using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shared helpers: the no-argument callback type, wall-clock time and the http, bundle and scene
/// loading coroutines.
/// </summary>
public static class Utils {
	public delegate void CallBack();
	public delegate void HttpCallBack(bool success, WWW www);
	public delegate void BundleCallBack(AssetBundle bundle);

	public static long GetUnixTimeSeconds() {
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	//waits until the request is done or timed out, then reports whether it succeeded
	public static IEnumerator HttpRequest(WWW www, HttpCallBack callback, int timeoutMs) {
		DateTime timeout = DateTime.UtcNow.AddMilliseconds(timeoutMs);
		while(!www.isDone && DateTime.UtcNow < timeout) {
			yield return null;
		}
		bool success = www.isDone && string.IsNullOrEmpty(www.error);
		if(callback != null) callback(success, www);
	}

	public static IEnumerator HttpRequest(string url, HttpCallBack callback, int timeoutMs) {
		return HttpRequest(new WWW(url), callback, timeoutMs);
	}

	//downloads the bundle once per version and hands it on when it arrives
	public static IEnumerator DownloadAndCacheBundle(string url, int version, BundleCallBack callback) {
		WWW www = WWW.LoadFromCacheOrDownload(url, version);
		yield return www;
		if(string.IsNullOrEmpty(www.error) && callback != null) callback(www.assetBundle);
	}

	public static IEnumerator LoadSceneAsync(string name) {
		yield return Application.LoadLevelAsync(name);
	}
}
