using UnityEngine;

public class IEnumTest : MonoBehaviour
{
    float jikan;
    // Start is called before the first frame update
    void Start()
    {
        jikan = 10;
    }

    // Update is called once per frame
    void Update()
    {
        jikan -= Time.deltaTime;
        // jikan keeps falling, so test logs on every frame after ten seconds.
        if (jikan < 0)
        {
            test();
        }
        
    }
    void test()
    {
        Debug.Log("kitayo");
    }

}
