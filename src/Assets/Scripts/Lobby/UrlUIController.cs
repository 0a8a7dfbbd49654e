/*
 * Opens the url field whenever the attached tk2dUIItem is clicked, subscribing only while this
 * component is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem))]
public class UrlUIController : MonoBehaviour 
{
    tk2dUIItem item;
    public string url;

    void Awake()
    {
        item = GetComponent<tk2dUIItem>();
    }

    void OnEnable()
    {
        item.OnClick += OpenUrl;
    }

    void OnDisable()
    {
        item.OnClick -= OpenUrl;
    }

    void OpenUrl()
    {
        Application.OpenURL(url);
    }
}
