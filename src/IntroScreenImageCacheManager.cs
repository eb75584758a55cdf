/*
 * Caches intro screen pictures as files under an imgcache folder in persistent data. Each picture
 * is keyed by a filename built from its URL. A request for a picture either reads the cached file
 * or downloads it, saves it as PNG and caches it. It then hands the bytes, the app name and the
 * store link to the target button. One instance is kept as a singleton so coroutines have a host.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class IntroScreenImageCacheManager : MonoBehaviour
{

    //singleton
    private static IntroScreenImageCacheManager instance = null;

    public static IntroScreenImageCacheManager Instance
    {
        get { return instance; }
    }
    /// <summary>
    /// A second instance destroys its component and its GameObject, so the first one stays the
    /// singleton.
    /// </summary>
    void Awake()
    {

        if (instance != null && instance != this)
        {
            Destroy(this);
            Destroy(this.gameObject);
            Debug.Log("Destroy ImageCacheManager instance !");
            return;
        }
        instance = this;
    }


    public static string getFilename(string url)
    {
        return Txt2Alphanumeric( url);
    }

    public static bool isUrlInCache(string url)
    {
        string name = getFilename(url);
        if (name == string.Empty)
            return false;
        return File.Exists(Application.persistentDataPath + "/imgcache/" + name);
    }

    /// <summary>
    /// An empty array logs an error and writes nothing; the folder is created on first save.
    /// </summary>
    public static void saveImageCache(string url, byte[] b)
    {
        if (b.Length == 0)
        {
            Debug.LogError("Photo vide");
            return;
        }
        if (!Directory.Exists(Application.persistentDataPath + "/imgcache/"))
            Directory.CreateDirectory(Application.persistentDataPath + "/imgcache/");
        IntroScreenImageCacheManager.WriteFully(Application.persistentDataPath + "/imgcache/" + getFilename(url), b);
    }

    public void getImageCache(IntroScreenButton obj ,string url,GameObject targetNotify,string callbackFunction,string appName,string urlMarket)
    {
        StartCoroutine(getImageCacheCoroutine(obj,url,targetNotify,callbackFunction,appName,urlMarket));
    }

    /// <summary>
    /// The notify message is sent only when the picture comes from the cache. A download is
    /// re-encoded to PNG before it is saved, so cached files always hold PNG data. A network error
    /// leaves an empty array.
    /// </summary>
    IEnumerator getImageCacheCoroutine(IntroScreenButton obj,string url, GameObject targetNotify, string callbackFunction,string appName,string urlMarket)
    {
        byte[] b = null;

        if (string.IsNullOrEmpty(url))
            b = new byte[0];

        if (IntroScreenImageCacheManager.isUrlInCache(url))
        {
            string fname = IntroScreenImageCacheManager.getFilename(url);
            if (fname == string.Empty)
                b = new byte[0];
            using (FileStream fs = File.OpenRead(Application.persistentDataPath + "/imgcache/"+fname))
                b = IntroScreenImageCacheManager.ReadFully(fs);
            if (targetNotify != null)
                targetNotify.SendMessage(callbackFunction, SendMessageOptions.DontRequireReceiver);

           
        }
        else
        {

            WWW www = new WWW(url);

            // Wait until download is done
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                b = www.texture.EncodeToPNG();

                IntroScreenImageCacheManager.saveImageCache(url, b);
                
                
            }
            else {
                Debug.LogError("Erreur réseau, pas d'image !");
                b = new byte[0];
            }
        }





        // Ten bytes or fewer count as no picture, so the button gets only its label and link.
        if (b.Length > 10)
            obj.setImageAndLabelInList(b, appName, urlMarket);
        else
            obj.setImageAndLabelInList(null, appName, urlMarket);

    }
    /// <summary>
    /// Copies the stream in 16 KB chunks until Read returns 0, then returns all bytes read.
    /// </summary>
    public static byte[] ReadFully(Stream input)
    {
        byte[] buffer = new byte[16*1024];
        using (MemoryStream ms = new MemoryStream())
        {
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                ms.Write(buffer, 0, read);
            }
            return ms.ToArray();
        }
    }

    /// <summary>
    /// FileMode.Create overwrites any existing file, and FileShare.Read lets others read it during
    /// the write.
    /// </summary>
    public static void WriteFully(string path, byte[] bytes)
    {
        using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
        {
            fs.Write(bytes, 0, bytes.Length);
        }
    }


    public static string Txt2Alphanumeric(string Text)
    {
        if (Text == null)
            return string.Empty;
        System.Text.StringBuilder STRB = new System.Text.StringBuilder();
        string TXT = Text.Trim().ToLower();
        for (int I = 0; I <= TXT.Length - 1; I++)
        {
            char C = TXT[I];
            if ("abcdefghijklmnopqrstuvwxyz1234567890".Contains(C.ToString()))
                STRB.Append(C);
        }

        return STRB.ToString();
    }

}
