/*
 * One app entry in the intro screen list: the cache manager fills in a label, an optional picture
 * and a store link, and a click opens that link and reports the item.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroScreenButton  : MonoBehaviour
{
    public Text label;

    public RawImage _text;

    public DrarevioIntroScreen.preHome.preHomeItem itemFromApi;

    public string urlClick = string.Empty;

    public string pname = string.Empty;
    
    public void Clicked() {
        Debug.Log("click ! ");
        // An empty link means the entry is cleared or was never set, so the click does nothing.
        if (urlClick!=string.Empty){
            Application.OpenURL(urlClick);
            DrarevioIntroScreen.Instance.preHomeClick(itemFromApi);
        }
    }

    public void cleanImageAndLabelInList()
    {
        label.text = string.Empty;
        urlClick = string.Empty;
        _text.texture = null;
    }

    public void setImageAndLabelInList(byte[] b,string text,string urlMarket)
    {
        label.text = text;

        if (b != null)
        {

            Texture2D texture = new Texture2D(75, 75, TextureFormat.ARGB32, false);

            // LoadImage swaps the 75x75 placeholder size for the decoded image's size.
            texture.LoadImage(b);

            _text.texture = texture;

            _text.color = Color.white;

        }
        
        urlClick = urlMarket;
    }
}
