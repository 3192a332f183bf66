/*
 * Keeps an overlay canvas sized to the screen aspect and glued to the player's canvas anchor, and
 * fades one colored Image in and out over it. Other scripts reach it through the static instance
 * and start a fade with a public method. Each fade runs as a coroutine that changes the Image's
 * alpha or color once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OverScreenCanvas : MonoBehaviour
{
    public static OverScreenCanvas instance;

    [SerializeField]
    private Image whiteOut;

    public Transform followTarget;

    public SceneBase scene;

    private void Start()
    {
        instance = this;
    }

    /// <summary>
    /// LateUpdate runs after Update, so the canvas follows the target to where it ended up this
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        float aspect = (float)Screen.width / (float)Screen.height;
        // Height stays 550 and width scales with the aspect ratio, e.g. 1920x1080 gives 550 * 1.78
        // ≈ 978.
        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(550 * aspect, 550);

        Forrow();
    }

    public void Forrow()
    {
        if (followTarget == null)
        {
            if(scene== null)
            {
                return;
            }
            if (scene.player == null)
            {
                return;
            }
            // The target is taken lazily from the scene's player and kept once it is found.
            followTarget = scene.player.playerCanvasPosition;
        }

        this.transform.position = followTarget.position;
        this.transform.rotation = followTarget.rotation;
    }

    public void StartWhiteOut(float duration)
    {
        // Negative durations become zero. AlphaIncrease then sets full alpha at once, and
        // AlphaDecrease hides the image at once.
        if (duration <= 0) duration = 0;
        whiteOut.color = new Color(1.0f, 1.0f, 1.0f, whiteOut.color.a);
        whiteOut.gameObject.SetActive(true);
        StartCoroutine(AlphaIncrease(duration));
    }

    public void EndWhiteOut(float duration)
    {
        if (duration <= 0) duration = 0;
        StartCoroutine(AlphaDecrease(duration));
    }

    public void StartBlackOut(float duration)
    {
        if (duration <= 0) duration = 0;
        whiteOut.color = new Color(0.0f, 0.0f, 0.0f, whiteOut.color.a);
        whiteOut.gameObject.SetActive(true);
        StartCoroutine(AlphaIncrease(duration));
    }

    public void EndBlackOut(float duration)
    {
        if (duration <= 0) duration = 0;
        StartCoroutine(AlphaDecrease(duration));
    }

    public void OverColoeChange(float r, float g, float b, float duration)
    {
        if (duration <= 0) duration = 0;
        StartCoroutine(InnerOverClolorChange(r, g, b, duration));
    }

    private IEnumerator AlphaIncrease(float duration)
    {
        float time = 0;
        if (duration <= 0) whiteOut.color = new Color(whiteOut.color.r, whiteOut.color.g, whiteOut.color.b, 1);
        while (time < duration)
        {
            time += Time.deltaTime;
            if (time > duration) time = duration;
            // Alpha is only ever raised, so fading in over an image that is already opaque leaves
            // it opaque.
            if (whiteOut.color.a < time / duration)
            {
                whiteOut.color = new Color(whiteOut.color.r, whiteOut.color.g, whiteOut.color.b, time / duration);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator AlphaDecrease(float duration)
    {
        float time = 0;
        while (time < duration)
        {
            time += Time.deltaTime;
            if (time > duration) time = duration;
            whiteOut.color = new Color(whiteOut.color.r, whiteOut.color.g, whiteOut.color.b, 1 - (time / duration));
            yield return new WaitForEndOfFrame();
        }

        whiteOut.gameObject.SetActive(false);
    }

    private IEnumerator InnerOverClolorChange(float r, float g, float b, float duration)
    {
        // Inputs use a 0-255 scale and are added to the starting color rather than blended toward
        // a target, e.g. black plus r=255 ends at pure red. A zero duration skips the loop and
        // leaves the color unchanged.
        r /= 255;
        g /= 255;
        b /= 255;
        float time = 0;
        float startR = whiteOut.color.r;
        float startG = whiteOut.color.g;
        float startB = whiteOut.color.b;
        while (time < duration)
        {
            time += Time.deltaTime;
            if (time > duration) time = duration;
            whiteOut.color = new Color(startR + (r * time / duration), startG + (g * time / duration), startB + (b * time / duration), whiteOut.color.a);
            yield return new WaitForEndOfFrame();
        }
    }
}
