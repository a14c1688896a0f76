/*
 * Lazily creates one shared ParameterManager that loads a ParameterConfig from Unity Resources and
 * offers typed reads over it. The platform name is read from one text asset and appended to a
 * fixed prefix to find the config asset, so the current-platform asset decides which config is
 * loaded.
 */
using UnityEngine;

namespace MIVEFEN.ProjectPluginParameters
{
	public class ParameterManager
	{
		public ParameterConfig currentConfig;
		private static ParameterManager instance;

		public const string ResourceConfigPath = "project-plugin-params-config-";
		public const string ResourceCurrentPlatformPath = "project-plugin-params-current";
        
		public ParameterManager()
		{
			currentConfig = LoadConfig();
		}

		public static ParameterManager Instance
		{
			get
			{
				EnsureInstance();
				return instance;
			}
		}

		public static void EnsureInstance()
		{
			if(instance == null)
			{
				instance = new ParameterManager();
			}
		}

		public string Get(string key)
		{
			return currentConfig.Get(key);
		}

		public bool Has(string key)
		{
			return currentConfig.Has(key);
		}

		public bool GetBool(string key)
		{
			string value = Get(key);
			// Only the exact strings "YES" and "true" count as true; any other value, including
			// "True", gives false.
			return value == "YES" || value == "true";
		}

		public int GetInt(string key)
		{
			string value = Get(key);
			int result = 0;
			// A value that does not parse leaves result at 0, so 0 can mean either a stored 0 or
			// an unparsable value.
			int.TryParse(value, out result);
			return result;
		}

		public System.Collections.Generic.Dictionary<string, string> GetAll (System.Predicate<string> predicate)
		{
			return currentConfig.GetAll(predicate);
		}

		private static string GetCurrentPlatformString()
		{
			TextAsset textAsset = Resources.Load<TextAsset>(ResourceCurrentPlatformPath);
			string result = string.Empty;

			// Unity's implicit bool is false when the asset is absent, so the platform string then
			// stays empty.
			if (textAsset)
			{
				result = textAsset.text;
				Resources.UnloadAsset (textAsset);
			}

			return result;
		}

		public static ParameterConfig LoadConfig()
		{
			string platformString = GetCurrentPlatformString();
			// An empty platform string makes this load the bare prefix path.
			TextAsset textAsset = Resources.Load<TextAsset>(ResourceConfigPath + platformString);
			if (!textAsset)
			{
				// The manager then holds a null config.
				return null;
			}

			ParameterConfig result = ParameterConfig.FromJson(textAsset.text);
			Resources.UnloadAsset (textAsset);
			return result;
		}
	}
}
