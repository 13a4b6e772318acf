/*
 * Stores user settings as properties of one JSON object in QuickBuild/UserSettings.json under the
 * roaming application data folder. No state is kept between calls: each restore rereads the whole
 * file, and each store rereads it, replaces the one key and writes the whole object back,
 * indented.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace QuickBuild.Services.Implementation
{
    /// <summary>
    /// Keeps the user settings as one JSON object, a property per key, in a file under the user's
    /// application data folder.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        private static readonly string SettingsPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QuickBuild", "UserSettings.json");

        public T RestoreUserSetting<T>(string key)
        {
            var value = ReadSettings()[key];
            // A key that is absent, or that holds JSON null, gives default(T), such as 0 for int
            // or null for a class.
            return value == null ? default : value.Deserialize<T>();
        }

        public void StoreUserSetting<T>(string key, T value)
        {
            var settings = ReadSettings();
            settings[key] = JsonSerializer.SerializeToNode(value);
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
            File.WriteAllText(SettingsPath, settings.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        private static JsonObject ReadSettings()
        {
            // A missing file, or a file whose top-level value is not an object (such as "null" or
            // "[1]"), starts from an empty object. Text that is not valid JSON makes Parse throw.
            return File.Exists(SettingsPath)
                ? JsonNode.Parse(File.ReadAllText(SettingsPath)) as JsonObject ?? new JsonObject()
                : new JsonObject();
        }
    }
}
