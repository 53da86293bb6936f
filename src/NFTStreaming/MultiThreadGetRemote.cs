/*
 * Downloads a URL as text or as a texture with UnityWebRequest. It waits for completion by
 * checking the request every 33 milliseconds and returns null on any result other than success.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace NFTStreaming
{
    public class MultiThreadGetRemote  {


        /// <summary>
        /// Each KeyValuePair in requestHeaders becomes a request header, and a null list sends
        /// none. The text is read before the using block disposes the request.
        /// </summary>
        public async static Task<string> GetRemoteJsonString(string url, System.Collections.Generic.List<KeyValuePair> requestHeaders = null)
        {

            using (UnityWebRequest www = UnityWebRequest.Get(url))
            {
                if (requestHeaders != null)
                {
                    requestHeaders.ForEach(request => {
                        www.SetRequestHeader(request.Key, request.Value);
                    });
                }

                UnityWebRequestAsyncOperation asyncOp = www.SendWebRequest();
                while (!asyncOp.isDone)
                {
                    await Task.Delay(33);
                }

                if (www.result != UnityWebRequest.Result.Success)
                {
                    return null;
                }

                return www.downloadHandler.text;
            }
        }
        /// <summary>
        /// Uses the same polling loop as GetRemoteJsonString but sends no custom headers; the
        /// texture download handler decodes the image.
        /// </summary>
        public async static Task<Texture2D> GetRemoteTexture(string url)
        {

            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
            {

                // Declare an asynchronous operation
                UnityWebRequestAsyncOperation asyncOp = www.SendWebRequest();

                // Yield with an asynchronous thread wrapper
                while (!asyncOp.isDone)
                {
                    await Task.Delay(33);
                }

                if (www.result != UnityWebRequest.Result.Success)
                {
                    return null;
                }
                else
                {
                    // Return contents of downloaded image
                    return DownloadHandlerTexture.GetContent(www);
                }
            }

        }
    }
}
