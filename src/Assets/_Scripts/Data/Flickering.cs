/*
 * Switches a container object between shown and hidden on a timer, once or repeatedly, starting
 * from the visibility Awake applies.
 */
using UnityEngine;

public class Flickering : MonoBehaviour
{
    public bool isWork = false;
    public bool loop = false;

    public GameObject flickedContainer;

    public float hidingTime = 1;
    public float showingTime = 1;

    public float currTime = 0;
    public bool nowVisible = true;

    public void Update()
    {
        if (!isWork)
            return;
        currTime += Time.deltaTime;

        float border = nowVisible ? hidingTime : showingTime;

        if (currTime >= border)
        {
            // Overflow is carried over rather than dropped: with hidingTime 1 and currTime 1.02,
            // the next phase starts at 0.02.
            currTime = currTime - border;
            nowVisible = !nowVisible;
            flickedContainer.SetActive(nowVisible);
            if (!loop)
                isWork = false;
        }
    }

    private void Awake()
    {
        if(flickedContainer == null)
            flickedContainer = gameObject;

        flickedContainer.SetActive(nowVisible);
    }
}
