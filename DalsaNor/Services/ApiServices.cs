/*
 * Posts a URL-encoded form to ApiUrl joined with a route name, and returns the reply body as text
 * whatever the status code, so callers must recognise an error reply from its content.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace DalsaNor.Services
{
    /// <summary>
    /// Posts a form to one of the service's routes.
    /// </summary>
    public class ApiServices
    {
        public class ApiResult
        {
            public string Content { get; set; }
        }

        public async Task<ApiResult> GetDataFromAPI(string name, List<KeyValuePair<string, string>> values)
        {
            var client = new HttpClient();
            var response = await client.PostAsync(GlobalVariables.ApiUrl + "/" + name, new FormUrlEncodedContent(values));
            return new ApiResult { Content = await response.Content.ReadAsStringAsync() };
        }
    }
}
