/*
 * Loads a local audio file through UnityWebRequest and waits for the request to finish. It returns
 * null when the file is missing or the request reports a network error.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public static class SoundImporter
{
	public static AudioClip LoadAudioClipFromFile(string path)
	{
		if (!UnifiedIO.File.Exists(path))
			return null;
		
		using (UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip("file:///" + path, AudioType.UNKNOWN))
		{
			request.SendWebRequest();
			while (!request.isDone) {}
			
			if (request.isNetworkError)
			{
				Debug.LogError(request.error);
				return null;
			}

			return DownloadHandlerAudioClip.GetContent(request);
		}
	}
}
