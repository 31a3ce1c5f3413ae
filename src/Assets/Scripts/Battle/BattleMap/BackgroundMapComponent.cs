using UnityEngine;

public class BackgroundMapComponent : MonoBehaviour
{
    public short backgroundMapID = 0;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
