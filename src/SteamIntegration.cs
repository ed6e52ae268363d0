/*
 * Connects to Steam through Facepunch.Steamworks at start-up, then a coroutine loads the save. It
 * prefers encrypted stats from cloud storage, falls back to local stats, and creates an empty save
 * if there are none. It then runs GameControl.VersionControl and sets SteamLoaded. With a live
 * client it also copies unlocked Steam achievements into the game. Saves are written as Base64
 * text of JSON encrypted with Rijndael, and the same class triggers and resets achievements by
 * key.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class SteamIntegration : MonoBehaviour
{

	public static SteamIntegration Init;

	/// <summary>
	/// Gates most of the extra logging; loading-screen text is added either way.
	/// </summary>
	public bool DebugMode = false;
	
	public	GameControl	GameControl;
	public	Achievements	Achievements;

	/// <summary>
	/// Set only at the end of RetrieveFromSteam, which runs only when Steam is enabled at Start.
	/// </summary>
	public static bool SteamLoaded = false;

	/// <summary>
	/// Cloud storage name for the encrypted save, shared by saving, loading and wiping.
	/// </summary>
	static string SteamFilename = "PlayerStats.dat";

	// Steam app id goes here.
	const uint SteamAppId = 0;

	public void Awake()
	{
		Init = this;
	}

	public void Start()
	{
		// If constructing the client throws, Steam is switched off for the rest of the session.
		if (GameControl.SteamEnabled)
		{
			try
			{
				Facepunch.Steamworks.Config.ForUnity(Application.platform.ToString());
				new Facepunch.Steamworks.Client(SteamAppId);
			}
			catch
			{
				GameControl.SteamEnabled = false;
				Debug.LogWarning("Error instantiating Steamworks!");
				GameControl.Init.AddLoadingText("STEAM- Error instantiating Steamworks!");
			}
		}

		if (GameControl.SteamEnabled)
		{
			// RetrieveFromSteam still starts without a client; it skips the Steam steps when
			// Instance is null but still settles the save and sets SteamLoaded.
			if (Facepunch.Steamworks.Client.Instance == null)
			{
				GameControl.SteamEnabled = false;
				Debug.LogWarning("Error accessing Steam!");
				GameControl.Init.AddLoadingText("STEAM- Error accessing Steam!");
			}
	
			StartCoroutine(RetrieveFromSteam());
		}
	}

	void	Update()
	{
		if (Facepunch.Steamworks.Client.Instance != null)
		{
			Facepunch.Steamworks.Client.Instance.Update();
		}
	}

	void	OnDestroy()
	{
		if (Facepunch.Steamworks.Client.Instance != null)
		{
			Facepunch.Steamworks.Client.Instance.Dispose();
		}
	}

	public static void storeStats()
	{
		// Commits pending stat and achievement changes; expects a live client.
		Facepunch.Steamworks.Client.Instance.Stats.StoreStats();
	}

	IEnumerator RetrieveFromSteam()
	{
		if (Facepunch.Steamworks.Client.Instance != null)
		{
			if (DebugMode) Debug.Log("Steam is running, connect and get Steam Cloud stats.");

			GameControl.Init.AddLoadingText("STEAM- Connecting to SteamCloud");

			// Load the game's saved info from Steam.
			GameStats SteamStats = DownloadStats();

			// Wait a second before moving on, we need to give Steam time to process the request before moving on.
			int Timeout = 0;
			// If DownloadStats returned a value, the condition fails at once and Timeout stays 0.
			// Otherwise the loop waits 300 fixed steps and leaves Timeout at 301, which the check
			// below reads as a timeout.
			while (SteamStats == null && Timeout++ < 300)
			{
				yield return new WaitForFixedUpdate();
			}

			if (Timeout < 300)
			{
				if (DebugMode) Debug.Log("Steam data found");

				GameControl.Init.AddLoadingText("STEAM- Steam data found");

				// Stats that serialise to an empty object and have an empty version string are not
				// applied, so the local stats stay in place.
				if (JsonUtility.ToJson(SteamStats) == "{}" && SteamStats.VersionNumber == "")
				{
					Debug.LogWarning("Steam data corrupted, using local data.");

					GameControl.Init.AddLoadingText("STEAM- Steam data corrupted, using local data.");
				}
				else
				{
					// We'll apply it now, that way the game immediately gets the info and doesn't require a wait.
					GameControl.GameSave.GameStats = SteamStats;
				}
			}
			else
			{
				if (DebugMode) Debug.LogWarning("Steam query timed out, using local data.");

				GameControl.Init.AddLoadingText("STEAM- Steam query timed out, using local data.");
			}
		}

		// We're going to wait a quarter second just so that the game looks like it's loading.
		yield return new WaitForSeconds(0.25f);

		// Still no save? Fuck it, we need it anyway.
		if (GameControl.GameSave.GameStats == null)
		{
			Debug.Log("No local data found, creating empty save.");

			GameControl.Init.AddLoadingText("STEAM- No local data found, creating empty save.");

			GameControl.GameSave.Init();
		}

		if (Facepunch.Steamworks.Client.Instance != null)
		{
			if (DebugMode) Debug.Log("Current game data: " + JsonUtility.ToJson(GameControl.GameSave));

			GameControl.Init.AddLoadingText("STEAM- Current game data valid.");

			// Might as well populate achievements if we're using Steam.
			StartCoroutine(PopulateAchievementsFromSteam());
		}

		GameControl.VersionControl();

		// Set after the stats are settled and VersionControl has run; the achievement coroutine
		// may still be working.
		SteamLoaded = true;
	}

	public void SaveToSteam(GameStats _stats)
	{
		if (Facepunch.Steamworks.Client.Instance != null)
		{
			string json = JsonUtility.ToJson(_stats);

			if (DebugMode) Debug.Log("Writing to Steam file: " + json);

			Facepunch.Steamworks.Client.Instance.RemoteStorage.WriteString(SteamFilename, Encrypt(json));
		}
	}

	/// <summary>
	/// Returns the decrypted cloud stats, or the local stats after wiping an unreadable file or
	/// after seeding a missing one with them, or null when there is no client.
	/// </summary>
	public GameStats DownloadStats()
	{
		if (Facepunch.Steamworks.Client.Instance != null)
		{
			Facepunch.Steamworks.RemoteStorage storage = Facepunch.Steamworks.Client.Instance.RemoteStorage;

			if (storage.FileExists(SteamFilename))
			{
				if (DebugMode) Debug.Log("Steam file found, downloading!");

				GameControl.Init.AddLoadingText("STEAM- Steam file found, downloading!");

				string rawData = storage.ReadString(SteamFilename);

				try
				{
					GameStats steamSave = JsonUtility.FromJson<GameStats>(Decrypt(rawData));
					if (DebugMode) Debug.Log("Current steam data: " + Decrypt(rawData));

					GameControl.Init.AddLoadingText("STEAM- Steam data valid.");

					return steamSave;
				}
				catch
				{
					// Bad Base64, bad padding or bad JSON ends up here; the cloud file is deleted
					// and the local stats are used instead.
					WipeSteamData();
					return GameControl.GameSave.GameStats;
				}
			}
			else
			{
				Debug.LogWarning("Steam file not found, creating!");

				GameControl.Init.AddLoadingText("STEAM- Steam data invalid or not found, creating.");
				// Seeds the new cloud file with the current local stats, so the next load finds
				// it.
				storage.CreateFile(SteamFilename);

				Debug.LogWarning("Writing current stats to Steam file: " + JsonUtility.ToJson(GameControl.GameSave.GameStats));
				string json = JsonUtility.ToJson(GameControl.GameSave.GameStats);
				storage.WriteString(SteamFilename, Encrypt(json));

				return GameControl.GameSave.GameStats;
			}
		}
		else
		{
			Debug.LogWarning("Steam not running, do nothing.");
		}
		return null;
	}

	public void	WipeSteamData()
	{
		// Reached only from DownloadStats, while a client exists.
		if (Facepunch.Steamworks.Client.Instance.RemoteStorage.OpenFile(SteamFilename) != null) {
			Facepunch.Steamworks.Client.Instance.RemoteStorage.OpenFile(SteamFilename).Delete();
		}
	}

	public void TriggerAchievement (string key)
	{
		if (Facepunch.Steamworks.Client.Instance != null)
		{
			if (DebugMode) Debug.Log("Steam connected, send command to unlock achievement. Key: " + key);
			Facepunch.Steamworks.Client.Instance.Achievements.Trigger(key, true);
		}
		else
		{
			Debug.LogWarning("Steam isn't connected, achievement key " + key + " cannot be sent.");
		}
	}
	public void ResetAchievement (string key)
	{
		if (Facepunch.Steamworks.Client.Instance != null)
		{
			if (DebugMode) Debug.Log("Steam connected, send command to reset achievement by key: " + key);
			Facepunch.Steamworks.Client.Instance.Achievements.Reset(key);
			// Storing straight away commits the reset.
			storeStats();
		}
		else
		{
			Debug.LogWarning("Steam isn't connected, achievement key " + key + " cannot be reset.");
		}
	}

	IEnumerator PopulateAchievementsFromSteam()
	{
		if (Facepunch.Steamworks.Client.Instance != null)
		{
			Facepunch.Steamworks.Achievement[] SteamAchievementList = Facepunch.Steamworks.Client.Instance.Achievements.All;

			int Timeout = 0;
			// Same timeout pattern as the stats wait, with 600 fixed steps; Timeout stays 0 if the
			// list was already available.
			while (SteamAchievementList == null && Timeout++ < 600)
			{
				yield return new WaitForFixedUpdate();
			}

			if (Timeout < 600)
			{
				// For each Steam achievement already achieved, every game achievement with a
				// matching SteamKey is unlocked locally.
				foreach (Facepunch.Steamworks.Achievement SteamAchievement in SteamAchievementList)		// Go through the list of achievements looking for ones that have a steam key.
				{
					if (SteamAchievement.State)
					{
				
						foreach (Achievement A in Achievements.AllAchievements)
						{
							if (A.SteamKey == SteamAchievement.Id)	
							{
								Achievements.UnlockAchievement(A, false, true);			// Unlock the achievement in the game
							}
						}
					}
				}
			}
			else
			{
				Debug.LogWarning("Achievement list population timed out.");
			}
		}
		else
		{
			Debug.LogWarning("Not connected to Steam, can't retrieve achievement list.");
		}
	}

	/// <summary>
	/// Rijndael with its default block size, ECB mode and PKCS7 padding, with Base64 output;
	/// Decrypt uses the same key and settings, so it only reverses output from this method.
	/// </summary>
	public static string Encrypt(string toEncrypt)
	{
		byte[] key = Encoding.UTF8.GetBytes("12345678901234567890123456789012");
		byte[] textBytes = Encoding.UTF8.GetBytes(toEncrypt);
		RijndaelManaged rijndaelEncryption = new RijndaelManaged();

		rijndaelEncryption.Key = key;
		rijndaelEncryption.Mode = CipherMode.ECB;
		rijndaelEncryption.Padding = PaddingMode.PKCS7;

		ICryptoTransform encryptor = rijndaelEncryption.CreateEncryptor();
		byte[] result = encryptor.TransformFinalBlock(textBytes, 0, textBytes.Length);

		return System.Convert.ToBase64String(result, 0, result.Length);
	}

	public static string Decrypt(string toDecrypt)
	{
		byte[] key = Encoding.UTF8.GetBytes("12345678901234567890123456789012");
		// Non-Base64 input throws here, and a wrong padding throws in TransformFinalBlock;
		// DownloadStats catches both.
		byte[] textBytes = System.Convert.FromBase64String(toDecrypt);
		RijndaelManaged rijndaelDecryption = new RijndaelManaged();

		rijndaelDecryption.Key = key;
		rijndaelDecryption.Mode = CipherMode.ECB;
		rijndaelDecryption.Padding = PaddingMode.PKCS7;

		ICryptoTransform decryptor = rijndaelDecryption.CreateDecryptor();
		byte[] result = decryptor.TransformFinalBlock(textBytes, 0, textBytes.Length);

		return Encoding.UTF8.GetString(result);
	}
}
