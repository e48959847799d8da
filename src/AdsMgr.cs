/*
 * Keeps a local cache of banner images described by a mapping of entries that carry an image_url
 * and an optional redirect_url, and hands them out one by one as sprites. Init is a coroutine that
 * must finish before NextAd or CurrentAdLink return anything. It fills two maps keyed by file
 * name. If the stored ads.json matches the new mapping and every image exists, it reuses the
 * cache. Otherwise it downloads missing images one at a time, deletes stale .jpg files, writes the
 * new images and saves the mapping as ads.json. NextAd moves a shared index that CurrentAdLink
 * then reads.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Ionic.Zlib;
using UnityEngine.UI;
using LitJson;


public class AdsMgr {
	
	/// <summary>
	/// Set only at the end of Init; until then the public methods log a warning and return null.
	/// </summary>
	static bool isReady = false;
	/// <summary>
	/// Index into filenames of the entry NextAd last moved to; at -1, CurrentAdLink returns null.
	/// </summary>
	static int current = -1;
	const string DIR = "_AdsMgr_";
	static List<string> filenames;				// This is just a copy of the keys of imageUrlMap
	/// <summary>
	/// Finished download requests, held until ProcessImages writes them to disk.
	/// </summary>
	static List<WWW> dlQueue;
	static Dictionary<string, object> mapping;
	/// <summary>
	/// Both maps are keyed by the bare file name of the image URL.
	/// </summary>
	static Dictionary<string, string> imageUrlMap;
	static Dictionary<string, string> imageRedirectMap;

	public static IEnumerator Init(IDictionary mapping, Action callback) {
		Directory.CreateDirectory(GetDirPath());
		imageUrlMap = new Dictionary<string, string>();
		imageRedirectMap = new Dictionary<string, string>();
		// Holds full paths, matched below against GetFilePath results; files left over are only
		// logged here, not deleted.
		HashSet<string> unreferencedFiles = new HashSet<string>(Directory.GetFiles(GetDirPath()));	// Scans the current contents of the dir
		
		foreach( string key in mapping.Keys) {
			if( mapping[key] is IList ) {
				foreach( Dictionary<string, object> pair in (IList) mapping[key]) {
					unreferencedFiles.Remove( GetFilePath((string) pair["image_url"]) );
					AddImage(pair);
				}
			} else if (mapping[key] is Dictionary<string, object>) {
				Dictionary<string, object> pair = (Dictionary<string, object>) mapping[key];
				unreferencedFiles.Remove( GetFilePath((string) pair["image_url"]) );
				AddImage(pair);
			} else
				Debug.LogWarning("unexpected type: "+mapping[key].GetType());
		}
		
		foreach (string file in unreferencedFiles)
			Debug.Log("file: "+file+" exists but is no longer referenced in the JSON.");

		filenames = new List<string>(imageUrlMap.Keys);

		HashSet<string> newFiles = new HashSet<string>();
		
		DirectoryInfo dirInfo = new DirectoryInfo( GetDirPath() );
		// Removes every .json file in the cache directory except ads.json.
		foreach (FileInfo fileInfo in dirInfo.GetFiles("*.json"))
			if (!fileInfo.Name.Equals("ads.json"))
				fileInfo.Delete();
		
		FileInfo[] files = dirInfo.GetFiles( "ads.json" );
		
		if (files.Length > 0) {
			AdsMgr.mapping = (Dictionary<string, object>) Altitude.Game.Json.Deserialize(File.ReadAllText(files[0].FullName));
			// When ads.json exists, the passed mapping matches the stored one and every image is on
			// disk, no download or cleanup runs; the callback still fires and isReady is set.
			if ( MappingsAreEqual(mapping, AdsMgr.mapping ) && filenames.TrueForAll(f => File.Exists(GetFilePath(f))) ) {
				isReady = true;
				Debug.Log ("AdsMgr loaded properly... yay!");
				callback();
				yield break;
			}
		}
		AdsMgr.mapping = (Dictionary<string, object>) mapping;
		
		// Collects the full path of every image the new mapping references; the .jpg cleanup below
		// keeps only these.
		foreach( string key in AdsMgr.mapping.Keys) {
			if( AdsMgr.mapping[key] is IList ) {
				foreach( Dictionary<string, object> pair in (IList) AdsMgr.mapping[key])
					newFiles.Add( GetFilePath((string) pair["image_url"]) );
			} else if (AdsMgr.mapping[key] is Dictionary<string, object>) {
				Dictionary<string, object> pair = (Dictionary<string, object>) AdsMgr.mapping[key];
				newFiles.Add( GetFilePath((string) pair["image_url"]) );
			} else
				Debug.LogWarning("unexpected type: "+AdsMgr.mapping[key].GetType());
		}
		
		dlQueue = new List<WWW> ();
		foreach (string key in AdsMgr.mapping.Keys) {
			
			// This key holds a plain URL string rather than an entry dictionary.
			if( key.Equals("mobileBanner_Link") ) {
				string imageUrl = (string) (mapping[key]);
				
				string pathToImageFile = GetFilePath(imageUrl);
				// An image already on disk is not downloaded again, even when the mapping changed.
				if (System.IO.File.Exists(pathToImageFile))
				{
					continue;
				}

				WWW req = new WWW (imageUrl);
				// Yielding the request suspends the coroutine until this download ends, so
				// downloads run one after another.
				yield return req;
				Debug.Log (imageUrl + " downloaded.");
				dlQueue.Add (req);
			} else if ( mapping[key] is IList ) {
				foreach( Dictionary<string, object> pair in (IList) AdsMgr.mapping[key]) {
					string imageUrl = (string) (pair["image_url"]);
					
					string pathToImageFile = GetFilePath(imageUrl);
					if (System.IO.File.Exists(pathToImageFile))
						continue;
					WWW req = new WWW (imageUrl);
					yield return req;
					Debug.Log (imageUrl + " downloaded.");
					dlQueue.Add (req);
				}
			} else if (mapping[key] is Dictionary<string, object>) {
				Dictionary<string, object> pair = (Dictionary<string, object>) mapping[key];
				string imageUrl = (string) (pair["image_url"]);
				
				string pathToImageFile = GetFilePath(imageUrl);
				if (System.IO.File.Exists(pathToImageFile))
				{
					continue;
				}
				
				WWW req = new WWW (imageUrl);
				yield return req;
				Debug.Log (imageUrl + " downloaded.");
				dlQueue.Add (req);
			} else
				Debug.LogWarning("unexpected type: "+AdsMgr.mapping[key].GetType());
		}
		
		// Runs before ProcessImages, so new downloads are not on disk yet; any .jpg whose full
		// path is not in newFiles is deleted.
		foreach (FileInfo fileInfo in dirInfo.GetFiles("*.jpg"))
			if(!newFiles.Contains(fileInfo.FullName)) {
				Debug.Log ("removing "+fileInfo.FullName);
				fileInfo.Delete();
			}
			
		ProcessImages ();

		// Saved after the images, so the cached mapping is written only once processing has run.
		using (BinaryWriter writer = new BinaryWriter(File.Open(GetFilePath ("ads.json"), FileMode.Create)))
		{
			// Write(byte[]) adds no length prefix, so the file holds plain UTF-8 JSON.
			writer.Write (Encoding.UTF8.GetBytes(JsonMapper.ToJson(mapping)));
			writer.Close();
		}
		
		isReady = true;
		callback ();
	}
	
	public static string CurrentAdLink() {
		if (!isReady) {
			Debug.LogWarning("AdsMgr not ready.");
			return null;
		}
		
		// With current at 1, this returns the redirect of filenames[1], which is null if that
		// entry had no redirect_url.
		if (filenames.Count > 0 && current >= 0 && current < filenames.Count)
			return imageRedirectMap[ filenames[current] ];
		
		return null;
	}
	
	static bool MappingsAreEqual (IDictionary dict1, IDictionary dict2)
	{
		if (dict1.Count != dict2.Count)
			return false;
		
		// Keys are taken from dict1 only; with equal counts, a differing key set shows up as a
		// lookup in dict2. Non-dictionary values compare by ToString, so 1 and "1" count as equal;
		// null equals only null.
		foreach (object key in dict1.Keys) {
			object val1 = dict1 [key];
			object val2 = dict2 [key];
			
			// A dictionary value is compared recursively; a dictionary against a non-dictionary is
			// unequal.
			if (!(val1 is IDictionary)) {
				if (val2 is IDictionary)
					return false;
				if (!string.Equals(val1?.ToString(), val2?.ToString()) )
					return false;
			} else {
				if (!(val2 is IDictionary))
					return false;
				if (!MappingsAreEqual( (IDictionary) val1, (IDictionary) val2) )
					return false;
			}
		}
		return true;
	}
	
	static Texture2D LoadTexture( string filePath ) {
		if( File.Exists( filePath ) ) {
			byte[] bytes = File.ReadAllBytes( filePath );
			// The 2x2 size is only a starting size; LoadImage resizes the texture to the decoded
			// image, and undecodable bytes give null.
			Texture2D texture = new Texture2D( 2, 2, TextureFormat.ARGB32, false );
			if (texture.LoadImage (bytes))
				return texture;
		}
		return null;
	}

	public static Sprite NextAd (Image i) {
		if (!isReady) {
			Debug.LogWarning("AdsMgr not ready.");
			return null;
		}

		if (filenames.Count == 0)
			return null;

		// Wraps around: with 3 files and current at -1 this gives 0, then 1, 2, 0. The index moves
		// even when the file is missing and null is returned.
		current++;
		current %= filenames.Count;
		
		string filePath = GetFilePath( filenames[current] );
		if (!File.Exists (filePath))
			return null;

		Sprite sprite = null;
		Texture2D texture = LoadTexture( filePath );
		if (texture != null) {
			Debug.Log ("tex width = " + texture.width + " height = " + texture.height );
			sprite = Sprite.Create( texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f) );
		}

		return sprite;
	}
	



	static void ProcessImage (WWW req)
	{
		// A failed request leaves its image missing, so the file check in the next Init fails and
		// the download is tried again.
		if (!req.isDone || !string.IsNullOrEmpty(req.error)) {
			Debug.LogWarning("Failed to process the image for "+req.url);
			return;
		}
		// The image is re-encoded as JPG whatever its source format, then saved under the last
		// '/'-separated segment of the URL.
		byte[] jpg = req.texture.EncodeToJPG ();

		string filename = (req.url.Split ("/".ToCharArray ())).Last ();
		string filePath = GetFilePath (filename);
		using (BinaryWriter writer = new BinaryWriter(File.Open(filePath, FileMode.Create)))
		{
			writer.Write(jpg);
			writer.Close();
		}
	}

	static void ProcessImages ()
	{
		foreach (WWW req in dlQueue) {
			ProcessImage (req);
		}
	}
	
	static string GetDirPath() {
		return Path.Combine (Application.persistentDataPath, DIR);
	}
	
	static string GetFilePath (string filename) {
		// Path.GetFileName drops any directory or URL path, so a URL ending in /ads/top.jpg and
		// the bare name top.jpg map to the same cache file.
		return Path.Combine (GetDirPath (), Path.GetFileName (filename));
	}

	static void AddImage (Dictionary<string, object> pair) {
		string imageUrl = (string) pair["image_url"];
		object link;
		pair.TryGetValue ("redirect_url", out link);
		// Entries sharing a file name overwrite each other; a missing redirect_url stores null.
		imageUrlMap[Path.GetFileName (imageUrl)] = imageUrl;
		imageRedirectMap[Path.GetFileName (imageUrl)] = (string) link;
	}
}
