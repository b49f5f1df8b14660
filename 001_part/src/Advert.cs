/*
 * Shows a Unity Ads rewarded video on request and pauses the game while it plays. Show arms a
 * loading flag and caches the Image that Update fades as a dim background. Update polls readiness
 * and mirrors it onto activationObjects. Once the ad is ready it mutes audio, sets Time.timeScale
 * to 0 and shows the ad; if it is still not ready after 5 unscaled seconds, it gives up and opens
 * internetRequiredWindow. The static loading and showingAdvert flags expose this state to other
 * code.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System;
using System.Collections.Generic;

public class Advert : MonoBehaviour {
	Color backgroundColor = Color.black;

	public static bool showingAdvert = false;
	public static bool loading;
	bool ready;
	Image image;

	public GameObject internetRequiredWindow;
	public List<GameObject> activationObjects = new List<GameObject>();

	float loadingStartTime;
	Action callback;

	public static bool AdvertReady
	{
		get
		{
			return Advertisement.IsReady("rewardedVideo");
		}
	}

	public static void Init()
	{
		if (!Advertisement.isInitialized)
		{
			print("Advertisement.Initialize");
			Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
		}
	}

	void Start () {
	}

	public void Show(Action callback = null) {
		gameObject.SetActive(true);
		this.callback = callback;
		loading = true;
		image = GetComponent<Image>();
		EnableBackground(true);
		backgroundColor.a = 0;
		image.color = backgroundColor;
		loadingStartTime = Time.unscaledTime;
	}

	void EnableBackground(bool enable) {
		image.enabled = enable;
	}

	public void Update() {

		if(!ready) {
			// Latched: once true it stays true until the ad's result callback clears it.
			ready = AdvertReady;
        }

        foreach (var obj in activationObjects)
        {
            if(ready && !obj.activeSelf)
            {
                obj.SetActive(true);
            }
            else if(!ready && obj.activeSelf)
            {
                obj.SetActive(false);
            }
        }
		
		if (loading) {
			if (ready) {
				// Captured so the result callback can restore the volume the player had.
				float oldVolume = AudioListener.volume;
				AudioListener.volume = 0f;
				Time.timeScale = 0f;
				showingAdvert = true;
				internetRequiredWindow.SetActive(false);
				loading = false;
				Advertisement.Show("rewardedVideo", new ShowOptions
				{
					resultCallback = result =>
					{
						Debug.Log("Advert closed: '" + result.ToString() + "'");
						if (result.ToString() == "Failed")
						{
							//error
						}
						else if (result.ToString() == "Skipped")
						{
							//nothing happens
						}
						else if (result.ToString() == "Finished")
						{
							// Only a Finished result runs the reward callback; Failed and Skipped
							// just restore the game.
							if (callback != null)
							{
								callback();
							}
						}
						showingAdvert = false;
						AudioListener.volume = oldVolume;
						Time.timeScale = GameManager.timeScale;
						// Keeps the physics step at 0.02 s per unit of time scale, e.g. 0.01 s at
						// a scale of 0.5.
						Time.fixedDeltaTime = Time.timeScale * 0.02f;
						ready = false;
					}
				});
			}
			else if (Time.unscaledTime - loadingStartTime > 5.0f)
			{
				loading = false;
				internetRequiredWindow.SetActive(true);
			}
		}

		// Unscaled time is used because Time.timeScale is 0 while the ad plays; the dim fades in
		// at 1 per second up to 0.2 alpha and out at 2 per second, taking 0.1 s from 0.2.
		if (image.enabled)
		{
			if (!showingAdvert && !loading)
			{ 
				backgroundColor.a -= Time.unscaledDeltaTime * 2;
				if (backgroundColor.a < 0.0f)
				{
					EnableBackground(false);
				}
				else
				{ 
					image.color = backgroundColor;
				}
			}
			else
			{
				backgroundColor.a += Time.unscaledDeltaTime;
				if (backgroundColor.a > 0.2f)
				{
					backgroundColor.a = 0.2f;
				}
				image.color = backgroundColor;
			}
		}
	}
}
