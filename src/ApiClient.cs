/*
 * Sends JSON requests over one shared HttpClient and turns the JSON reply into the caller's type
 * with Newtonsoft.Json. Get, Post, Put and Delete all pass to SendRequest. SendRequest builds the
 * request, blocks on sending and then on reading the body, and deserializes the text. It builds
 * one tab-separated log line as it goes and, when ApiLogging is on, appends that line to api.log
 * in finally. Task faults arrive as AggregateException and are rethrown as TimeoutException or
 * HttpRequestException.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using System.Net.Http.Headers;

public class ApiClient
{
    /// <summary>
    /// Static, so every ApiClient instance shares this client, and its Timeout equals the limit
    /// used for each Wait below.
    /// </summary>
    private static readonly HttpClient _httpClient;
    private static readonly TimeSpan _timeout;
    /// <summary>
    /// Logging is switched per instance, while the HttpClient is shared by all instances.
    /// </summary>
    bool apiLogging = false;
    public bool ApiLogging 
    { 
        get 
        { 
            return apiLogging; 
        } 
        set 
        { 
            apiLogging = value; 
        } 
    }

    /// <summary>
    /// Runs once, before first use of the class; the ServicePointManager setting applies to the
    /// whole process, not just this client.
    /// </summary>
    static ApiClient()
    {
        _timeout = TimeSpan.FromSeconds(60);
        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12; // Ensure TLS 1.2 is used for secure connections
        _httpClient = new HttpClient()
        {
            Timeout = _timeout
        };
    }

    /// <summary>
    /// With EnsureSuccessStatusCode false, the body of a non-success reply is still deserialized
    /// into T, so an error payload can be read.
    /// </summary>
    private T SendRequest<T>(string url, HttpMethod method, object body = null, string apiKey = null, bool EnsureSuccessStatusCode = true)
    {
        // The log line grows step by step, so a failed call still records the URL, method and body
        // reached before the failure.
        string logTxt = DateTime.Now.ToString() + ":\t";
        try
        {
            var request = new HttpRequestMessage(method, url);
            logTxt += string.Format("{0}\t{1}\t", url, method);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (!string.IsNullOrEmpty(apiKey))
            {
                request.Headers.Add("X-API-KEY", apiKey);
            }
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                // The body is serialized a second time so the log shows the same JSON that was
                // sent.
                logTxt += "Body: " + JsonConvert.SerializeObject(body) + "\t";
            }

            var responseTask = _httpClient.SendAsync(request);
            // Wait throws AggregateException if the task faults; a timeout or a failed request
            // inside it is logged and rethrown below.
            if (!responseTask.Wait(_timeout))
            {
                throw new TimeoutException("The request timed out.");
            }

            // Result is ready here because Wait returned true.
            var response = responseTask.Result;
            
            if (EnsureSuccessStatusCode)
            {
                // Throws HttpRequestException directly, not wrapped, so the third catch handles
                // it.
                response.EnsureSuccessStatusCode();
            }

            var responseContentTask = response.Content.ReadAsStringAsync();
            // This wait gets its own full 60 seconds, so one call can block up to about 120
            // seconds in total.
            if (!responseContentTask.Wait(_timeout))
            {
                throw new TimeoutException("Reading response timed out.");
            }
            string responseContent = responseContentTask.Result;
            logTxt += "Response: " + responseContent + "\t";
            return JsonConvert.DeserializeObject<T>(responseContent);
        }
        catch (AggregateException aggEx) when (aggEx.InnerException is TimeoutException || aggEx.InnerException is System.Threading.Tasks.TaskCanceledException)
        {
            Console.WriteLine("Request timed out.");
            logTxt += "Request timed out!\t";
            throw new TimeoutException("The request timed out.", aggEx.InnerException);
        }
        catch (AggregateException aggEx) when (aggEx.InnerException is HttpRequestException)
        {
            logTxt += "HTTP Request failed: " + aggEx.InnerException.Message + "\t";
            Console.WriteLine("HTTP Request failed: " + aggEx.InnerException.Message);
            throw new HttpRequestException(aggEx.InnerException.Message, aggEx.InnerException);
        }
        catch (HttpRequestException httpEx)
        {
            logTxt += "HTTP Request failed: " + httpEx.Message + "\t";
            Console.WriteLine("HTTP Request failed: " + httpEx.Message);
            throw;
        }
        finally
        {
            // Runs on success and failure alike; the relative path resolves against the process's
            // current directory.
            if (apiLogging)
                System.IO.File.AppendAllText("api.log", logTxt + System.Environment.NewLine);
        }
    }

    /// <summary>
    /// Get and Delete send no body, so no Content or body text is added.
    /// </summary>
    public T Get<T>(string url, string apiKey = null)
    {
        return SendRequest<T>(url, HttpMethod.Get, null, apiKey);
    }

    public T Post<T>(string url, object body, string apiKey = null)
    {
        return SendRequest<T>(url, HttpMethod.Post, body, apiKey);
    }

    public T Put<T>(string url, object body, string apiKey = null)
    {
        return SendRequest<T>(url, HttpMethod.Put, body, apiKey);
    }

    public T Delete<T>(string url, string apiKey = null)
    {
        return SendRequest<T>(url, HttpMethod.Delete, null, apiKey);
    }
}
