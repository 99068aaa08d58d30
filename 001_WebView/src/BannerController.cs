/*
 * Start wires two buttons, then scans the per-user LocalLow application data folder for sibling
 * app folders to decide whether a fuller app is installed. If none is found, the banner slides
 * into view when at least 28 days have passed since the stored date, and that date is updated.
 * Either way, the result is written to the profile and saved.
 */
using System;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/* This script handles and shows the subscription banner. */

public class BannerController : MonoBehaviour {

	[SerializeField] private GameObject bannerObj;

	[SerializeField] private Button buttonOk;
	[SerializeField] private Button buttonBanner;

	[SerializeField] private Transform positionBanner;

	private string basePath;
	private string[] directoryList;
	private bool foundFullApp;

	private void Start()
	{
		// ShowBanner and the upward tween are started together. When the upward sequence
		// completes, the banner is hidden.
		buttonOk.onClick.AddListener(() => {
			ShowBanner();
			Sequence mySequence = DOTween.Sequence();
			
			mySequence.Append(bannerObj.transform.DOMoveY(positionBanner.position.y + 90, 0.50f)).OnComplete(delegate {
				bannerObj.SetActive (false);
			});
		});

		buttonBanner.onClick.AddListener(() => {
			Application.OpenURL("https://www.tonebridge.example/wom/jpik_subscriptions");
		});

		basePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
		// Removing "\Roaming" from the roaming app data path and appending LocalLow gives that
		// sibling folder.
		basePath = basePath.Replace("\\Roaming", "") + "/LocalLow/Tonebridge/";
		directoryList = Directory.GetDirectories(basePath);
		for (int i = 0; i < directoryList.Length; i++)
		{
			if (File.Exists(Path.Combine(directoryList[i] + "/Internal/userdata")))
			{
				// A folder counts only if it holds Internal/userdata and its name contains neither
				// of the two excluded names.
				if (!directoryList[i].ToString().Contains("Hello Music") && !directoryList[i].ToString().Contains("Baby Composer"))
				{
					foundFullApp = true;
					break;
				}
			}
		}

		if (!foundFullApp)
		{
			DateTime dateLastTimeBannerShowed = DateTime.Parse(ProfileHandler.loadedProfileData.dateLastTimeBannerShowed);
			DateTime dateNow = System.DateTime.Now;
			if (dateNow > dateLastTimeBannerShowed)
			{
				// The whole-day cast truncates. A gap of 27.9 days becomes 27, so there is no
				// banner; 28.0 days shows it.
				if ((int)dateNow.Subtract(dateLastTimeBannerShowed).TotalDays >= 28)
				{
					ShowBanner();
					ProfileHandler.loadedProfileData.dateLastTimeBannerShowed = dateNow.ToString("yyyy/MM/dd");
				} 
			} 
			ProfileHandler.loadedProfileData.foundFullVersion = false;
			ProfileHandler.SaveDataToJson();	
		}
		else
		{
			bannerObj.SetActive(false);
			ProfileHandler.loadedProfileData.foundFullVersion = true;
			ProfileHandler.SaveDataToJson();
		}

		
	}

	public void ShowBanner()
	{
		bannerObj.SetActive(true);
		Sequence mySequence = DOTween.Sequence();
		
		mySequence.Append(bannerObj.transform.DOMoveY(positionBanner.position.y, 0.50f));
	}

}
