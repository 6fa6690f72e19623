/*
 * Supplies dashboard data: current weather for the caller's city and the user's recently used
 * forms. Weather retrieval first resolves the city through an IP geolocation service, then queries
 * OpenWeatherMap with that city name. The resolved city sits in a static field, so every instance
 * shares it and it is looked up once per process. The form list turns raw rows from UserTrackerDAO
 * into UserTrackerVO objects by column position.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Data;
using System.Threading.Tasks;

// Usings
using Data.DAO;
using Data.VO.Commons.Reminder;
using System.Net.Http;

namespace Business
{
    public class LastActivitiesBE 
    {
        private const string WeatherApiKey = "YOUR_OPENWEATHERMAP_API_KEY"; // Replace with your actual API key
        private const string WeatherBaseUrl = "http://api.openweathermap.org/data/2.5/weather?q=";
        /// <summary>
        /// Shared across all instances; once non-empty it is never refreshed, and the "Unknown
        /// City" fallback is non-empty, so it also stays cached.
        /// </summary>
        private static string cityName;
        public async Task<string> getWeather()
        {
            // A null result from GetCityAsync, returned when the city name is missing, leaves the
            // field empty, so the next call repeats the lookup.
            if(string.IsNullOrEmpty(cityName))
                cityName = await GetCityAsync();
            return await GetWeatherDataAsync(cityName);
        }

        private async Task<string> GetWeatherDataAsync(string city)
        {
            using (HttpClient client = new HttpClient())
            {
                // units=metric requests temperatures in Celsius; the returned string is the raw
                // JSON body.
                var url = $"{WeatherBaseUrl}{city}&appid={WeatherApiKey}&units=metric";
                var response = await client.GetAsync(url);
                // A non-success status throws HttpRequestException, which is not caught here and
                // reaches the caller of getWeather.
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        private async Task<string> GetCityAsync()
        {
           
                var client = new HttpClient();

                var request = new HttpRequestMessage
                {
                    Method = HttpMethod.Get,
                    RequestUri = new Uri("https://ip-geo-location.p.rapidapi.com/ip/check?format=json&language=en"),
                    Headers =
    {
        { "x-rapidapi-key", "YOUR_RAPIDAPI_KEY" },
        { "x-rapidapi-host", "ip-geo-location.p.rapidapi.com" },
    },
                };

            try
            {
                using (var response = await client.SendAsync(request))
                {
                    response.EnsureSuccessStatusCode();
                    var body = await response.Content.ReadAsStringAsync();

                    // Parse JSON using JObject
                    JObject json = JObject.Parse(body);

                    // Extract city information
                    string cityName = json["city"]["name"]?.ToString();
                    
                    return cityName;

                }
            }
            catch (HttpRequestException httpEx)
            {
                // Handle HTTP-specific exceptions
                Console.WriteLine("Error while making the request: " + httpEx.Message);
                // Failures return a fixed fallback name instead of throwing, so getWeather then
                // asks for weather in "Unknown City".
                return "Unknown City";
            }
            catch (Exception ex)
            {
                // Handle other exceptions
                Console.WriteLine("An unexpected error occurred: " + ex.Message);
                return "Unknown City";
            }
        }

        public async Task<IList<UserTrackerVO>> getLastWorkingForms(UserVO currentUser)
        {
            UserTrackerDAO userTrackerDAO = new UserTrackerDAO();


            // Rows come back as an untyped list; each element is expected to be an object[] with
            // seven columns in the order read below.
            System.Collections.IList userTrackerList = await userTrackerDAO.getLastWorkingForms(currentUser);

           
            IList<UserTrackerVO> newList = new List<UserTrackerVO>();

            int i = 0;

            // An element that is not object[], or a column whose type does not match its cast,
            // throws InvalidCastException and aborts the whole list.
            foreach (object[] item in userTrackerList)
            {
                // Reset per row; object-initializer assignments run in written order, so i++ reads
                // columns 0 to 6 in sequence, and reordering the assignments would misassign
                // columns.
                i = 0;
                UserTrackerVO VO = new UserTrackerVO()
                {
                   
                    
                    EnglishName = Convert.ToString(item[i++]),
                    LocalName = Convert.ToString(item[i++]),
                    TransationType = (ReminderVO.TriggerKinds)item[i++],
                    UserEdited = (UserVO)item[i++],
                    
                    EntityId = (Guid)item[i++],
                    ClassName = Convert.ToString(item[i++]),
                    Comments = Convert.ToString(item[i++]),


                };

                newList.Add(VO);
            }

              return newList;
        }

        
    }


}
