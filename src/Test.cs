/*
 * Downloads an image from url with the WWW class and copies it into a 512 by 512 texture that the
 * Image's sprite already wraps. Download progress is logged once per frame until it finishes.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Test : MonoBehaviour
{


    public Image image;
    public string url = "http://images.example/uploads/sample.jpg";

    private Texture2D texture;

    void Awake()
    {
        texture = new Texture2D(512, 512);
        image.sprite = Sprite.Create(texture, new Rect(0, 0, 512, 512), Vector2.zero);

        StartCoroutine(LoadImage());
    }

    IEnumerator LoadImage()
    {
        WWW www = new WWW(url);
        while (!www.isDone)
        {
            Debug.Log(www.progress);
            yield return new WaitForEndOfFrame();
        }
        Debug.Log("image loaded");
        www.LoadImageIntoTexture(texture);
        www.Dispose();
    }
}
