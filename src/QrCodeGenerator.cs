/*
 * Builds a join link from the room code and the encrypted entity ID of the scene's GameManager,
 * renders it as a 256×256 QR code with ZXing, and shows it on a RawImage. Start must run before
 * either public encode method, because both draw into the texture that Start creates.
 */
using UnityEngine;
using ZXing;
using ZXing.Common;

using UnityEngine.UI;


public class QrCodeGenerator : MonoBehaviour
{
    [SerializeField] private RawImage _rawImageReceiver;
    private string uri = "https://app.teamboard.example/joinBrainstorm/redirection.html?idRoom=";
    private Texture2D _qrCodeTexture;
    
    [SerializeField] private GameManager gameManager;
    
    private string url;
    void Start()
    {
        // Replaces any inspector-assigned GameManager with the first one found in the scene.
        gameManager = FindFirstObjectByType<GameManager>();
        _qrCodeTexture = new Texture2D(256, 256);
        // The room code and the encrypted ID are joined with a hyphen after the idRoom query
        // prefix.
        url = uri + gameManager.room.code + "-" + gameManager.cryptManager.EncryptString(gameManager.entityID);
        
        Debug.Log("Url : " + url);
        EncodeTextToQrCode(url);
    }

    private Color32[] Encode(string textForEncoding, int width, int height)
    {
        BarcodeWriter writer = new BarcodeWriter
        {
            Format = ZXing.BarcodeFormat.QR_CODE,
            Options = new EncodingOptions
            {
                Width = width,
                Height = height,
                Margin = 1
            }
        };
        
        // Write returns one Color32 per pixel, width × height entries, which matches the texture
        // so SetPixels32 can copy the whole array.
        return writer.Write(textForEncoding);
    }

    public void EncodeTextToQrCode()
    {
        // Encodes a fixed literal rather than the room link.
        Color32[] color32 = Encode("http://google.com", _qrCodeTexture.width, _qrCodeTexture.height);
        _qrCodeTexture.SetPixels32(color32);
        _qrCodeTexture.Apply();
        
        _rawImageReceiver.texture = _qrCodeTexture;
    }
    public void EncodeTextToQrCode(string url)
    {
        Color32[] color32 = Encode(url, _qrCodeTexture.width, _qrCodeTexture.height);
        _qrCodeTexture.SetPixels32(color32);
        _qrCodeTexture.Apply();
        
        _rawImageReceiver.texture = _qrCodeTexture;
    }
    
    private Texture2D ResizeQRCode(Texture2D source, int newWidth, int newHeight)
    {
        RenderTexture rt = new RenderTexture(newWidth, newHeight, 24);
        Graphics.Blit(source, rt);
        RenderTexture.active = rt;

        Texture2D dest = new Texture2D(newWidth, newHeight);
        dest.filterMode = FilterMode.Point;
        dest.ReadPixels(new Rect(0, 0, newWidth, newHeight), 0, 0);
        dest.Apply();

        RenderTexture.active = null;
        rt.Release();

        return dest;
    }

}
