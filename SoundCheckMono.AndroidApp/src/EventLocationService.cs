using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Newtonsoft.Json;

namespace SoundCheckMono.AndroidApp
{
    /// <summary>
    /// Keeps the event locations in a local store (a JSON file in the app's files folder) and
    /// refreshes it from the events web service.
    /// </summary>
    public class EventLocationService
    {
        private const string StoreFileName = "eventlocations.json";

        private List<EventLocation> _locations = new List<EventLocation>();

        public static EventLocationService DefaultService { get; } = new EventLocationService();

        public bool IsInitialized { get; private set; }

        public IReadOnlyList<EventLocation> Locations => _locations;

        private static string StorePath => Application.Context.GetFileStreamPath(StoreFileName).AbsolutePath;

        /// <summary>
        /// Opens the local store; with no store yet there are no locations.
        /// </summary>
        public async Task InitLocalStoreAsync()
        {
            if (File.Exists(StorePath))
            {
                _locations = JsonConvert.DeserializeObject<List<EventLocation>>(await File.ReadAllTextAsync(StorePath));
            }

            IsInitialized = true;
        }

        /// <summary>
        /// Replaces the store with the service's list; when the service can't be reached the store
        /// is kept.
        /// </summary>
        public async Task RefreshDataAsync()
        {
            string json;
            try
            {
                using (var client = new HttpClient())
                {
                    json = await client.GetStringAsync(Application.Context.GetString(Resource.String.events_service_url));
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                Console.WriteLine("Event locations not refreshed: " + e.Message);
                return;
            }

            _locations = JsonConvert.DeserializeObject<List<EventLocation>>(json);
            await File.WriteAllTextAsync(StorePath, json);
        }
    }
}
