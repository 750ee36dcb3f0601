/*
 * Static helpers: millisecond timestamps, rising ids, a coroutine that puts a web image on a UI
 * Image, and clearing or filling a parent's children.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Tools
{
    protected static long mLastId;

    // 毫秒时间戳
    public static string GetTimeStamp()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
    }

    // 生成一个新的id (广告id)
    public static long GenerateId()
    {
        // Takes the later of the next number and the current tick count, so ids rise strictly even
        // within one tick: two calls at tick 500 give 500 then 501.
        mLastId = Math.Max(mLastId + 1, DateTime.UtcNow.Ticks);
        return mLastId;
    }

    /// <summary>
    /// 加载头像. An empty url or a failed fetch leaves the image as it is.
    /// </summary>
    public static IEnumerator LoadSprite(Image image, string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            yield break;
        }
        using (var request = UnityWebRequestTexture.GetTexture(url))
        {
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.Log("Tools:LoadSprite failed url:" + url + ", error:" + request.error);
                yield break;
            }
            var texture = DownloadHandlerTexture.GetContent(request);
            // Spans the whole texture with a centre pivot; the using block disposes the request on
            // every exit.
            image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }

    // 删除所有子节点
    public static void DeleteAllChildren(Transform parent)
    {
        // Counts down from the last child, so each index stays valid while destroying.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(parent.GetChild(i).gameObject);
        }
    }

    // 在parent下添加一个prefab的实例
    public static GameObject AddItemGameobject(GameObject prefab, GameObject parent)
    {
        GameObject go = GameObject.Instantiate(prefab, parent.transform);
        go.SetActive(true);
        return go;
    }
}
