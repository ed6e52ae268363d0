/*
 * Every half second, moves a UI element around its starting anchored position. With VerticalOnly
 * it alternates between the start and 5 units up. Otherwise it jumps to a random offset of 0 or 5
 * on each axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimateImage : MonoBehaviour
{
    public bool VerticalOnly;
    bool VerticalBounce;
    Coroutine Anim;
    Vector3 StartPos;
    float Timer;
    RectTransform RTransform;

    private void Start()
    {
        RTransform = GetComponent<RectTransform>();
        StartPos = RTransform.anchoredPosition;
        Timer = Time.time + 0.5f;
    }

    private void Update()
    {
        if (Timer < Time.time)
        {
            if (VerticalOnly)
            {
                if (VerticalBounce)
                {
                    RTransform.anchoredPosition = StartPos + (Vector3.up * 5);
                    VerticalBounce = false;
                }
                else
                {
                    RTransform.anchoredPosition = StartPos;
                    VerticalBounce = true;
                }
            }
            else
            {
                // Random.Range(0, 2) with ints returns 0 or 1, so each axis offset is 0 or 5. z is
                // always 0.1.
                RTransform.anchoredPosition = StartPos + new Vector3(Random.Range(0, 2) * 5, Random.Range(0, 2) * 5, 0.1f);
            }

            Timer = Time.time + 0.5f;
        }
    }
}
