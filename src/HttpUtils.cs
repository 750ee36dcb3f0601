using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Sends the game's requests: the common fields and the call's own fields (which win on the same
/// name) as a form, or as the query of a GET, with the key in the "key" header. The answer
/// {code, msg, data} comes back on the main thread. A transport or parse failure still calls back,
/// with a non-zero Code and a Msg that says why.
/// </summary>
public class HttpUtils
{
    public static readonly HttpUtils instance = new HttpUtils();

    // 网络或解析失败
    public const int ERROR_CODE = -1;

    protected string mBaseUrl;

    public class HttpResponse<T>
    {
        [JsonProperty("code")]
        public int Code;
        [JsonProperty("msg")]
        public string Msg;
        [JsonProperty("data")]
        public T Data;

        public override string ToString()
        {
            return "code:" + Code + ", msg:" + Msg;
        }
    }

    public void SetBaseUrl(string url)
    {
        mBaseUrl = url;
    }

    public void Post<T>(string key, string path, Dictionary<string, string> commonFields, Dictionary<string, string> formFields, Action<HttpResponse<T>> callback, string serverUrl = null)
    {
        Send(UnityWebRequest.Post((serverUrl ?? mBaseUrl) + path, MergeFields(commonFields, formFields)), key, callback);
    }

    public void Get<T>(string key, string path, Dictionary<string, string> commonFields, Dictionary<string, string> formFields, Action<HttpResponse<T>> callback)
    {
        var query = string.Join("&", MergeFields(commonFields, formFields).Select(p => UnityWebRequest.EscapeURL(p.Key) + "=" + UnityWebRequest.EscapeURL(p.Value)));
        Send(UnityWebRequest.Get(mBaseUrl + path + "?" + query), key, callback);
    }

    protected Dictionary<string, string> MergeFields(Dictionary<string, string> commonFields, Dictionary<string, string> formFields)
    {
        var fields = new Dictionary<string, string>();
        foreach (var pair in commonFields.Concat(formFields))
        {
            fields[pair.Key] = pair.Value ?? "";
        }
        return fields;
    }

    protected void Send<T>(UnityWebRequest request, string key, Action<HttpResponse<T>> callback)
    {
        request.SetRequestHeader("key", key);
        request.SendWebRequest().completed += (AsyncOperation op) =>
        {
            HttpResponse<T> response;
            if (request.result != UnityWebRequest.Result.Success)
            {
                response = new HttpResponse<T> { Code = ERROR_CODE, Msg = request.error };
            }
            else
            {
                try
                {
                    response = JsonConvert.DeserializeObject<HttpResponse<T>>(request.downloadHandler.text)
                        ?? new HttpResponse<T> { Code = ERROR_CODE, Msg = "empty response" };
                }
                catch (JsonException e)
                {
                    response = new HttpResponse<T> { Code = ERROR_CODE, Msg = e.Message };
                }
            }
            request.Dispose();
            callback?.Invoke(response);
        };
    }
}
