/*
 * Shows a value from 0 to the number of images as a row of on/off sprites. Each change is sent to
 * a target object by SendMessage with the method name given. Normally the first value images light
 * up; with exclusion only the image at position value lights, and 0 lights none.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReverieVolumeBar : MonoBehaviour
{
    [SerializeField]
    List<Image> volumeImages;
    [SerializeField]
    Sprite OnSprite;
    [SerializeField]
    Sprite OffSprite;
    [SerializeField]
    int DefaultValue;
    int value;
    [SerializeField]
    bool exclusion;
    public GameObject target;
    public string targetMethod;
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void IncVolume()
    {
        // The bounds keep value between 0 and the image count, so with 5 images IncVolume at 5
        // does nothing.
        if (value >= volumeImages.Count)
        {
            return;
        }
        else
        {
            SetValue(++value);
        }
    }
    public void DecVolume()
    {
        if (value <= 0)
        {
            return;
        }
        else
        {
            SetValue(--value);
        }
    }
    public void SetValue(int _value)
    {
        this.value = _value;
        for (int i = 0; i < volumeImages.Count; i++)
        {
            if (i < _value&&!exclusion)
            {
                volumeImages[i].sprite = OnSprite;
            }
            else
            {
                volumeImages[i].sprite = OffSprite;
            }
        }
        if(exclusion && _value > 0 && _value <= volumeImages.Count)
            volumeImages[_value-1].sprite = OnSprite;
        // SetValue always notifies the target, even when the value is unchanged.
        OnValueChange();
    }

    public void OnValueChange()
    {
        target.SendMessage(targetMethod, value);
    }
}
