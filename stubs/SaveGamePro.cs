// Stand-in for SaveGamePro's SaveGameWeb (BayatGames.SaveGamePro.Networking) and its cloud-save
// server: the replacement keeps each user's values per url in a file beside the PlayerPrefs file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace BayatGames.SaveGamePro {
    /// <summary>Keeps the namespace that the scripts import; nothing of it is called.</summary>
    class SaveGame { }
}

namespace BayatGames.SaveGamePro.Networking {
    public class SaveGameWeb {
        /// <summary>The server's store: url, then user, then identifier.</summary>
        public static string storePath { get { return PlayerPrefs.path + ".cloud"; } }
        readonly string url, user, password;
        string downloaded;
        public UnityWebRequest Request { get; private set; }

        public SaveGameWeb(string url, string secretKey, string username, string password) {
            this.url = url;
            user = username ?? "";
            this.password = password ?? "";
        }

        static Dictionary<string, Dictionary<string, Dictionary<string, string>>> Read() {
            return File.Exists(storePath)
                ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, Dictionary<string, string>>>>(File.ReadAllText(storePath))
                : new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
        }
        /// <summary>The user's values on this url's server; a wrong password is refused (401), and
        /// a device that is not reachable gets none (a network error).</summary>
        Dictionary<string, string> Values(Dictionary<string, Dictionary<string, Dictionary<string, string>>> store) {
            if (Application.internetReachability == NetworkReachability.NotReachable) return null;
            if (!store.TryGetValue(url, out var users)) store[url] = users = new Dictionary<string, Dictionary<string, string>>();
            if (!users.TryGetValue(user, out var values)) users[user] = values = new Dictionary<string, string> { { "", password } };
            return values[""] == password ? values : null;
        }

        public IEnumerator Save<T>(string identifier, T value) {
            var store = Read();
            var values = Values(store);
            if (values != null) {
                values["~" + identifier] = Convert.ToString(value);
                File.WriteAllText(storePath, JsonSerializer.Serialize(store));
            }
            Request = UnityWebRequest.Answer(values == null ? 401 : 200);
            yield return null;
        }
        public IEnumerator Download(string identifier) {
            var values = Values(Read());
            downloaded = null;
            if (values != null) values.TryGetValue("~" + identifier, out downloaded);
            Request = UnityWebRequest.Answer(values == null ? 401 : downloaded == null ? 404 : 200);
            yield return null;
        }
        public T Load<T>(T defaultValue) {
            return downloaded == null ? defaultValue : (T)Convert.ChangeType(downloaded, typeof(T));
        }
    }
}
