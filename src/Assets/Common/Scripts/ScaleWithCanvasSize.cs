/*
 * Resizes this UI element in step with the target canvas's width. Start records both starting
 * sizes once, and each frame Update scales from those stored values rather than from the current
 * size, so repeated frames don't compound.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScaleWithCanvasSize : MonoBehaviour
{
    [SerializeField]
    Canvas targetCanvas;
    [SerializeField]
    bool isFit;
    float ratiox;
    float ratioy;

    float startCanvasx;
    float startCanvasy;

    float startx;
    float starty;
    void Start()
    {
        startCanvasx = targetCanvas.GetComponent<RectTransform>().sizeDelta.x;
        startx = gameObject.GetComponent<RectTransform>().sizeDelta.x;

        startCanvasy = targetCanvas.GetComponent<RectTransform>().sizeDelta.y;
        starty = gameObject.GetComponent<RectTransform>().sizeDelta.y;


        ratiox = startx / startCanvasx;
        ratioy = starty / startCanvasy;
    }

    // Update is called once per frame
    void Update()
    {
        var ratio = targetCanvas.GetComponent<RectTransform>().sizeDelta.x / startCanvasx;
      
        if (isFit )
        {
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(startx * ratio, starty);
        }
        // Without fit, only shrinking applies. A canvas going from 1920 to 960 wide gives ratio
        // 0.5 and halves both sides. A wider canvas leaves the last size in place.
        if (!isFit &&ratio < 1)
        {
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(startx * ratio,starty*ratio);
        }

    }
}
