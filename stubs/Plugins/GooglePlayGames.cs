// Stand-in for Google Play Games (PlayGamesPlatform, PlayGamesClientConfiguration, BasicApi.SavedGame): a signed-in test user whose saved games are files under the data folder.
using System;
using System.IO;
using UnityEngine;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;
		static PlayGamesClientConfiguration configuration;

		public static PlayGamesPlatform Instance {
			get {
				if (instance == null) {
					instance = new PlayGamesPlatform();
				}
				return instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration config)
		{
			configuration = config;
		}

		/// <summary>
		/// Only prints and returns Instance; the plugin's Activate also makes the platform
		/// Social.Active, which this stub leaves unchanged.
		/// </summary>
		public static PlayGamesPlatform Activate()
		{
			Console.WriteLine("[playgames] Activate");
			return Instance;
		}

		/// <summary>Saved games, when the configuration enabled them.</summary>
		public ISavedGameClient SavedGame {
			get { return configuration != null && configuration.savedGames ? new FileSavedGameClient() : null; }
		}

		/// <summary>
		/// Only prints: nothing is signed out, unlike the plugin.
		/// </summary>
		public void SignOut()
		{
			Console.WriteLine("[playgames] SignOut");
		}
	}

	/// <summary>Saved games kept as files in playgames/ under the data folder.</summary>
	class FileSavedGameClient : ISavedGameClient
	{
		class Metadata : ISavedGameMetadata
		{
			public string Filename { get; set; }
			public bool IsOpen { get; set; }
		}

		static string PathOf(string filename)
		{
			string dir = Path.Combine(Application.persistentDataPath, "playgames");
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, filename + ".bin");
		}

		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			if (string.IsNullOrEmpty(filename)) {
				callback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			callback(SavedGameRequestStatus.Success, new Metadata { Filename = filename, IsOpen = true });
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			var m = metadata as Metadata;
			if (m == null || !m.IsOpen) {
				completedCallback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			string path = PathOf(m.Filename);
			completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
		}

		/// <summary>
		/// updateForMetadata is ignored, unlike the plugin, which applies the description, played
		/// time and cover image it carries.
		/// </summary>
		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			var m = metadata as Metadata;
			if (m == null || !m.IsOpen || updatedBinaryData == null) {
				callback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			File.WriteAllBytes(PathOf(m.Filename), updatedBinaryData);
			Console.WriteLine("[playgames] saved " + m.Filename + " (" + updatedBinaryData.Length + " bytes)");
			m.IsOpen = false;
			callback(SavedGameRequestStatus.Success, new Metadata { Filename = m.Filename, IsOpen = false });
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadCacheOrNetwork,
	}

	public class PlayGamesClientConfiguration
	{
		internal bool savedGames;

		public class Builder
		{
			bool savedGames;

			public Builder EnableSavedGames()
			{
				savedGames = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration { savedGames = savedGames };
			}
		}
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus
	{
		Success = 1,
		BadInputError = -4,
	}

	public enum ConflictResolutionStrategy
	{
		UseLongestPlaytime,
	}

	public interface ISavedGameMetadata
	{
		string Filename { get; }
		bool IsOpen { get; }
	}

	public struct SavedGameMetadataUpdate
	{
		public class Builder
		{
			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate();
			}
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}
}
