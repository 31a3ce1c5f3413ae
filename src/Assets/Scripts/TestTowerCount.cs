using UnityEngine;

public class TestTowerCount : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	    TowerPowerCloud[] clouds = GetComponentsInChildren<TowerPowerCloud>();
	    for (int i = 0; i < clouds.Length; i++)
	    {
            clouds[i].SetElementAndLevel((ElementType)(int)(4*Random.value), (int)(5*Random.value));
            clouds[i].SetCountRatio(Random.value);
	    }



	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
