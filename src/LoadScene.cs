using System;
using UnityEngine;

public class LoadScene : MonoBehaviour {
	public string baseURL;
	public string bundleURL;
	public string bundleVersionURL;
	
	void Start() {
		Uri baseURI = new Uri(baseURL);
		WWWForm testForm = new WWWForm();
		testForm.AddField( "name", "Tester" );
		testForm.AddField( "msg", "Unity Rocks!" );
		WWW testWww = new WWW(new Uri(baseURI, "test").ToString(), testForm );
		// Nothing waits on this test post; the version request below starts in the same frame.
		StartCoroutine(Utils.HttpRequest(testWww, null, 5000));
		
		// Try to download AssetBundle and load level
		bundleURL = new Uri(baseURI, bundleURL).ToString();
		bundleVersionURL = new Uri(baseURI, bundleVersionURL).ToString();
		StartCoroutine(
			Utils.HttpRequest(
				bundleVersionURL, 
				
				// We want to freeze the mobile in case the server is dead
				// 5 seconds is more than enough I assume
				(bool success, WWW www) => {
					// On failure nothing more happens and the scene stays as it is.
					if(success) {
						// The version reply must be a bare integer; Convert.ToInt32 throws on
						// anything else.
						int version = Convert.ToInt32(www.text);
						StartCoroutine(
							Utils.DownloadAndCacheBundle(
								bundleURL, version,
	
								// What we gonna do with AssetBundle?
								// Now we load the bloody level!
								(AssetBundle bundle) => {
									StartCoroutine(Utils.LoadSceneAsync("Main"));
								})
						);
					}
				},
				5000
			)
		);
	}
}
